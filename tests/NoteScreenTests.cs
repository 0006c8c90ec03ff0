/*
 * Exercises the note screen and the note list through PhoneTest's device commands, and checks both
 * the printed screen text and the local tables (NoteData, NoteImageData, ProjectData,
 * SettingsData) after each step. The extern alias lets the server's NoteSynced type be named
 * ServerNote beside the app's own model, so a test can seed Store with a note that exists only on
 * the server side. Each test first calls OpenNotes, which logs in and selects period 0. Most tests
 * then create a note through NewNoteWithCameraPhoto. Photos are generated JPEGs of different
 * sizes, so StoredPhotos can tell them apart by their decoded width and height.
 */
extern alias server;
using SkiaSharp;
using SysaVia.Data;
using ServerNote = server::SysaVia.Model.NoteSynced;

namespace SysaVia.Tests
{
    /// <summary>
    /// The note screen (NoteAddActivity with NoteAddFragment) and the note list (NoteListFragment, drawer item
    /// "Notater") on the device: a note with project and photos saved, edited and deleted; the list by period,
    /// swipe delete with Undo, and upload.
    /// </summary>
    public class NoteScreenTests : PhoneTest
    {
        /// <summary>
        /// The list prints this text when the chosen period has no notes, so the tests use it to
        /// show that a deletion emptied the list.
        /// </summary>
        const string NoRows = "rv_text_missing_item TextView \"Ingen notater funnet for valgt periode\"";

        /// <summary>The sizes ("WxH") of a stored note's photos in the order they were added.</summary>
        static string[] StoredPhotos(int noteId) => NoteImageData.GetNoteImages(noteId).OrderBy(i => i.ImageId)
            .Select(i => { using var b = SKBitmap.Decode(i.Image); return $"{b.Width}x{b.Height}"; }).ToArray();

        /// <summary>Logs in and opens the notes list from the drawer on "this week".</summary>
        string OpenNotes()
        {
            LogInOnPhone();
            // Period index 0 is this week and index 1 is last week, which NoteList_ByPeriod relies
            // on when it switches between them.
            return Run("menu nav_notes", "wait", "select periodSelection 0", "wait");
        }

        /// <summary>From the list's button, a new note with a camera photo (the first-photo tip closed).</summary>
        string NewNoteWithCameraPhoto(string photo) =>
            Run("tap fab", "wait", "tap noteAdd_addPhotoButton", $"image {photo}", "dialog Ok");

        /// <summary>
        /// Walks one note through its whole life: it is refused without a title, then saved with a
        /// project and two photos, edited down to one photo and a new title, and finally deleted
        /// together with its photo.
        /// </summary>
        [Fact]
        public void Note_WithProjectAndTwoPhotos_IsSavedEditedAndDeleted_AndNeedsATitle()
        {
            // The sizes, not the colours, are what StoredPhotos compares: 40x30 identifies the
            // camera photo and 30x50 the gallery one.
            string camera = Photo("camera.jpg", 40, 30, SKColors.Red);
            string gallery = Photo("gallery.jpg", 30, 50, SKColors.Blue);
            OpenNotes();
            NewNoteWithCameraPhoto(camera);
            // The project chooser's entry 1 is taken, and the later asserts show it is Kontorbygg
            // Sentrum.
            Run("tap noteAdd_addImage", "dialog Ok", $"image {gallery}", "tap cardProjectAdd", "dialog 1",
                "type text_noteNotes Sprekk i mur");
            // Two rows show that the camera photo and the gallery photo both reached the screen's
            // photo list before any save.
            Assert.Contains("noteAdd_recyclerView RecyclerView (2 rows)", Screen);

            // Without a title the note is refused and the screen stays.
            Run("menu save_note");
            Assert.Contains("snackbar: Notatet må ha en tittel [Lukk]", Screen);
            Assert.StartsWith("== NoteAddActivity", Screen);
            // The refused save still leaves one unsynced note row with a null title. The later
            // Single shows that the successful save reuses that row and does not add a second one.
            Assert.Null(Assert.Single(NoteData.GetNonSyncedNotes()).Title);

            Run("type text_noteTitle Befaring", "menu save_note", "dialog Ok");
            Assert.Contains("fragments: NoteListFragment", Screen);
            Assert.Contains("rv_note_item_text_caption_2 TextView \"Befaring (Kontorbygg Sentrum)\"", Screen);
            // The drawer counts this one pending note. Once nothing is pending, the counter's view
            // is gone entirely, as the check after deletion shows.
            Assert.Contains("MainMenuNonSyncedItems TextView \"1\"", Screen);
            var note = Assert.Single(NoteData.GetNonSyncedNotes());
            int kontorbygg = ProjectData.GetSyncedProjects().Single(p => p.Name == "Kontorbygg Sentrum").LocalProjectId;
            // 101 is the server user id that these tests treat as the logged-in user. The project
            // is stored as its local id, not its name.
            Assert.Equal(("Befaring", "Sprekk i mur", kontorbygg, 101), (note.Title, note.Notes, note.LocalProjectId, note.ServerUserId));
            // Ordering by ImageId gives the order in which the photos were added: the camera photo
            // first, then the gallery photo.
            Assert.Equal(new[] { "40x30", "30x50" }, StoredPhotos(note._id));

            // Edit: the camera photo is selected and deleted, the title changed.
            Run("tap rv_note_item_text_caption_2", "wait");
            Assert.Contains("title: Endre notat", Screen);
            Assert.Contains("text_noteTitle EditText \"Befaring\"", Screen);
            // The long tap enters photo selection with photo #0, the camera photo. In that mode
            // delete_note asks to delete the photo rather than the note, as the dialog title
            // shows.
            Run("longtap imageview#0", "menu delete_note");
            Assert.Contains("dialog: Slett bilde", Screen);
            // "type" replaces the field's text: typing "Befaring tak" over "Befaring" yields
            // "Befaring tak", not the two strings joined.
            Run("dialog OK", "type text_noteTitle Befaring tak", "menu save_note", "wait");
            Assert.Contains("rv_note_item_text_caption_2 TextView \"Befaring tak (Kontorbygg Sentrum)\"", Screen);
            note = Assert.Single(NoteData.GetNonSyncedNotes());
            Assert.Equal(("Befaring tak", kontorbygg), (note.Title, note.LocalProjectId));
            // Only the 30x50 gallery photo remains, so the selected camera photo was the one
            // removed.
            Assert.Equal(new[] { "30x50" }, StoredPhotos(note._id));

            // Delete from the screen: off the list at once, its photo too once the Undo snackbar has passed.
            Run("tap rv_note_item_text_caption_2", "wait", "menu delete_note");
            Assert.Contains("dialog: Slett notat", Screen);
            Run("dialog OK");
            // The row leaves the list at once, while the Undo snackbar is still showing.
            Assert.Contains(NoRows, Screen);
            Assert.Contains("snackbar: Notat slettet [Angre]", Screen);
            // The snackbar times out at the next action, here the list shown again.
            Assert.Contains(NoRows, Run("select periodSelection 0", "wait"));
            Assert.DoesNotContain("MainMenuNonSyncedItems", Screen);
            // Once the Undo window has passed, neither a note row nor a photo row remains.
            Assert.Empty(NoteData.GetNonSyncedNotes());
            Assert.Empty(NoteImageData.GetAllNoteImageIds(50));
        }

        /// <summary>
        /// Checks that Back in photo selection only leaves selection mode. It must not open a
        /// dialog or leave the screen. The title and the three regular menu items must come back,
        /// and the note must then save with both photos.
        /// </summary>
        [Fact]
        public void BackInPhotoSelection_GivesTheNormalMenuAgain_AndTheNoteIsSaved()
        {
            string photo = Photo("mur.jpg", 40, 30, SKColors.Gray);
            OpenNotes();
            NewNoteWithCameraPhoto(photo);
            // The same file is added twice, so both stored photos are 40x30. The long tap switches
            // the screen into selection mode.
            Run("tap noteAdd_addImage", "dialog Ok", $"image {photo}", "type text_noteTitle Befaring", "longtap imageview#0");
            Assert.Contains("title: Velg bilder\n", Screen);

            Run("back");
            Assert.StartsWith("== NoteAddActivity", Screen);
            Assert.DoesNotContain("dialog:", Screen);
            Assert.Contains("title: Nytt notat\n", Screen);
            Assert.Contains("menu: save_note \"Lagre\"  delete_note \"Slett\"  fullscreen \"Fullskjerm\"\n", Screen);

            Run("menu save_note", "dialog Ok");
            // No project was picked, yet the note shows Skolebygg Nord, the project the screen
            // starts with after this login.
            Assert.Contains("rv_note_item_text_caption_2 TextView \"Befaring (Skolebygg Nord)\"", Screen);
            Assert.Equal(new[] { "40x30", "40x30" }, StoredPhotos(Assert.Single(NoteData.GetNonSyncedNotes())._id));
        }

        /// <summary>
        /// Seeds a server note dated last week, then checks the period filter, swipe delete with
        /// Undo, and upload. After the upload the new note carries the same check_circle icon as
        /// the server's note.
        /// </summary>
        [Fact]
        public void NoteList_ByPeriod_SwipeDeleteUndo_AndUploadLocksTheRow()
        {
            string photo = Photo("camera.jpg", 40, 30, SKColors.Red);
            // Seven days before today puts the note in the previous period and not in this week,
            // as the two period views below check.
            DateTime lastWeek = DateTime.Today.AddDays(-7).AddHours(10);
            // Store is locked while the note is added. WhileServerIsSlow takes the same lock to
            // hold back the server's answers.
            lock (Store)
            {
                // One fresh Store.Next() value serves as both the note id and LastModifiedAuto, so
                // the app's next sync sees the note as changed.
                int id = Store.Next();
                int skolebygg = Store.Projects.Single(p => p.Name == "Skolebygg Nord").LocalProjectId;
                Store.Notes.Add(new ServerNote { NoteId = id, LastModifiedAuto = id, ServerCompanyId = 1, ServerUserId = 101,
                    LocalProjectID = skolebygg, Title = "Stillas", Created = lastWeek, Modified = lastWeek });
            }
            OpenNotes();
            NewNoteWithCameraPhoto(photo);
            Run("type text_noteTitle Befaring", "menu save_note", "dialog Ok");

            // This week: only the new note, not yet uploaded; last week: only the server's note, locked.
            Assert.Contains("rv_note_item_icon ImageView NumberOneInBlackCircle", Screen);
            Assert.Contains("rv_note_item_text_caption_2 TextView \"Befaring (Skolebygg Nord)\"", Screen);
            Assert.DoesNotContain("Stillas", Screen);
            Run("select periodSelection 1", "wait");
            Assert.Contains("rv_note_item_icon ImageView check_circle", Screen);
            Assert.Contains(lastWeek.ToString("dd.MM.yyyy"), Screen);
            Assert.Contains("rv_note_item_text_caption_2 TextView \"Stillas (Skolebygg Nord)\"", Screen);
            Assert.DoesNotContain("Befaring", Screen);
            Run("select periodSelection 0", "wait");

            // Swipe deletes; Undo brings the note back with its photo.
            Run("swipe my_recycler_view 0 left");
            Assert.Contains(NoRows, Screen);
            Assert.Contains("snackbar: Notat slettet [Angre]", Screen);
            Assert.Empty(NoteData.GetNonSyncedNotes());
            // "snack" presses the snackbar's action. Afterwards the note is listed again and the
            // pending counter is back to 1.
            Run("snack", "wait");
            Assert.Contains("rv_note_item_text_caption_2 TextView \"Befaring (Skolebygg Nord)\"", Screen);
            Assert.Contains("MainMenuNonSyncedItems TextView \"1\"", Screen);
            var note = Assert.Single(NoteData.GetNonSyncedNotes());
            Assert.Equal(new[] { "40x30" }, StoredPhotos(note._id));

            Run("menu action_note_sync");
            Assert.Contains("dialog: Last opp notater", Screen);
            Run("dialog OK", "wait");
            // UntilUploadEnds reprints the screen until the progress bar is gone, at most 50 times
            // with 100 ms between tries. It never fails by itself; the MainMenuProgressBar check
            // below is what fails if the upload hangs.
            UntilUploadEnds();

            // On the server the uploaded note keeps user 101 and the app's local project id.
            var sent = Assert.Single(Store.Notes, n => n.Title == "Befaring");
            Assert.Equal((101, note.LocalProjectId), (sent.ServerUserId, sent.LocalProjectID));
            var image = Assert.Single(Store.NoteImages[sent.NoteId]);
            // The server holds the photo as base64. Decoding it back to 40x30 shows that the image
            // itself was sent, not only its row.
            using (var stored = SKBitmap.Decode(Convert.FromBase64String(image.imagebinary)))
                Assert.Equal((40, 30), (stored.Width, stored.Height));
            Assert.Empty(NoteData.GetNonSyncedNotes());
            Assert.Contains("rv_note_item_icon ImageView check_circle", Screen);
            Assert.Contains("rv_note_item_text_caption_2 TextView \"Befaring (Skolebygg Nord)\"", Screen);
            Assert.DoesNotContain("NumberOneInBlackCircle", Screen);
            Assert.DoesNotContain("MainMenuNonSyncedItems", Screen);
            Assert.DoesNotContain("MainMenuProgressBar", Screen);
        }

        /// <summary>
        /// Saves a note on Kontorbygg Sentrum and then removes that project on the server. A new
        /// note is opened while the server is held back, and its typed title must survive the sync
        /// that finishes afterwards. Both the note and the settings' standard project must then
        /// fall to Skolebygg Nord.
        /// </summary>
        [Fact]
        public void TypedWhileProjectsSync_IsKept_AndNoteGetsTheShownProjectWhenTheStandardIsGone()
        {
            OpenNotes();
            Run("tap fab", "wait", "tap cardProjectAdd", "dialog 1", "type text_noteTitle Befaring", "menu save_note", "dialog Ok");
            // RemoveProjectOnServer also gives every remaining project a new LastModifiedAuto, so
            // the app's next project check finds a change to sync.
            RemoveProjectOnServer("Kontorbygg Sentrum");

            // While Store is locked, the app's syncs cannot finish, so the title is typed during
            // the sync. The asserts below read Screen, which after WhileServerIsSlow's closing
            // wait shows the screen once the sync is done.
            WhileServerIsSlow("tap fab", "type text_noteTitle Sprekk i mur");
            Assert.Contains("text_noteTitle EditText \"Sprekk i mur\"", Screen);
            Assert.Contains("text_projectName TextView \"Skolebygg Nord\"", Screen);
            Run("menu save_note", "wait");

            int skolebygg = ProjectData.GetSyncedProjects().Single(p => p.Name == "Skolebygg Nord").LocalProjectId;
            Assert.Equal(skolebygg, NoteData.GetNonSyncedNotes().Single(n => n.Title == "Sprekk i mur").LocalProjectId);
            // The setting moves as well, not only the note's project.
            Assert.Equal(skolebygg, SettingsData.GetSettings().standardProjectId);
        }
    }
}
