/*
 * Works through the main menu's drawer items on the phone: upload all, settings, about with the
 * support mail, the rating prompt and logout. Results are checked on the screen dump, in the
 * server Store and in the local tables. The extern alias keeps the server's Activities type apart
 * from the local model's Activities, which the delete test reads.
 */
extern alias server;
using SysaVia.Data;
using SysaVia.Model;
using ServerActivity = server::SysaVia.Model.Activities;

namespace SysaVia.Tests
{
    /// <summary>
    /// The main menu's drawer on the device: upload all, settings, about, the rating prompt and logout.
    /// </summary>
    public class MainMenuScreenTests : PhoneTest
    {
        /// <summary>Saves a new hour with the add screen's defaults through the drawer.</summary>
        string AddHour() => Run("menu nav_addhour", "wait", "tap hourAddSave", "wait");

        /// <summary>Starts the app this many times more, each time checking the rating prompt is not shown.</summary>
        void LaunchWithoutPrompt(int times)
        {
            // Every launch counts toward the rating prompt, so each one is checked for its
            // absence.
            for (int i = 0; i < times; i++)
                Assert.DoesNotContain("dialog: Vurder appen", Run("launch"));
        }

        [Fact]
        public void UploadAll_SendsHourDeviationNoteAndRound()
        {
            LogInOnPhone();
            AddHour();
            // Creates a deviation report, a note and a Vernerunde, so that one upload has all four
            // kinds to send.
            Run("menu nav_addavvik", "type edittextAddAvvikFragmentTitle Løs stige", "menu menu_avvik_save",
                "menu nav_addnote", "type text_noteTitle Befaring", "menu save_note",
                "menu nav_vernerunde_start", "wait", "dialog Ok", "wait", "menu menu_vernerunde_register_save", "wait");

            Run("menu nav_upload");
            Assert.Contains("dialog: Last opp", Screen);
            Run("dialog OK", "wait");

            // The uploaded hour carries the settings default of 7.5 hours.
            Assert.Equal((101, 7.5), (Assert.Single(Store.Hours).ServerUserId, Store.Hours[0].Hours));
            Assert.Equal("Løs stige", Assert.Single(Store.Avvik).Title);
            Assert.Equal("Befaring", Assert.Single(Store.Notes).Title);
            Assert.Equal("Vernerunde byggeplass", Assert.Single(Store.VernerundeDetails.Values).Title);
            Assert.Single(Store.Vernerunder);
            Assert.Empty(HourNotSyncedData.GetNonSyncedHours());
            Assert.Empty(NoteData.GetNonSyncedNotes());
            Assert.Equal(0, AvvikData.GetNonSyncedAvvikCount());
            Assert.Equal(0, VernerundeData.GetNonSyncedVernerunderCount());
        }

        [Fact]
        public void UploadAll_WhileTheServiceSends_TheNoteStaysLockedInTheList()
        {
            LogInOnPhone();
            Run("menu nav_addnote", "type text_noteTitle Befaring", "menu save_note", "menu nav_upload");

            // The server is held busy, so the upload service is still sending when the list is opened. Offline, the list
            // starts no sync of its own, whose write could meet the service's on the one shared connection.
            Assert.Contains("rv_note_item_icon ImageView check_circle", WhileServerIsSlow("dialog OK", "online off", "menu nav_notes"));
            Assert.Equal("Befaring", Assert.Single(Store.Notes).Title);
        }

        [Fact]
        public void UploadAll_NothingToUpload_OrOffline_SaysSoAndSendsNothing()
        {
            LogInOnPhone();
            // With nothing unsynced, upload only shows a snackbar.
            Assert.Contains("snackbar: Ingenting å laste opp [OK]", Run("menu nav_upload"));

            AddHour();
            // Offline, the unsynced hour is neither sent nor removed, and no confirmation dialog
            // appears.
            Run("online off", "menu nav_upload");
            Assert.Contains("snackbar: Ingen nettverkstilkobling [OK]", Screen);
            Assert.DoesNotContain("dialog:", Screen);
            Assert.Empty(Store.Hours);
            Assert.Single(HourNotSyncedData.GetNonSyncedHours());
        }

        [Fact]
        public void Settings_DefaultsBecomeTheNewHoursDefaults_InvalidHoursRefused()
        {
            LogInOnPhone();
            // The non-numeric value is refused, and the setting keeps 7.5.
            Run("menu nav_settings", "wait", "tap textView_hour", "type EditText mange", "dialog Ok");
            Assert.Contains("dialog: Ugyldig verdi", Screen);
            Assert.Contains("Verdien er ikke et gyldig antall timer.", Screen);
            Run("dialog Ok");
            Assert.Contains($"textView_hour TextView \"{7.5}\"", Screen);

            // Entry 1 in each dialog gives "Rigging" and "Overtid 50%"; 6.5 is typed in the
            // current culture's format.
            Run("tap textView_hour", $"type EditText {6.5}", "dialog Ok",
                "tap settings_card_view_activity", "dialog 1", "tap settings_card_view_timetype", "dialog 1");
            Assert.Contains($"textView_hour TextView \"{6.5}\"", Screen);
            Assert.Contains("activityName_textView TextView \"Rigging\"", Screen);
            Assert.Contains("timetypeName_textView TextView \"Overtid 50%\"", Screen);

            // A new hour takes all three new defaults from settings.
            Run("menu nav_addhour", "wait");
            Assert.Contains("title: Ny timeføring", Screen);
            Assert.Contains("hourAddActivity TextView \"Rigging\"", Screen);
            Assert.Contains("hourAddTimeType TextView \"Overtid 50%\"", Screen);
            Assert.Contains($"hourAddHours EditText \"{6.5}\"", Screen);
            Assert.Equal(6.5, SettingsData.GetSettings().defaultHours);
        }

        [Fact]
        public void Settings_LeftWhileActivitiesSync_TheSyncStillEnds()
        {
            LogInOnPhone();
            // Store is locked while the server-side activity is added, so the change does not race
            // with other uses of Store.
            lock (Store)
                Store.Activities.Add(new ServerActivity { ServerCompanyId = 1, LocalActivityId = 90, Name = "Sveising", LastModifiedAuto = Store.Next() });

            // Leaves settings while its activity sync is held up on the slow server.
            WhileServerIsSlow("menu nav_settings", "back");

            Assert.Contains("fragments: MainMenuFragment", Screen);
            // The new activity is still stored, so leaving the screen did not stop the sync.
            Assert.Contains("Sveising", ActivityData.GetSyncedActivities().Select(a => a.Name));
        }

        [Fact]
        public void Settings_DeleteLocalData_AfterConfirming_EmptiesTablesAndShowsLogin()
        {
            LogInOnPhone();
            AddHour();

            // Deleting local data asks for confirmation first.
            Run("menu nav_settings", "wait", "tap settings_card_view_delete_local_data");
            Assert.Contains("dialog: Slett lokale data", Screen);
            Run("dialog OK", "wait");

            // After deleting, the login screen shows and the user, hours, projects and activities
            // tables are all empty.
            Assert.StartsWith("== LoginActivity\n", Screen);
            Assert.Contains("loginUsername EditText (Brukernavn)", Screen);
            Assert.Equal(0, UserData.UserCount());
            Assert.Empty(HourNotSyncedData.GetNonSyncedHours());
            Assert.Empty(DbContext.connection.Table<Projects>().ToList());
            Assert.Empty(DbContext.connection.Table<Activities>().ToList());
        }

        [Fact]
        public void About_ShowsEnglishPage_AndContactSupportMailsTheDatabaseCopy()
        {
            LogInOnPhone();

            Run("menu nav_about");
            Assert.Contains("title: Om SysaVia", Screen);
            // The about page loads the English asset.
            Assert.Contains("AboutWebWiev WebView file:///android_asset/about_en.html: About SysaVia", Screen);

            Run("menu about_menu_contact_support");
            Assert.Contains("dialog: Kontakt support", Screen);
            Run("dialog OK");
            Assert.Contains("sent out: intent: android.intent.action.SEND type application/octet-stream android.intent.extra.EMAIL=support@vendor.example", Screen);
            // The mail attaches the database copy through the app's file provider.
            Assert.Contains("android.intent.extra.STREAM=content://no.qualeria.sysavia.fileprovider/app_pictures/sikkerhetskopi.db3", Screen);

            // The copy lies in the app's own folder, not in the shared Pictures folder other apps read.
            string sdcard = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "sdcard");
            Assert.False(File.Exists(Path.Combine(sdcard, "Pictures", "SysaVia", "sikkerhetskopi.db3")));
            // The copy is a readable SQLite file that holds the logged-in user 101.
            string copy = Path.Combine(sdcard, "Android", "data", "no.qualeria.sysavia", "files", "Pictures", "sikkerhetskopi.db3");
            using var db = new SQLite.SQLiteConnection(copy);
            Assert.Equal(101, db.Table<Users>().Single().ServerUserId);
        }

        [Fact]
        public void RatingPrompt_OnFifteenthLaunch_NotOnSixteenthAfterCancel()
        {
            LogInOnPhone();
            // The login is the first launch and 13 more make 14 without the prompt, so the next
            // launch, the 15th, shows it.
            LaunchWithoutPrompt(13);

            Run("launch");
            Assert.Contains("dialog: Vurder appen", Screen);
            Assert.Contains("Liker du appen? Gi oss gjerne en vurdering i Google Play.", Screen);
            Run("dialog Avbryt");

            // After cancelling, the 16th launch shows no prompt, and the counter reads 16.
            LaunchWithoutPrompt(1);
            Assert.StartsWith("== MainMenuActivity\n", Screen);
            Assert.Equal(16, RatingData.Get().Counter);
        }

        [Fact]
        public void Logout_ShowsLogin_AndNextStartAsksForLoginAgain()
        {
            LogInOnPhone();

            // Logout removes the stored user, not just the screen.
            Run("menu nav_logout");
            Assert.StartsWith("== LoginActivity\n", Screen);
            Assert.Equal(0, UserData.UserCount());

            // With no stored user, a new start stays on the login form.
            Run("launch", "wait");
            Assert.StartsWith("== LoginActivity\n", Screen);
            Assert.Contains("loginUsername EditText (Brukernavn)", Screen);
            Assert.Contains("loginButton Button \"Logg inn\"", Screen);
        }
    }
}
