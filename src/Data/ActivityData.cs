/*
 * Reads and deletes rows of the local Activities table, with each query limited to the company id
 * that UserData.ServerComapanyId() returns at call time. Lookups cover one activity by local id,
 * all activities, synced activities and the highest LastModifiedAuto value. GetActivityName builds
 * on GetActivity.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using SysaVia.Model;

namespace SysaVia.Data
{
    public class ActivityData
    {
        public static Activities GetActivity(int id)
        {
            // Get current company Id
            int serverCompanyId = UserData.ServerComapanyId();

            // FirstOrDefault returns null when no row matches both the local id and the current
            // company, so an id that belongs to another company is not found.
            return DbContext.connection.Table<Activities>().Where(a => a.LocalActivityId == id && a.ServerCompanyId == serverCompanyId).FirstOrDefault();
        }
        public static List<Activities> GetActivities()
        {
            // Get current company Id
            int serverCompanyId = UserData.ServerComapanyId();

            return DbContext.connection.Table<Activities>().Where(a => a.ServerCompanyId == serverCompanyId).ToList();
        }

        public static List<Activities> GetSyncedActivities()
        {
            // Get current company Id
            int serverCompanyId = UserData.ServerComapanyId();

            return DbContext.connection.Table<Activities>().Where(a => a.ServerCompanyId == serverCompanyId && a.IsSynced == true).ToList();
        }

        public static int GetLastModifiedAutoActivities()
        {
            // Get current company Id
            int serverCompanyId = UserData.ServerComapanyId();

            var activities = DbContext.connection.Table<Activities>().Where(t => t.ServerCompanyId == serverCompanyId);
            // With no rows for the company, -1 is returned instead of calling Max on an empty set.
            if (activities.Count() == 0) return -1;
            return activities.Max(m => m.LastModifiedAuto);
        }

        public static int DeleteAllActivities()
        {
            // Get current company Id
            int companyId = UserData.ServerComapanyId();

            DbContext.connection.Execute("DELETE FROM Activities WHERE ServerCompanyId = ?", companyId);
            // Returns 1 whatever number of rows the statement removed, because the count from
            // Execute is discarded.
            return 1;
        }

        // Helper functions
        public static string GetActivityName(int LocalActivityId)
        {
            Activities activity = GetActivity(LocalActivityId);
            // The null-conditional gives null when GetActivity finds no matching row.
            return activity?.Name;
        }
    }
}
