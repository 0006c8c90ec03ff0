/*
 * Records which info messages have been shown, so each message code is shown only once.
 */
using System.Linq;
using SysaVia.Model;

namespace SysaVia.Data
{
    public static class InfomessagesData
    {
        public static bool ShowMessage(int messagecode)
        {
            // The first call for a code stores it and returns true; later calls return false.
            if (!DbContext.connection.Table<Infomessages>().Any(x => x.Messagecode == messagecode))
            {
                Common.Insert(new Infomessages() { Messagecode = messagecode});
                return true;
            }

            return false;
        }
    }
}
