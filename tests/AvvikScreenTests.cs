/*
 * Drives the deviation list and the deviation screen through text commands passed to Run, then
 * checks the rendered Screen text, the app's local Avvik and AvvikImages tables and, after an
 * upload, the server's in-memory Store. Each test logs in and opens the list through
 * OpenDeviations, creates reports with the fab, and answers dialogs in the order the screens raise
 * them. Projects are picked by dialog index, so SkolebyggNord and KontorbyggSentrum depend on the
 * order of the synced projects. ProjectId and Stored find rows by name or title with Single, so a
 * missing or duplicated name fails the test at that lookup.
 */
using System.Text.RegularExpressions;
using Android.Support.V7.Widget;
using SkiaSharp;
using SysaVia.Data;
using SysaVia.Droid;
using SysaVia.Model;

namespace SysaVia.Tests
{
    /// <summary>
    /// The deviation list (AvvikListFragment) and the deviation screen (AvvikAddActivity / AvvikAddFragment) on the
    /// device: photos from camera and gallery, the project choice, editing, photo selection mode, upload, swipe delete.
    /// </summary>
    public class AvvikScreenTests : PhoneTest
    {
        /// <summary>Logs in and opens the deviation list from the drawer.</summary>
        string OpenDeviations()
        {
            LogInOnPhone();
            return Run("menu nav_avvik", "wait");
        }

        /// <summary>Answers to the project card's choice, which lists the synced projects in this order.</summary>
        const string SkolebyggNord = "dialog 0", KontorbyggSentrum = "dialog 1";

        /// <summary>
        /// Single throws when no synced project, or more than one, has this name, so it can only be
        /// called while the project is still synced.
        /// </summary>
        static int ProjectId(string name) => ProjectData.GetSyncedProjects().Single(p => p.Name == name).LocalProjectId;

        /// <summary>
        /// Reads the whole local table and picks by title; a title that was never saved, or was
        /// saved twice, throws.
        /// </summary>
        static Avvik Stored(string title) => DbContext.connection.Table<Avvik>().ToList().Single(a => a.Title == title);

        [Fact]
        public void NewReports_StoredWithTheirProject_AndEditKeepsItsOwn()
        {
            string photo = Photo("stige.jpg", 40, 30, SKColors.Orange);
            OpenDeviations();

            // Not picked: the screen shows the standard project (the first synced one) and stores it.
            Run("tap fab", "wait");
            Assert.Contains("title: Nytt avvik\n", Screen);
            Assert.Contains("textviewAddAvvikProjectValue TextView \"Skolebygg Nord\"", Screen);
            Run("type edittextAddAvvikFragmentTitle Hull i gulv", "menu menu_avvik_save", "wait");
            // In these tests only the first save is answered with dialog Ok; later saves go
            // straight on to the next command.
            Assert.Contains("dialog: Info", Screen);
            Run("dialog Ok");
            Assert.Equal(ProjectId("Skolebygg Nord"), Stored("Hull i gulv").LocalProjectID);

            // Two photos, one from the camera and one from the gallery, and a chosen project.
            Run("tap fab", "wait", "tap relativelayoutAnmarkningAdd_text_Camera", $"image {photo}", "wait", "dialog Ok",
                "tap relativelayoutAnmarkningAdd_text_Gallery", "dialog Ok", $"image {photo}", "wait");
            // One row per photo, from one camera shot and one gallery pick.
            Assert.Contains("recyclerviewAvvikAdd RecyclerView (2 rows)", Screen);
            Run("tap linearLayoutAddAvvikProject", KontorbyggSentrum,
                "type edittextAddAvvikFragmentTitle Løs stige", "menu menu_avvik_save", "wait");

            // Saving this report returns to the main menu, which holds the list.
            Assert.StartsWith("== MainMenuActivity", Screen);
            // Row #1 is the second report; the parentheses are escaped for the regex, and \s+
            // spans the line breaks between the row's views.
            Assert.Matches("label2#1 TextView \"Løs stige \\(Kontorbygg Sentrum\\)\"\\s+rv_detalist_item_image_counter#1 TextView\\s+imageCounter#1 TextView \"2\"", Screen);
            Assert.Contains("MainMenuNonSyncedItems TextView \"2\"", Screen);
            var ladder = Stored("Løs stige");
            // 101 is the ServerUserID these tests expect for the logged-in seed user.
            Assert.Equal((ProjectId("Kontorbygg Sentrum"), 101), (ladder.LocalProjectID, ladder.ServerUserID));
            // Photos are linked by AvvikId to the report's local Id.
            Assert.Equal(2, DbContext.connection.Table<AvvikImages>().Count(i => i.AvvikId == ladder.Id));

            // A third report with another project, then the photo report is edited: it shows and keeps its own project.
            Run("tap fab", "wait", "tap linearLayoutAddAvvikProject", SkolebyggNord, "type edittextAddAvvikFragmentTitle Våt maling",
                "menu menu_avvik_save", "wait");
            // Tapping row #1 opens the photo report for editing rather than a new one.
            Run("tap label1#1", "wait");
            Assert.Contains("title: Endre avvik\n", Screen);
            Assert.Contains("edittextAddAvvikFragmentTitle EditText \"Løs stige\"", Screen);
            Assert.Contains("textviewAddAvvikProjectValue TextView \"Kontorbygg Sentrum\"", Screen);
            Assert.Contains("recyclerviewAvvikAdd RecyclerView (2 rows)", Screen);
            Run("type edittextAddAvvikFragmentDescription Mangler fot", "menu menu_avvik_save", "wait");

            Assert.Contains("label2#1 TextView \"Løs stige (Kontorbygg Sentrum)\"", Screen);
            ladder = Stored("Løs stige");
            Assert.Equal(("Mangler fot", ProjectId("Kontorbygg Sentrum")), (ladder.Description, ladder.LocalProjectID));
            Assert.Equal(ProjectId("Skolebygg Nord"), Stored("Våt maling").LocalProjectID);
            // Three, not four: editing updates the existing row instead of adding one.
            Assert.Equal(3, AvvikData.GetNonSyncedAvvikCount());
        }

        [Fact]
        public void BackInPhotoSelection_GivesTheNormalMenuAgain()
        {
            string photo = Photo("stige.jpg", 40, 30, SKColors.Orange);
            OpenDeviations();
            Run("tap fab", "wait", "tap relativelayoutAnmarkningAdd_text_Camera", $"image {photo}", "wait", "dialog Ok");

            // A long press on the photo starts selection mode, which changes the title and
            // replaces the menu.
            Run("longtap imageview");
            Assert.Contains("title: Bilder i avviket\n", Screen);
            Assert.Contains("menu: menu_avvik_delete \"Slett\"  menu_avvik_checkuncheckall_yes \"Velg alle\"  menu_avvik_checkuncheckall_no \"Avslutt valg\"\n", Screen);

            // Back must only leave selection mode: the screen stays open with no dialog, the save
            // menu returns, checkmarks are gone and the photo is kept.
            Run("back");
            Assert.StartsWith("== AvvikAddActivity", Screen);
            Assert.DoesNotContain("dialog:", Screen);
            Assert.Contains("title: Nytt avvik\n", Screen);
            Assert.Contains("menu: menu_avvik_save \"Lagre\"  menu_avvik_delete \"Slett\"  menu_avvik_fullscreen \"Fullskjerm\"\n", Screen);
            Assert.DoesNotContain("checkuncheckall", Screen);
            Assert.DoesNotContain("ic_checkmark", Screen);
            Assert.Contains("recyclerviewAvvikAdd RecyclerView (1 rows)", Screen);
        }

        [Fact]
        public void PhotosDeletedOneAtATime_TheRemainingPhotoShowsItsOwnTitle()
        {
            string photo = Photo("stige.jpg", 40, 30, SKColors.Orange);
            OpenDeviations();
            // Three photos arrive from one gallery pick.
            Run("tap fab", "wait", "tap relativelayoutAnmarkningAdd_text_Gallery", "dialog Ok", $"image {photo} {photo} {photo}", "wait", "dialog Ok");
            // The second photo is given the title Andre and saved.
            Run("tap imageview#1", "wait", "dialog Ok", "type image_title Andre", "menu save", "wait");

            // The first photo and then the titled one are each selected with a long press and deleted.
            Run("longtap imageview#0", "menu menu_avvik_delete", "dialog OK");
            // After the first delete the titled photo has moved to index 0, so the same command
            // deletes it.
            Run("longtap imageview#0", "menu menu_avvik_delete", "dialog OK");

            Assert.Contains("recyclerviewAvvikAdd RecyclerView (1 rows)", Screen);
            // The remaining photo keeps its empty title instead of taking on the deleted one's.
            Assert.Equal("", Assert.Single(DbContext.connection.Table<AvvikImages>().ToList()).Imagetitle);
            Assert.Contains("- TextView \"Uten tittel\"", Screen);
            Assert.DoesNotContain("Andre", Screen);
        }

        [Fact]
        public void SwipeDeleteUndo_ThenUpload_ReportWithPhotosReachesServerAndRowTurnsSynced()
        {
            string photo = Photo("stige.jpg", 40, 30, SKColors.Orange);
            OpenDeviations();
            Run("tap fab", "wait", "tap relativelayoutAnmarkningAdd_text_Gallery", "dialog Ok", $"image {photo} {photo}", "wait", "dialog Ok");
            Run("tap linearLayoutAddAvvikProject", KontorbyggSentrum, "type edittextAddAvvikFragmentTitle Løs stige",
                "menu menu_avvik_save", "wait", "dialog Ok");
            Assert.Contains("imageCounter TextView \"2\"", Screen);

            // The swipe deletes the report from the table at once, before the snackbar closes, so
            // the list and the unsynced counter go empty.
            Run("swipe mRecyclerView 0 left");
            Assert.Contains("notFound TextView \"Ingen avvik funnet for valgt periode\"", Screen);
            Assert.Contains("snackbar: Avvik slettet [Angre]", Screen);
            Assert.DoesNotContain("MainMenuNonSyncedItems", Screen);
            Assert.Empty(DbContext.connection.Table<Avvik>().ToList());

            // Tapping the snackbar undoes the delete and brings back the report with both photos.
            Run("snack", "wait");
            Assert.Contains("label2 TextView \"Løs stige (Kontorbygg Sentrum)\"", Screen);
            Assert.Contains("imageCounter TextView \"2\"", Screen);
            Assert.Contains("MainMenuNonSyncedItems TextView \"1\"", Screen);
            var restored = Assert.Single(DbContext.connection.Table<Avvik>().ToList());
            // Counted against the restored row's Id, so the photos must point at the row that now
            // exists.
            Assert.Equal(2, DbContext.connection.Table<AvvikImages>().Count(i => i.AvvikId == restored.Id));

            // Sync first asks for confirmation in the Last opp dialog.
            Run("menu sync");
            Assert.Contains("dialog: Last opp", Screen);
            Run("dialog OK", "wait");
            UntilUploadEnds();

            // Exactly one report reached the server; its photos are looked up under the server id
            // that the upload handed back.
            var sent = Assert.Single(Store.Avvik);
            Assert.Equal(("Løs stige", 101, ProjectId("Kontorbygg Sentrum")), (sent.Title, sent.ServerUserID, sent.LocalProjectID));
            var sentImages = Store.AvvikImages[sent.ServerAvvikId];
            Assert.Equal(2, sentImages.Count);
            Assert.All(sentImages, i => Assert.False(string.IsNullOrEmpty(i.Imagebinary)));
            // An uploaded report is locked against editing and no longer counts as unsynced.
            Assert.True(Stored("Løs stige").IsLockedForEditing);
            Assert.Equal(0, AvvikData.GetNonSyncedAvvikCount());
            // The list row shows the synced icon once the upload is done, and the progress bar,
            // counter and photo count disappear.
            Until("icon ImageView check_circle");
            Assert.DoesNotContain("MainMenuProgressBar", Screen);
            Assert.DoesNotContain("MainMenuNonSyncedItems", Screen);
            Assert.DoesNotContain("imageCounter TextView", Screen);
        }

        [Fact]
        public void TypedWhileProjectsSync_IsKept_AndReportGetsTheShownProjectWhenItsOwnIsGone()
        {
            OpenDeviations();
            Run("tap fab", "wait", "tap linearLayoutAddAvvikProject", KontorbyggSentrum, "type edittextAddAvvikFragmentTitle Løs stige",
                "menu menu_avvik_save", "wait", "dialog Ok");
            // The local id is read before the project is removed, since ProjectId cannot find it
            // afterwards.
            int kontorbygg = ProjectId("Kontorbygg Sentrum");
            RemoveProjectOnServer("Kontorbygg Sentrum");

            // The new report starts from the standard project, which the sync finds gone.
            WhileServerIsSlow("tap fab", "type edittextAddAvvikFragmentTitle Hull i gulv");
            Assert.Contains("edittextAddAvvikFragmentTitle EditText \"Hull i gulv\"", Screen);
            Assert.Contains("textviewAddAvvikProjectValue TextView \"Skolebygg Nord\"", Screen);
            Run("menu menu_avvik_save", "wait");

            // The new report is stored with the project the screen shows, while the older one
            // keeps the removed project's local id.
            Assert.Equal(ProjectId("Skolebygg Nord"), Stored("Hull i gulv").LocalProjectID);
            Assert.Equal(kontorbygg, Stored("Løs stige").LocalProjectID);
        }

        [Fact]
        public void ClosedReport_KeepsItsCloseDate_WhenEditedAndSaved()
        {
            OpenDeviations();
            // Tapping the switch row closes the report, which sets DateClosed on save.
            Run("tap fab", "wait", "type edittextAddAvvikFragmentTitle Løs stige", "tap linearLayoutAvvikIsClosedSwitch",
                "menu menu_avvik_save", "wait", "dialog Ok");
            DateTime? closed = Stored("Løs stige").DateClosed;
            Assert.NotNull(closed);

            Run("tap label1", "wait");
            // The edit screen shows the switch checked.
            Assert.Contains("switchAvvikAddIsClosed SwitchCompat [x]", Screen);
            Run("type edittextAddAvvikFragmentDescription Mangler fot", "menu menu_avvik_save", "wait");

            var ladder = Stored("Løs stige");
            // Saving again leaves IsClosed and the first DateClosed unchanged.
            Assert.Equal(("Mangler fot", true, closed), (ladder.Description, ladder.IsClosed, ladder.DateClosed));
        }

        [Fact]
        public void TwoReportsSwipedAwayAtOnce_UndoBringsBackTheSecond()
        {
            OpenDeviations();
            Run("tap fab", "wait", "type edittextAddAvvikFragmentTitle Stige", "menu menu_avvik_save", "wait", "dialog Ok",
                "tap fab", "wait", "type edittextAddAvvikFragmentTitle Maling", "menu menu_avvik_save", "wait");
            // Captures the first word of row #1's title, which the trailing space ends.
            string second = Regex.Match(Screen, "label2#1 TextView \"(\\w+) ").Groups[1].Value;

            // Both swipes fall within the first snackbar's time on screen.
            Android.App.Host.Invoke(() =>
            {
                var list = Android.App.Host.Top.FindViewById<RecyclerView>(Resource.Id.mRecyclerView);
                // Both swipes use index 0, because after the first removal the other report moves
                // up to that index.
                Assert.True(list.Swipe(0, true));
                Assert.True(list.Swipe(0, true));
            }, TimeSpan.FromSeconds(30));
            Run("wait");
            // Both reports are gone from the table before any undo.
            Assert.Empty(DbContext.connection.Table<Avvik>().ToList());

            Run("snack", "wait");
            // Only the report swiped last comes back, with its project.
            Assert.Contains($"label2 TextView \"{second} (Skolebygg Nord)\"", Screen);
            Assert.Equal(second, Assert.Single(DbContext.connection.Table<Avvik>().ToList()).Title);
        }
    }
}
