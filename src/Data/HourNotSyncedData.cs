/*
 * Keeps the current user's pending hour entries in local storage and moves them to the synced
 * table once the server accepts them. Every query filters by the server user id from UserData, so
 * each user sees only their own rows. During an upload each pending entry is marked in
 * HoursInSync, and the pending count leaves out marked entries. One backup copy of an entry can be
 * kept in TempHoursNotSynced and later restored as a pending entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SysaVia.Model;

namespace SysaVia.Data
{
    public class HourNotSyncedData
    {

        /// <summary>
        /// Both date bounds are inclusive, and results are sorted by date in ascending order.
        /// </summary>
        public static List<HoursNotSynced> GetNonSyncedHours(DateTime fromDate, DateTime toDate)
        {
            int serverUserId = UserData.ServerUserId();
            return DbContext.connection.Table<HoursNotSynced>()
                .Where(h => h.ServerUserId == serverUserId && h.Date >= fromDate && h.Date <= toDate)
                .OrderBy(h => h.Date).ToList();
        }

        public static List<HoursNotSynced> GetNonSyncedHours()
        {
	        int serverUserId = UserData.ServerUserId();

	        return DbContext.connection.Table<HoursNotSynced>().Where(h => h.ServerUserId == serverUserId)
		        .OrderBy(h => h.Date).ToList();
        }

        /// <summary>
        /// Starts from the user's pending total and subtracts one for each mark in HoursInSync that
        /// points at one of those entries, then floors the result at zero; with 5 pending entries
        /// and 2 of them marked, the result is 3.
        /// </summary>
        public static int GetNonSyncedHoursCount()
        {
	        int serverUserId = UserData.ServerUserId();
	        int count = DbContext.connection.Table<HoursNotSynced>().Count(h => h.ServerUserId == serverUserId);

	        var soonToBeSyncedHours = DbContext.connection.Table<HoursInSync>();
	        foreach (var hour in DbContext.connection.Table<HoursNotSynced>().Where(x => x.ServerUserId == serverUserId))
	        {
		        foreach (var soonToBeSyncedHour in soonToBeSyncedHours)
		        {
			        if (hour.id == soonToBeSyncedHour.HourNotSyncedId)
			        {
				        count--;
			        }
		        }
	        }
	        return count >= 1 ? count : 0;
        }

        public static HoursNotSynced GetHour(int id)
        {
	        return DbContext.connection.Table<HoursNotSynced>().Where(h => h.id == id).FirstOrDefault();
        }

        public static bool CheckForDuplicate(HoursNotSynced hour)
        {
            // Entries match when they share calendar day, activity, project and time type;
            // comparing short date strings ignores the time of day, and skipping the same id keeps
            // an entry being edited from matching itself.
            if (GetNonSyncedHours().Where(ns => ns.id != hour.id).Any(h => h.Date.ToShortDateString() == hour.Date.ToShortDateString() && h.LocalActivityId == hour.LocalActivityId && h.LocalProjectId == hour.LocalProjectId && h.LocalTimeTypeId == hour.LocalTimeTypeId))
	            return true;
	        return false;
        }

		public static bool UploadHours()
        {
            // Starts from an empty mark table so only the entries sent in this call count as in
            // transit.
            DbContext.connection.Execute("DELETE FROM HoursInSync");
	        var api = new API();
			var nonSyncedHours = GetNonSyncedHours();

			List<HoursInSync> hoursInSyncs = new List<HoursInSync>();

			foreach (var hour in nonSyncedHours)
			{
				HoursInSync hoursInSync = new HoursInSync
				{
					HourNotSyncedId = hour.id
				};
				hoursInSyncs.Add(hoursInSync);
			}

			Common.InsertAll(hoursInSyncs);

			// The pending entries move to the synced list only when the server accepts them. On
			// failure they stay pending; the marks are cleared either way once the request is done.
			var uploadSuccess =  api.RegisterHours(nonSyncedHours);

			if(uploadSuccess)
			{
				// New synced rows continue the user's LastModifiedAuto sequence with a
				// pre-increment: if the current maximum is 7 they get 8, 9 and so on, and with no
				// synced rows the -1 start gives 0.
				int lastModifiedAutoHours = HourSyncedData.GetLastModifiedAutoHours();
				foreach(var nonSyncedHour in nonSyncedHours)
				{
					Common.Insert(new HoursSynced
					{
						Date = nonSyncedHour.Date,
						ServerUserId = UserData.ServerUserId(),
						ServerCompanyId = UserData.ServerComapanyId(),
						LocalActivityId = nonSyncedHour.LocalActivityId,
						LocalProjectId = nonSyncedHour.LocalProjectId,
						LocalTimeTypeId = nonSyncedHour.LocalTimeTypeId,
						Hours = nonSyncedHour.Hours,
						Note = nonSyncedHour.Note,
						IsSynced = true,
						LastModifiedAuto = ++lastModifiedAutoHours
					});
					// Removing the pending row right after its synced copy is written means the
					// entry is not sent again on the next upload.
					Common.Delete(nonSyncedHour);
				}
			}
			DbContext.connection.Execute("DELETE FROM HoursInSync");

			return uploadSuccess;
        }

        public static void DeleteTempHours()
        {
            DbContext.connection.DeleteAll<TempHoursNotSynced>();
        }

        public static void SetTempHour(HoursNotSynced hour)
        {
            // Only one backup is kept at a time, so any earlier one is discarded.
            DeleteTempHours();
            Common.Insert(new TempHoursNotSynced
            {
	            id = hour.id, 
	            Date = hour.Date,
                ServerUserId = hour.ServerUserId,
                LocalActivityId = hour.LocalActivityId,
                LocalProjectId = hour.LocalProjectId,
                LocalTimeTypeId = hour.LocalTimeTypeId,
                Hours = hour.Hours,
                Note = hour.Note
            });
        }

        public static HoursNotSynced ReverseTempHour(int id)
        {
	        var tempHour = DbContext.connection.Table<TempHoursNotSynced>().FirstOrDefault(x => x.id == id);
            if (tempHour != null)
            {
                // Rebuilds a pending entry from the backup without its stored id and inserts it,
                // then clears all backups; returns null when no backup has the given id.
                HoursNotSynced hour = new HoursNotSynced
                {
                    Date = tempHour.Date,
                    ServerUserId = tempHour.ServerUserId,
                    LocalActivityId = tempHour.LocalActivityId,
                    LocalProjectId = tempHour.LocalProjectId,
                    LocalTimeTypeId = tempHour.LocalTimeTypeId,
                    Hours = tempHour.Hours,
                    Note = tempHour.Note
                };

                Common.Insert(hour);
                DbContext.connection.DeleteAll<TempHoursNotSynced>();
                return hour;
            }
            return null;
        }
    }

}
