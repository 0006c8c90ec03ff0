/*
 * Calls SyncHelper directly, without the device, to test each download chain against the server
 * replacement. Callback-style methods are awaited by hooking their event to a TaskCompletionSource
 * and waiting in Wait, while the static methods are awaited as tasks. Each test logs in first,
 * changes server data through Store or API where needed, runs the sync, and asserts on the local
 * data classes.
 */
using SysaVia.Data;
using SysaVia.Droid;
using SysaVia.Model;

namespace SysaVia.Tests
{
    public class SyncTests : AppTest
    {
        static T Wait<T>(TaskCompletionSource<T> done)
        {
            // The ten-second bound makes a callback that is never raised fail the test instead of
            // hanging it.
            Assert.True(done.Task.Wait(10000), "the callback was not raised");
            return done.Task.Result;
        }

        static bool ShouldSyncProjects()
        {
            var done = new TaskCompletionSource<bool>();
            // A new SyncHelper per call keeps handlers added by earlier calls from firing here.
            var syncHelper = new SyncHelper();
            syncHelper.ShouldSyncProjectsCallback += done.SetResult;
            syncHelper.ShouldSyncProjects();
            return Wait(done);
        }

        [Fact]
        public void ProjectsChain_CheckSyncCheck()
        {
            LogIn();
            // Right after login the check asks for a project sync. Once SyncProjects2 has
            // finished, the same check answers false.
            Assert.True(ShouldSyncProjects());

            var done = new TaskCompletionSource<bool>();
            var syncHelper = new SyncHelper();
            syncHelper.SyncProjectsCallback += () => done.SetResult(true);
            syncHelper.SyncProjects2();
            Wait(done);

            Assert.Equal(new[] { "Skolebygg Nord", "Kontorbygg Sentrum" }, ProjectData.GetSyncedProjects().Select(p => p.Name));
            Assert.Equal("[Bedrift]", ProjectData.GetProjectName(1));
            Assert.False(ShouldSyncProjects());
        }

        [Fact]
        public async Task PullToRefresh_BringsTheUsersSyncedHours()
        {
            LogIn();
            // Registered from another phone, one for this user and one for a user of the other company.
            Assert.True(new API().RegisterHours(new List<HoursNotSynced>
            {
                new HoursNotSynced { ServerUserId = 101, LocalProjectId = 2, LocalActivityId = 1, Date = new DateTime(2024, 3, 4), Hours = 6 },
                new HoursNotSynced { ServerUserId = 201, LocalProjectId = 11, LocalActivityId = 10, Date = new DateTime(2024, 3, 4), Hours = 3 }
            }));

            await SyncHelper.SyncActivities(false);
            await SyncHelper.SyncHours(false);
            await SyncHelper.SyncTimeTypes(false);

            // Single: the hour of user 201, from the other company, is not stored for this user.
            var hour = Assert.Single(HourSyncedData.GetSyncedHours());
            Assert.Equal(6, hour.Hours);
            Assert.True(hour.IsSynced);
            Assert.Equal("Montering", ActivityData.GetActivityName(1));
            Assert.Equal(3, TimeTypeData.GetSyncedTimeTypes().Count);
        }

        [Fact]
        public async Task UnreachableServer_LeavesLocalDataAsItWas()
        {
            LogIn();
            await SyncHelper.SyncProjects(false);
            // The first sync reached the server. The syncs after this point must leave its results
            // unchanged: last-modified 3 and two projects.
            ServerUnreachable();

            await SyncHelper.SyncProjects(false);
            await SyncHelper.SyncAvvik(false);

            Assert.Equal(3, ProjectData.GetLastModifiedAutoProjects());
            Assert.Equal(2, ProjectData.GetSyncedProjects().Count);
            // With no server, the check answers false rather than asking for a sync.
            Assert.False(ShouldSyncProjects());
        }

        [Fact]
        public void Templates_NewChangedAndDeletedOnServer_ReachTheDevice()
        {
            LogIn();
            // Template sync reports through SyncProjectsCallback, so that is the event waited on.
            void SyncMaler()
            {
                var done = new TaskCompletionSource<bool>();
                var syncHelper = new SyncHelper();
                syncHelper.SyncProjectsCallback += () => done.SetResult(true);
                syncHelper.SyncVernerundemaler(true);
                Wait(done);
            }

            SyncMaler();
            Assert.Equal(new[] { "Vernerunde byggeplass", "Vernerunde verksted" }, VernerundemalData.GetMalerList().Item1);
            // Template 1's checkpoints come back by position, from 10 to 22.
            Assert.Equal(new[] { 10, 11, 12, 20, 21, 22 }, VernerundemalData.GetPunkter(1).Select(p => p.Position));

            var changed = Store.Vernerundemaler[0];
            changed.Name = "Vernerunde bygg";
            changed.IncrementCounter++;
            // Dropping position 22 checks that a removed checkpoint is deleted locally, and
            // removing the second template checks that its checkpoints go too.
            changed.Punkter.RemoveAll(p => p.Position == 22);
            Store.Vernerundemaler.RemoveAt(1);
            SyncMaler();

            Assert.Equal(new[] { "Vernerunde bygg" }, VernerundemalData.GetMalerList().Item1);
            Assert.Equal(new[] { 10, 11, 12, 20, 21 }, VernerundemalData.GetPunkter(1).Select(p => p.Position));
            Assert.Empty(VernerundemalData.GetPunkter(2));
        }

        [Fact]
        public void SyncVernerunder_StoresOnlyRoundsNotStoredBefore()
        {
            LogIn();
            int id = new API().UploadVernerunde(new UploadVernerunde { ServerUserId = 101, ServerCompanyId = 1, LocalProjectId = 2, Number = "VR-1", Created = DateTime.Today, Punkter = new() }).ServerVernerundeId;
            List<VernerundeCombined> Sync()
            {
                var done = new TaskCompletionSource<List<VernerundeCombined>>();
                var syncHelper = new SyncHelper();
                syncHelper.SyncVernerunderCallback += done.SetResult;
                syncHelper.SyncVernerunder();
                return Wait(done);
            }

            // The first sync returns the new round with its project name filled in. The second
            // returns nothing, since the round is already stored, and the round is listed as
            // locked.
            var added = Assert.Single(Sync());
            Assert.Equal(id, added.Id);
            Assert.Equal("Skolebygg Nord", added.ProjectName);
            Assert.Empty(Sync());
            Assert.Equal(new[] { id }, VernerundeData.GetAllLockedVernerunderId());
        }

        [Fact]
        public void PerformSyncAvvik_ReplacesUploadedReports_KeepsOpenOnes()
        {
            LogIn();
            Common.Insert(new Avvik { ServerUserID = 101, Title = "Åpen", IsLockedForEditing = false });
            Common.Insert(new Avvik { ServerUserID = 101, Title = "Gammel kopi", IsLockedForEditing = true });
            // One open local report, one locked local copy, and one locked report on the server.
            // The sync replaces the locked local copy with the server's report and keeps the open
            // one.
            Assert.NotEqual(-1, new API().UploadAvvik(new AvvikViewModel { ServerUserID = 101, Title = "Fra server", IsLockedForEditing = true }));

            var done = new TaskCompletionSource<bool>();
            var syncHelper = new SyncHelper();
            syncHelper.SyncAvvikCallback += () => done.SetResult(true);
            syncHelper.PerformSyncAvvik(true);
            Wait(done);

            // Ordinal order fixes the expected sequence: 'F' (U+0046) sorts before 'Å' (U+00C5).
            Assert.Equal(new[] { "Fra server", "Åpen" }, AvvikData.Get().Select(a => a.Title).OrderBy(t => t, StringComparer.Ordinal));
        }
    }
}
