/*
 * Get-or-create lookup of a System row by description: an unknown description is inserted with
 * version 0 and that new row is returned, so callers do not receive null.
 */
using SysaVia.Model;
using System.Linq;
using static SysaVia.Data.DbContext;

namespace SysaVia.Data
{
    public class SystemData
    {
        public static Model.System Get(string description)
        {
            var system = connection.Table<Model.System>().Where(d => d.description == description).FirstOrDefault();
            if (system == null)
            {
                system = new Model.System();
                system.description = description;
                system.version = 0;
                Common.Insert(system);
            }
            return system;
        }
    }
}
