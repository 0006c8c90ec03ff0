/*
 * Runs the launcher screen on the phone through Run. It covers typing credentials, the messages
 * for each refused login, later starts with a stored user, and a shortcut launch. Most tests check
 * the screen dump and then the local user table. Server state is changed through Store or
 * ServerUnreachable before the step that should see it.
 */
using SysaVia.Data;
using SysaVia.Droid;

namespace SysaVia.Tests
{
    /// <summary>The launcher (LoginActivity) on the device: the form, its refusals, the start with a stored user, shortcuts.</summary>
    public class LoginScreenTests : PhoneTest
    {
        /// <summary>
        /// Shared by both offline start checks; the two cases must show identical text.
        /// </summary>
        const string OfflineSnackbar = "snackbar: Du er logget inn uten nett. Enkelte funksjoner er låst.";

        [Fact]
        public void FirstLogin_OpensMainMenu_WithUserNameInDrawerHeader()
        {
            // A first launch shows the empty form, with the hint on the username field.
            Assert.Contains("loginUsername EditText (Brukernavn)", Run("launch"));

            LogInOnPhone();

            Assert.StartsWith("== MainMenuActivity\n", Screen);
            Assert.DoesNotContain("snackbar:", Screen);
            Assert.Contains("nav_drawer_header_username TextView \"Ola Nordmann\"", Run("menu"));
            Assert.Equal(101, UserData.GetLoggedInUser().ServerUserId);
        }

        [Fact]
        public void EmptyFieldOrWrongPassword_ShowsMessage_StaysOnLoginScreen()
        {
            // Only the username is filled, so the form refuses before any login attempt.
            Run("launch", "type loginUsername ola", "tap loginButton");
            Assert.StartsWith("== LoginActivity\n", Screen);
            Assert.Contains("Fyll inn brukernavn og passord.", Screen);

            // Closes the message, adds a wrong password and tries again.
            Run("dialog Ok", "type loginPassword feil", "tap loginButton", "wait");
            Assert.StartsWith("== LoginActivity\n", Screen);
            Assert.Contains("Ukjent brukernavn eller feil passord.", Screen);
            // No refused attempt may leave a user stored.
            Assert.Equal(0, UserData.UserCount());
        }

        [Theory]
        [InlineData("admin", "admin123", true, true, "Firmaadministratorer kan ikke logge inn i appen. Logg inn med en vanlig bruker.")]
        [InlineData("nils", "nils123", true, true, "Brukeren er ikke overført fra firmaets system ennå. Prøv igjen senere.")]
        [InlineData("per", "per123", true, true, "Brukeren er ikke aktiv.")]
        [InlineData("ola", "ola123", false, true, "Du må være tilkoblet internett for å logge inn.")]
        [InlineData("ola", "ola123", true, false, "Serveren er ikke tilgjengelig")]
        public void OtherRefusals_EachShowTheirMessage(string username, string password, bool online, bool serverUp, string message)
        {
            // Setup has to happen before logging in: either the server is made unreachable or the
            // phone goes offline.
            if (!serverUp)
                ServerUnreachable();
            if (!online)
                Run("online off");

            LogInOnPhone(username, password);

            Assert.StartsWith("== LoginActivity\n", Screen);
            Assert.Contains(message, Screen);
            Assert.Equal(0, UserData.UserCount());
        }

        [Fact]
        public void SecondStart_StoredUser_GoesStraightToMainMenu_WithServerChanges()
        {
            LogInOnPhone();
            // Changes the server's record after the first login; the next launch must show the new
            // name.
            Store.FindUser(101).Name = "Ola N. Nordmann";

            Run("launch");

            Assert.StartsWith("== MainMenuActivity\n", Screen);
            Assert.DoesNotContain("snackbar:", Screen);
            Assert.Contains("nav_drawer_header_username TextView \"Ola N. Nordmann\"", Run("menu"));
        }

        [Fact]
        public void SecondStart_OfflineOrServerDown_OpensMainMenu_WithOfflineSnackbar()
        {
            LogInOnPhone();

            // Two variants follow: first the phone offline, then online with the server down. Both
            // still open the main menu, with the offline snackbar.
            Run("online off", "launch");
            Assert.StartsWith("== MainMenuActivity\n", Screen);
            Assert.Contains(OfflineSnackbar, Screen);

            ServerUnreachable();
            Run("online on", "launch");
            Assert.StartsWith("== MainMenuActivity\n", Screen);
            Assert.Contains(OfflineSnackbar, Screen);
        }

        [Fact]
        public void StoredLoggedOutUser_LogsInAgainWithServerDown_OpensMainMenuWithName()
        {
            LogInOnPhone();
            // Deactivating the user on the server makes the next launch end on the login screen.
            Store.FindUser(101).IsActive = false;
            Assert.StartsWith("== LoginActivity\n", Run("launch", "wait"));

            ServerUnreachable();
            // With the server unreachable, logging in again as the stored user still succeeds and
            // shows the stored name.
            LogInOnPhone();

            Assert.StartsWith("== MainMenuActivity\n", Screen);
            Assert.Contains("nav_drawer_header_username TextView \"Ola Nordmann\"", Run("menu"));
            Assert.Equal(101, UserData.GetLoggedInUser().ServerUserId);
        }

        [Fact]
        public void ShortcutLaunch_NewNote_EndsInNoteScreen()
        {
            LogInOnPhone();

            Run($"launch shortcutCode={ShortcutCodes.AddNote}");

            Assert.StartsWith("== NoteAddActivity", Screen);
            Assert.Contains("title: Nytt notat\n", Screen);
            // The shortcut leaves exactly one unsynced note stored.
            Assert.Single(NoteData.GetNonSyncedNotes());
        }
    }
}
