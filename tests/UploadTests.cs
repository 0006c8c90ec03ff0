/*
 * Tests uploads from local tables to the server replacement: pending hours, the daily app
 * statistic, and the app-update prompt. Hours go through HourNotSyncedData.UploadHours, and its
 * outcome is checked both in the device tables and in Store. An accepted upload moves the rows,
 * while a refused one must leave them pending and countable.
 */
using SysaVia.Data;
using SysaVia.Model;

namespace SysaVia.Tests
{
    public class UploadTests : AppTest
    {
        static void AddPendingHours()
        {
            // Two pending rows, one for each day in the loop, for the logged-in user.
            foreach (var day in new[] { 1, 2 })
                Common.Insert(new HoursNotSynced { ServerUserId = userVars.serverUserId, LocalActivityId = 1, LocalProjectId = 2, LocalTimeTypeId = 1, Date = new DateTime(2024, 3, day), Hours = 7.5, Note = "Dag " + day });
        }

        [Fact]
        public void UploadHours_Accepted_MovesPendingToSynced()
        {
            LogIn();
            AddPendingHours();

            Assert.True(HourNotSyncedData.UploadHours());

            Assert.Empty(HourNotSyncedData.GetNonSyncedHours());
            // The synced copies carry LastModifiedAuto values 0 and 1, one for each uploaded row.
            Assert.Equal(new[] { 0, 1 }, HourSyncedData.GetSyncedHours().Select(h => h.LastModifiedAuto).OrderBy(x => x));
            Assert.Equal(2, Store.Hours.Count(h => h.ServerUserId == 101));
        }

        [Fact]
        public void UploadHours_Refused_KeepsPendingAndCountsThem()
        {
            // The server refuses this user's hours, so nothing moves locally and nothing reaches
            // Store.
            LogIn("kari", "kari123");
            AddPendingHours();

            Assert.False(HourNotSyncedData.UploadHours());

            Assert.Equal(2, HourNotSyncedData.GetNonSyncedHours().Count);
            Assert.Empty(HourSyncedData.GetSyncedHours());
            Assert.Empty(Store.Hours);
            // No row stays marked as being uploaded, so the pending count still shows them.
            Assert.False(HoursInSyncData.HasItems());
            Assert.Equal(2, HourNotSyncedData.GetNonSyncedHoursCount());
        }

        [Fact]
        public void AppStatUpload_PostsOnceADay()
        {
            LogIn();

            AppStatData.Upload(true, "9", "1.0", "Pixel");
            // The second upload on the same day posts nothing, so Store holds a single entry.
            AppStatData.Upload(true, "9", "1.0", "Pixel");

            Assert.Equal(101, Assert.Single(Store.AppStats).UserId);
        }

        [Fact]
        public void AppUpdate_ReadsServerVersion_AndAsksOncePerVersion()
        {
            Store.AndroidVersion = 42;
            Assert.Equal(42, AppUpdateData.GetAndroidVersion());

            AppUpdateData.Update(42, true);
            Assert.True(AppUpdateData.HasAskedUser(42, true));
            // Asking about version 43 replaces the stored record: 42 no longer counts as asked,
            // and only one row exists.
            AppUpdateData.Update(43, true);
            Assert.False(AppUpdateData.HasAskedUser(42, true));
            Assert.Single(DbContext.connection.Table<AppUpdate>().ToList());

            ServerUnreachable();
            // When the server is unreachable, -1 is returned instead of a version.
            Assert.Equal(-1, AppUpdateData.GetAndroidVersion());
        }
    }
}
