/*
 * Reads and clears locally stored time types, always limited to rows whose ServerCompanyId matches
 * the current value from UserData, so each company's time types stay separate in the shared table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SysaVia.Data;
using SysaVia.Model;
using SQLite;

namespace SysaVia.Data
{
    public class TimeTypeData
    {
        public static TimeTypes GetTimeType(int id)
        {
            int serverComapanyId = UserData.ServerComapanyId();
            return DbContext.connection.Table<TimeTypes>().Where(t => t.LocalTimeTypeId == id && t.ServerCompanyId == serverComapanyId).FirstOrDefault();
        }
        public static List<TimeTypes> GetTimeTypes()
        {
            int serverComapanyId = UserData.ServerComapanyId();
            return DbContext.connection.Table<TimeTypes>().Where(t => t.ServerCompanyId == serverComapanyId).ToList();
        }
        public static List<TimeTypes> GetSyncedTimeTypes()
        {
            int serverComapanyId = UserData.ServerComapanyId();
            return DbContext.connection.Table<TimeTypes>().Where(t => t.ServerCompanyId == serverComapanyId && t.IsSynced == true).ToList();
        }
        public static int GetLastModifiedAutoTimeTypes()
        {
            int serverComapanyId = UserData.ServerComapanyId();
            // The query stays deferred, so Count and Max each run against the database.
            var timeTypes = DbContext.connection.Table<TimeTypes>().Where(t => t.ServerCompanyId == serverComapanyId);
            if (timeTypes.Count() == 0)
            {
                // -1 signals that no time types are stored for this company, since Max on an empty
                // sequence would throw.
                return -1;
            }
            return timeTypes.Max(x=>x.LastModifiedAuto);
        }
        public static int DeleteAllTimeTypes()
        {
            int serverComapanyId = UserData.ServerComapanyId();
            DbContext.connection.Execute("DELETE FROM TimeTypes WHERE ServerCompanyId = ?", serverComapanyId);
            // Returns 1 regardless of how many rows Execute removed.
            return 1;
        }
        public static string GetTimeTypeName(int LocalTimetypeId)
        {
            // Looks up by local id within the current company and returns null when there is no
            // match.
            TimeTypes timeType = GetTimeType(LocalTimetypeId);
            if (timeType != null)
                return timeType.Name;
            return null;
        }
    }
}
