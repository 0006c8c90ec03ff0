/*
 * Tests drive the safety-round screens on the device with text commands through Run, then check
 * the returned screen dump, the local database tables and, after uploads, the server-side Store.
 * Most tests start from RegisterRoundFromList, which saves one round with a fixed set of answers.
 * StoredPoints turns the stored points into short strings so they can be compared with
 * FilledPoints. Some tests change the Store under a lock, or hold the server busy with
 * WhileServerIsSlow, so that a background sync ends after the screen that started it has been
 * left.
 */
using SysaVia.Data;
using SysaVia.Model;

namespace SysaVia.Tests
{
    /// <summary>
    /// The safety-round screen (VernerundeRegisterActivity with its pages) driven on the device from the round list:
    /// register from a synced template, edit, delete, upload, and the locked server round.
    /// </summary>
    public class VernerundeScreenTests : PhoneTest
    {
        /// <summary>
        /// List caption of the round saved by RegisterRoundFromList; tests check whether it is
        /// present or absent to tell whether that round is still listed.
        /// </summary>
        const string Row = "caption2 TextView \"7 (Kontorbygg Sentrum)\"";

        /// <summary>From the list: template "Vernerunde byggeplass", project Kontorbygg Sentrum, number 7, in the first
        /// category point 1.1 Ok and 1.2 a non-conformity with a comment; saved.</summary>
        string RegisterRoundFromList()
        {
            // Every test needs a logged-in session first. The returned dump is the screen after
            // the final wait following the save, which callers check as the round list.
            LogInOnPhone();
            return Run("menu nav_vernerunder", "wait", "tap fab", "wait", "dialog Ok", "wait",
                "tap vernerunde_register_page1_select_project", "dialog 1", "type vernerunde_register_page1_number 7",
                "page vernerunde_register_viewpager 1", "tap page2_item_icon#0",
                "tap register_page3_item_radioButton1#0", "tap register_page3_item_radioButton2#1",
                "type register_page3_item_edit#1 Mangler rekkverk", "back",
                "menu menu_vernerunde_register_save", "wait");
        }

        /// <summary>The points of the only stored round (categories left out) as "position state comment".</summary>
        static string[] StoredPoints() => DbContext.connection.Table<VernerundePunkter>().ToList()
            .Where(p => p.CategoryMaster != -1).OrderBy(p => p.Position)
            .Select(p => $"{p.Position} {(p.Ok ? "ok" : p.NonConf ? "avvik" : p.NotRelevant ? "ir" : "-")} {p.Comment}".TrimEnd()).ToArray();

        /// <summary>
        /// Expected StoredPoints output after RegisterRoundFromList, in Position order. Point 1.2
        /// is stored as position 12 with NonConf set and the typed comment, giving "12 avvik
        /// Mangler rekkverk". Position 21 has no flag and an empty comment, so it formats as "21 -
        /// " and TrimEnd turns it into "21 -". StoredPoints leaves out rows whose CategoryMaster is
        /// -1.
        /// </summary>
        static readonly string[] FilledPoints = { "11 ok", "12 avvik Mangler rekkverk", "21 -", "22 -" };

        [Fact]
        public void NewRound_IsListedWithDeviationMark_AndCountsOneToUpload()
        {
            var screen = RegisterRoundFromList();

            Assert.Contains("fragments: VernerundeListFragment", screen);
            Assert.Contains(Row, screen);
            // The empty_item icon on the left marks a local round that has not been uploaded;
            // after an upload the same row shows closed_lock_item.
            Assert.Contains("iconLeft ImageView empty_item", screen);
            Assert.Contains("iconRight ImageView deviation_small", screen);
            // The main menu counter shows the number of rounds not yet uploaded, here the single
            // round just saved.
            Assert.Contains("MainMenuNonSyncedItems TextView \"1\"", screen);

            var round = Assert.Single(DbContext.connection.Table<Vernerunde>().ToList());
            Assert.Equal("Vernerunde byggeplass", round.Title);
            Assert.Equal(ProjectData.GetSyncedProjects().Single(p => p.Name == "Kontorbygg Sentrum").LocalProjectId, round.LocalProjectId);
            Assert.True(round.HasAvvik);
            Assert.Equal(101, round.ServerUserId);
            Assert.Equal(FilledPoints, StoredPoints());
            // The category rows are stored separately from the points, with positions 10 and 20;
            // their points are numbered 11, 12, 21 and 22 below them.
            Assert.Equal(new[] { 10, 20 }, VernerundeData.GetMasterPunkter(round.VernerundeId).Select(p => p.Position));
            Assert.Equal(1, VernerundeData.GetNonSyncedVernerunderCount());
        }

        [Fact]
        public void EditRound_ShowsItsPoints_AndSaveKeepsThem()
        {
            RegisterRoundFromList();

            // Tapping the first row's caption opens the saved round for editing, not a new
            // registration.
            var screen = Run("tap caption1#0", "wait");
            Assert.Contains("title: Endre vernerunde", screen);
            Assert.Contains("vernerunde_register_page1_project_name TextView \"Kontorbygg Sentrum\"", screen);
            Assert.Contains("vernerunde_register_page1_number EditText \"7\"", screen);
            // Moving to page 1 and tapping the first category opens its points, so the stored
            // radio buttons and comment can be read back.
            screen = Run("page vernerunde_register_viewpager 1", "tap page2_item_icon#0");
            Assert.Contains("register_page3_item_radioButton1#0 RadioButton [x]", screen);
            Assert.Contains("register_page3_item_radioButton2#1 RadioButton [x]", screen);
            Assert.Contains("register_page3_item_edit#1 EditText \"Mangler rekkverk\"", screen);

            // "back" closes the points page first; only then can the pager return to page 0, where
            // the number is changed before saving.
            screen = Run("back", "page vernerunde_register_viewpager 0", "type vernerunde_register_page1_number 8",
                "menu menu_vernerunde_register_save", "wait");

            Assert.Contains("caption2 TextView \"8 (Kontorbygg Sentrum)\"", screen);
            Assert.Contains("iconRight ImageView deviation_small", screen);
            Assert.Equal("8", Assert.Single(DbContext.connection.Table<Vernerunde>().ToList()).Number);
            // Changing only the number must leave every stored point exactly as it was registered.
            Assert.Equal(FilledPoints, StoredPoints());
        }

        [Fact]
        public void DeleteEditedRound_RemovesItFromListAndDatabase()
        {
            RegisterRoundFromList();

            // Deleting needs the confirmation dialog's OK; the final wait lets the screen return
            // to the list.
            var screen = Run("tap caption1#0", "wait", "menu menu_vernerunde_register_delete", "dialog OK", "wait");

            Assert.Contains("fragments: VernerundeListFragment", screen);
            Assert.DoesNotContain(Row, screen);
            // With nothing left to upload, the counter is not shown at all, rather than showing 0.
            Assert.DoesNotContain("MainMenuNonSyncedItems", screen);
            Assert.Empty(DbContext.connection.Table<Vernerunde>().ToList());
            // Deleting a round also removes its points and category rows.
            Assert.Empty(DbContext.connection.Table<VernerundePunkter>().ToList());
            Assert.Equal(0, VernerundeData.GetNonSyncedVernerunderCount());
        }

        [Fact]
        public void Upload_SendsRoundToServer_AndItComesBackLockedAndATapOpensNothing()
        {
            RegisterRoundFromList();

            Run("menu uploadVernerunde", "dialog OK", "wait");
            // Waits until the background upload has finished before the Store and the tables are
            // read.
            UntilUploadEnds();

            // The Store keeps the details the phone sent, so the number, title, deviation flag and
            // the two answered points can be checked.
            var sent = Assert.Single(Store.VernerundeDetails.Values);
            Assert.Equal(("7", "Vernerunde byggeplass", true), (sent.Number, sent.Title, sent.HasAvvik));
            Assert.Contains(sent.Punkter, p => p.Position == 12 && p.NonConf && p.Comment == "Mangler rekkverk");
            Assert.Contains(sent.Punkter, p => p.Position == 11 && p.Ok);
            var server = Assert.Single(DbContext.connection.Table<ServerVernerunde>().ToList());
            // After the upload the local round is gone and replaced by a server round whose id
            // matches the one the Store assigned.
            Assert.Equal(Assert.Single(Store.Vernerunder).ServerVernerundeId, server.ServerVernerundeId);
            Assert.Empty(DbContext.connection.Table<Vernerunde>().ToList());
            Assert.DoesNotContain("MainMenuProgressBar", Screen);
            Assert.DoesNotContain("MainMenuNonSyncedItems", Screen);
            Assert.Contains(Row, Screen);
            Assert.Contains("iconLeft ImageView closed_lock_item", Screen);
            Assert.Contains("iconRight ImageView deviation_small", Screen);

            // The locked row is not clickable: the tap opens nothing.
            var screen = Phone.Run("tap caption1#0");
            // The dump reports that the tap on the locked row reached no listener.
            Assert.Contains("nothing reacts to it", screen);
            // The extra wait shows that no register screen opens later either.
            Assert.Contains("fragments: VernerundeListFragment", Run("wait"));
            Assert.DoesNotContain("VernerundeRegisterActivity", Screen);
            Assert.Single(DbContext.connection.Table<ServerVernerunde>().ToList());
            Assert.Empty(DbContext.connection.Table<Vernerunde>().ToList());
        }

        [Fact]
        public void MainMenuStart_SavedRound_CountsOnMainMenu()
        {
            LogInOnPhone();

            // A round started from the main menu is saved without answering any points, and saving
            // returns to the main menu.
            var screen = Run("menu nav_vernerunde_start", "wait", "dialog Ok", "wait", "menu menu_vernerunde_register_save", "wait");

            Assert.Contains("fragments: MainMenuFragment", screen);
            // The counter must follow the "Vernerunder" text in the dump; its own index is left
            // open with \d.
            Assert.Matches("SidemeyItemText#3 TextView \"Vernerunder\"\\s+SidemeyItemCounter#\\d TextView \"1\"", screen);
            var round = Assert.Single(DbContext.connection.Table<Vernerunde>().ToList());
            Assert.False(round.HasAvvik);
            Assert.Equal(new[] { "11 -", "12 -", "21 -", "22 -" }, StoredPoints());
            Assert.Equal(1, VernerundeData.GetNonSyncedVernerunderCount());
        }

        [Fact]
        public void SwipeTwoRounds_UndoTheSecond_DeletesOnlyTheFirst()
        {
            RegisterRoundFromList();
            // A second round, number 9, is added so there are two rows to swipe.
            Run("tap fab", "wait", "dialog Ok", "wait", "type vernerunde_register_page1_number 9",
                "menu menu_vernerunde_register_save", "wait");
            var first = DbContext.connection.Table<Vernerunde>().First(v => v.Number == "7").VernerundeId;

            // Both swipes while the first undo snackbar is still shown (a device command lets it time out first).
            Android.App.Host.Invoke(() =>
            {
                // The swipes run inside Host.Invoke, with a ten-second limit, so both happen
                // before the first undo snackbar times out. Each swipe uses row 0, so the second
                // swipe hits the row that moved up after the first.
                var list = Android.App.Host.Top.FindViewById<Android.Support.V7.Widget.RecyclerView>(SysaVia.Droid.Resource.Id.vernerundeList);
                Assert.True(list.Swipe(0, true) && list.Swipe(0, true));
            }, TimeSpan.FromSeconds(10));
            // "snack" presses undo on the snackbar that is showing, which belongs to the second
            // swipe; only the first swipe's delete goes through.
            Run("snack", "wait");

            Assert.Contains("caption2 TextView \"9 (", Screen);
            Assert.Equal(new[] { "9" }, DbContext.connection.Table<Vernerunde>().ToList().Select(v => v.Number));
            // The round that was deleted for good must leave none of its points behind.
            Assert.Empty(DbContext.connection.Table<VernerundePunkter>().ToList().Where(p => p.VernerundeId == first));
        }

        /// <summary>Removes the second template ("Vernerunde verksted") on the server.</summary>
        void RemoveSecondTemplate()
        {
            // Store is changed under the same lock the other tests use for their server-side
            // edits.
            lock (Store)
                Store.Vernerundemaler.RemoveAll(m => m.ServerVernerundemalId == 2);
        }

        [Fact]
        public void MainMenuStart_AfterTheChosenTemplateIsGone_OkStartsTheFirst()
        {
            LogInOnPhone();
            // The first visit picks dialog entry 1, starts a round and then discards it, so that
            // template is the one chosen last. Then that template is removed from the server.
            Run("menu nav_vernerunde_start", "wait", "dialog 1", "dialog Ok", "wait", "back", "dialog Forkast", "wait");
            RemoveSecondTemplate();

            var screen = Run("menu nav_vernerunde_start", "wait", "dialog Ok", "wait");

            Assert.StartsWith("== VernerundeRegisterActivity", screen);
            // The new round opens with the remaining template, which is recognised by the "Orden
            // og renhold" category on page 1.
            Assert.Contains("Orden og renhold", Run("page vernerunde_register_viewpager 1"));
        }

        [Fact]
        public void ListFab_AfterTheChosenTemplateIsGone_OkStartsTheFirst()
        {
            LogInOnPhone();
            // Same steps as the main-menu case, but the round is started from the list's add
            // button.
            Run("menu nav_vernerunder", "wait", "tap fab", "wait", "dialog 1", "dialog Ok", "wait", "back", "dialog Forkast", "wait");
            RemoveSecondTemplate();

            var screen = Run("tap fab", "wait", "dialog Ok", "wait");

            Assert.StartsWith("== VernerundeRegisterActivity", screen);
            Assert.Contains("Orden og renhold", Run("page vernerunde_register_viewpager 1"));
        }

        [Fact]
        public void LeavingANewRoundWhileProjectsAreChecked_StillStoresTheServersChangedProject()
        {
            LogInOnPhone();
            // The new-round screen is opened before the server changes the project, so its project
            // check has to fetch the change.
            Run("menu nav_vernerunder", "wait", "tap fab", "wait");
            lock (Store)
            {
                // Renaming the project and giving it a new LastModifiedAuto from Store.Next()
                // makes it count as changed on the server.
                var project = Store.Projects.Single(p => p.Name == "Skolebygg Nord");
                (project.Name, project.LastModifiedAuto) = ("Skolebygg Nord II", Store.Next());
            }

            // The server is held busy, so the first page's project check answers only after the round is left.
            Assert.Contains("fragments: VernerundeListFragment", WhileServerIsSlow("dialog Ok", "back", "dialog Forkast"));

            // The synced projects hold the new name even though the screen that asked for the
            // check was closed first.
            Assert.Contains("Skolebygg Nord II", ProjectData.GetSyncedProjects().Select(p => p.Name));
        }

        [Fact]
        public void LeavingTheListWhileTemplatesSync_LeavesTheAddButtonWorking()
        {
            LogInOnPhone();
            Run("menu nav_vernerunder", "wait");

            // The server is held busy, so the template sync started by the add button ends after the list is left.
            Assert.Contains("fragments: MainMenuFragment", WhileServerIsSlow("tap fab", "back"));
            // After the template sync from the left list has ended, the add button on the
            // deviation list must still open its add screen.
            Run("menu nav_avvik", "wait", "tap fab", "wait");

            Assert.StartsWith("== AvvikAddActivity", Screen);
        }
    }
}
