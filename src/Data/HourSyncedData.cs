/*
 * Reads and clears the current user's synced hours in local storage and supplies the
 * LastModifiedAuto high-water mark that uploads continue from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SysaVia.Model;

namespace SysaVia.Data
{
    public class HourSyncedData
    {
        public static List<HoursSynced> GetSyncedHours()
        {
            int serverUserId = UserData.ServerUserId();
            return DbContext.connection.Table<HoursSynced>()
                .Where(h => h.ServerUserId == serverUserId)
                .ToList();
        }

        public static List<HoursSynced> GetSyncedHours(DateTime fromDate, DateTime toDate)
        {
            int serverUserId = UserData.ServerUserId();
            return DbContext.connection.Table<HoursSynced>()
                .Where(h => h.ServerUserId == serverUserId && h.Date >= fromDate && h.Date <= toDate)
                .OrderBy(h => h.Date).ToList();
        }

	    public static int GetLastModifiedAutoHours()
	    {
		    int serverUserId = UserData.ServerUserId();
		    var table = DbContext.connection.Table<HoursSynced>()
			    .Where(t => t.ServerUserId == serverUserId);

		    // An empty set returns -1 instead of calling Max, so the caller's first pre-increment
		    // yields 0.
		    if (table.Count() == 0)
		    {
			    return -1;
		    }

		    return table.Max(m => m.LastModifiedAuto);
	    }

	    public static int DeleteAllHours()
	    {
		    int serverUserId = UserData.ServerUserId();
		    // Only the current user's rows are removed, and the return value is 1 whatever was
		    // deleted.
		    DbContext.connection.Execute("DELETE FROM HoursSynced WHERE ServerUserId = ?", serverUserId);
		    return 1;
	    }

	    public static int Count()
	    {
		    // Counts the synced rows of every user, since no user filter is applied, by loading
		    // them all into a list.
		    return DbContext.connection.Table<HoursSynced>().ToList().Count;
	    }
    }
}
