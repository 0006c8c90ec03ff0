/*
 * Declares an empty internal helper class with no members.
 */
using SysaVia.Data;
using SysaVia.Model;

namespace SysaVia.Droid.Helpers
{
    class AppUpdateHelper
    {
    }
}
