using SysaVia.Model;
using System.Linq;
using static SysaVia.Data.DbContext;

namespace SysaVia.Data
{
    public class SystemData
    {
        /// <summary>
        /// Gets the version record for a description, creating and storing one at version 0 the
        /// first time, so callers never get null.
        /// </summary>
        public static Model.System Get(string description)
        {
            var System = connection.Table<Model.System>().Where(d => d.description == description).FirstOrDefault();
            if (System == null)
            {
                System = new Model.System();
                System.description = description;
                System.version = 0;
                Common.Insert(System);
            }
            return System;
        }
    }
}
