/*
 * Manages the marks that flag pending hour entries as being uploaded, each mark holding the id of
 * one pending entry.
 */
using System.Collections.Generic;
using System.Linq;
using SysaVia.Model;

namespace SysaVia.Data
{
    public class HoursInSyncData
    {

        /// <summary>
        /// True when the pending entry with this id carries a mark.
        /// </summary>
        public static bool IsInSync(int id)
        {
            return DbContext.connection.Table<HoursInSync>().Any(x => x.HourNotSyncedId == id);
        }

        public static bool HasItems()
        {
            return DbContext.connection.Table<HoursInSync>().Any();
        }

        public static void PrepareForUpload()
        {
            // Clears old marks first, then marks every current pending entry of the user, the same
            // preparation UploadHours performs before its request.
            DbContext.connection.Execute("DELETE FROM HoursInSync");
            var nonSyncedHours = HourNotSyncedData.GetNonSyncedHours();
            
            List<HoursInSync> hoursInSyncs = new List<HoursInSync>();
            foreach (var hour in nonSyncedHours)
            {
	            HoursInSync hoursInSync = new HoursInSync() {HourNotSyncedId = hour.id};
	            hoursInSyncs.Add(hoursInSync);
            }
            Common.InsertAll(hoursInSyncs);
        }

        public static void DeleteAll()
        {
            DbContext.connection.Execute("DELETE FROM HoursInSync");
        }
    }
}
