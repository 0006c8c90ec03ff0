/*
 * Drives the hours list and the hour registration screen through scripted phone commands passed to
 * Run, then checks two things: the rendered Screen dump and the local tables of unsynced and
 * synced hours. Every test starts with OpenHours, and most put a first hour in place with AddHour,
 * so both helpers set the state the later steps assume. Screen assertions match lines of the form
 * id, view type and quoted text. Renaming a view id or changing a label therefore breaks them. The
 * users "ola" (server id 101) and "kari" come from the server Store the tests run against.
 */
using SysaVia.Data;

namespace SysaVia.Tests
{
    /// <summary>The hours list and the hour registration screen (HourAddActivity) on the device.</summary>
    public class HourScreenTests : PhoneTest
    {
        /// <summary>Logs in and opens the hours list on "this week" (the period is kept between screens).</summary>
        string OpenHours(string username = "ola", string password = "ola123")
        {
            // Logs in first, because the drawer and the list only exist for a logged-in user.
            LogInOnPhone(username, password);
            // Taps the first drawer item, then picks option 0 of periodSelection; each "wait" lets
            // the screen settle before the next command.
            return Run("tap SidemeyItemText#0", "wait", "select periodSelection 0", "wait");
        }

        /// <summary>Adds an hour with these hours through the list's button and closes the "saved" message.</summary>
        string AddHour(string hours)
        {
            // Types only the hours, so project, activity, time type and date keep the add screen's
            // defaults.
            Run("tap fab", "wait", $"type hourAddHours {hours}", "tap hourAddSave", "wait");
            // Checked before closing the dialog, so a refused value fails here instead of
            // surfacing as a wrong row later.
            Assert.Contains("dialog: Timer lagret", Screen);
            return Run("dialog Ok");
        }

        [Fact]
        public void AddFromList_ShowsRowWithChoicesAndNewTotal()
        {
            OpenHours();
            Run("tap fab", "wait");
            Assert.Contains("title: Ny timeføring", Screen);
            // The interpolated 7.5 is formatted with the test's current culture, so the expected
            // text uses the same decimal separator the screen shows.
            Assert.Contains($"hourAddHours EditText \"{7.5}\"", Screen);

            // Picks entry 1 in the project dialog and in the time type dialog, then overwrites the
            // default 7.5 with 6.
            Run("tap hourAddCardProject", "dialog 1", "tap hourAddCardTimeType", "dialog 1",
                "type hourAddHours 6", "type hourAddNote Støping", "tap hourAddSave", "wait");

            Assert.Contains("== MainMenuActivity", Screen);
            Assert.Contains("rv_detalist_item_text_caption_2 TextView \"Montering - Kontorbygg Sentrum\"", Screen);
            Assert.Contains("rv_detalist_text_hours TextView \"6\"", Screen);
            // The total in parentheses sums the listed rows; with one 6-hour row it reads "(6)".
            Assert.Contains("lblTotalHours TextView \"(6)\"", Screen);
            Assert.Contains("MainMenuNonSyncedItems TextView \"1\"", Screen);
            var hour = Assert.Single(HourNotSyncedData.GetNonSyncedHours());
            // Compares all stored fields in one tuple. Date.Date drops the time part, since the
            // default date is today.
            Assert.Equal((101, 3, 1, 2, 6.0, "Støping", DateTime.Today),
                (hour.ServerUserId, hour.LocalProjectId, hour.LocalActivityId, hour.LocalTimeTypeId, hour.Hours, hour.Note, hour.Date.Date));
        }

        [Fact]
        public void EditHours_UpdatesRowAndTotal()
        {
            OpenHours();
            AddHour("6");

            // Tapping the hours cell of an unsynced row opens it for editing instead of adding a
            // new one.
            Run("tap rv_detalist_text_hours", "wait");
            Assert.Contains("title: Endre timeføring", Screen);
            Assert.Contains("hourAddHours EditText \"6\"", Screen);
            Run("type hourAddHours 3", "tap hourAddSave", "wait");
            Console.WriteLine(Screen);

            Assert.Contains("rv_detalist_text_hours TextView \"3\"", Screen);
            Assert.Contains("lblTotalHours TextView \"(3)\"", Screen);
            // Still exactly one stored row, so the edit replaced the hours in place rather than
            // adding a second entry.
            Assert.Equal(3, Assert.Single(HourNotSyncedData.GetNonSyncedHours()).Hours);
        }

        [Fact]
        public void DeleteFromScreen_ThenUndo_BringsItBack()
        {
            OpenHours();
            AddHour("6");

            // Delete is reached from inside the edit screen and asks for confirmation before
            // removing anything.
            Run("tap rv_detalist_text_hours", "wait", "tap hourAddDelete");
            Assert.Contains("dialog: Slett timeføring", Screen);
            Run("dialog OK");

            Assert.Contains("Ingen timer funnet for valgt periode", Screen);
            Assert.Contains("snackbar: Timeføring slettet [Angre]", Screen);
            // The row is already gone from storage while the undo snackbar is still showing.
            Assert.Empty(HourNotSyncedData.GetNonSyncedHours());

            // "snack" presses the snackbar's undo action, which must put back the same 6 hours and
            // the total.
            Run("snack", "wait");
            Assert.Contains("rv_detalist_text_hours TextView \"6\"", Screen);
            Assert.Contains("lblTotalHours TextView \"(6)\"", Screen);
            Assert.Equal(6, Assert.Single(HourNotSyncedData.GetNonSyncedHours()).Hours);
        }

        [Fact]
        public void Duplicate_AsksBeforeSaving()
        {
            OpenHours();
            AddHour("6");

            // Same hours, date and defaulted choices as the first entry, which triggers the
            // duplicate warning.
            Run("tap fab", "wait", "type hourAddHours 6", "tap hourAddSave", "wait");
            Assert.Contains("dialog: Timeføringen finnes", Screen);
            Run("dialog Avbryt");
            Assert.Contains("== HourAddActivity", Screen);
            // Cancelling keeps the add screen open and stores nothing.
            Assert.Single(HourNotSyncedData.GetNonSyncedHours());

            // Confirming stores the duplicate, so the total becomes 6 + 6 = 12 with two unsynced
            // rows.
            Run("tap hourAddSave", "dialog OK", "wait");
            Assert.Contains("lblTotalHours TextView \"(12)\"", Screen);
            Assert.Equal(2, HourNotSyncedData.GetNonSyncedHours().Count);
        }

        [Fact]
        public void HoursWithTheOtherDecimalSeparator_AreSavedAsTyped()
        {
            OpenHours();
            // Uses the separator the current culture does not use. For example, with "," as the
            // decimal separator it types "7.5". Either form must be stored as 7.5.
            string other = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == "," ? "7.5" : "7,5";
            AddHour(other);

            Assert.Contains($"rv_detalist_text_hours TextView \"{7.5}\"", Screen);
            Assert.Equal(7.5, Assert.Single(HourNotSyncedData.GetNonSyncedHours()).Hours);
        }

        [Fact]
        public void InvalidHoursRefused_AndBackDiscards_StoreNothing()
        {
            OpenHours();
            // "mange" is not a number, so save must refuse it with an alert rather than store
            // anything.
            Run("tap fab", "wait", "type hourAddHours mange", "tap hourAddSave");

            Assert.Contains("dialog: Ugyldig verdi", Screen);
            Assert.Contains("Verdien er ikke et gyldig antall timer.", Screen);
            Run("dialog Ok");
            Assert.Contains("== HourAddActivity", Screen);

            // Back with unsaved changes asks whether to save; "Forkast" leaves without storing.
            Run("back");
            Assert.Contains("dialog: Vil du lagre endringene?", Screen);
            Run("dialog Forkast", "wait");
            Assert.Contains("== MainMenuActivity", Screen);
            Assert.Contains("Ingen timer funnet for valgt periode", Screen);
            Assert.Empty(HourNotSyncedData.GetNonSyncedHours());
        }

        /// <summary>
        /// Formats a date that many days back as dd.MM.yyyy, the form typed into hourAddDate; 14
        /// days back falls outside the selected period.
        /// </summary>
        static string DaysAgo(int days) => DateTime.Today.AddDays(-days).ToString("dd.MM.yyyy");

        [Fact]
        public void HourOutsidePeriod_IsNotListed_AndSwipeDeletesTheListedHour()
        {
            OpenHours();
            AddHour("2");
            Run("tap fab", "wait", $"type hourAddDate {DaysAgo(14)}", "type hourAddHours 4", "tap hourAddSave", "wait");

            // Only the 2-hour entry in the period counts, so the total is 2, not 6.
            Assert.Contains("lblTotalHours TextView \"(2)\"", Screen);
            Assert.DoesNotContain("rv_detalist_text_hours TextView \"4\"", Screen);

            // Swiping row 0 left deletes the listed 2-hour hour. The 4-hour hour outside the
            // period stays stored.
            Run("swipe recyclerView1 0 left", "wait");
            Assert.Contains("Ingen timer funnet for valgt periode", Screen);
            Assert.Equal(4, Assert.Single(HourNotSyncedData.GetNonSyncedHours()).Hours);
        }

        [Fact]
        public void HourEditedOutsidePeriod_LeavesTheOthersAndTheirTotal()
        {
            OpenHours();
            AddHour("2");
            // Picking a different project keeps this second entry from being a duplicate of the
            // first; 2 + 3 gives a total of 5.
            Run("tap fab", "wait", "tap hourAddCardProject", "dialog 1", "type hourAddHours 3", "tap hourAddSave", "wait");
            Assert.Contains("lblTotalHours TextView \"(5)\"", Screen);

            // "#1" addresses the second row. Moving its date out of the period drops it from the
            // list and brings the total back to 2.
            Run("tap rv_detalist_text_hours#1", "wait", $"type hourAddDate {DaysAgo(14)}", "tap hourAddSave", "wait");

            Assert.Contains("rv_detalist_text_hours TextView \"2\"", Screen);
            Assert.DoesNotContain("rv_detalist_text_hours#1", Screen);
            Assert.Contains("lblTotalHours TextView \"(2)\"", Screen);
        }

        [Fact]
        public void NoRightToRegisterHours_GetsAlertInsteadOfScreen()
        {
            // "kari" lacks the right to register hours, so the add button shows an alert and the
            // add screen never opens.
            OpenHours("kari", "kari123");

            Run("tap fab", "wait");

            Assert.Contains("== MainMenuActivity", Screen);
            Assert.DoesNotContain("HourAddActivity", Screen);
            Assert.Contains("dialog: Ingen tilgang", Screen);
            Assert.Contains("Du har ikke tilgang til å registrere timer.", Screen);
        }

        [Fact]
        public void Upload_MovesHourToServer_AndLocksRow()
        {
            OpenHours();
            AddHour("6");

            // The sync menu asks for confirmation before uploading.
            Run("menu action_sync");
            Assert.Contains("dialog: Last opp timer", Screen);
            Run("dialog OK", "wait");

            // The hour now sits in the server Store with the logged-in user's id.
            var stored = Assert.Single(Store.Hours);
            Assert.Equal((101, 6.0), (stored.ServerUserId, stored.Hours));
            Assert.Empty(HourNotSyncedData.GetNonSyncedHours());
            // The icon and total are awaited with Until, since the list refreshes after the upload
            // rather than at once.
            Until("rv_detalist_item_icon ImageView check_circle");
            Until("lblTotalHours TextView \"(6)\"");
            // The unsynced counter disappears when nothing is left to upload.
            Assert.DoesNotContain("MainMenuNonSyncedItems", Screen);

            // A synced row is not clickable: the tap opens nothing.
            Assert.Contains("nothing reacts to it", Phone.Run("tap rv_detalist_text_hours"));
            Assert.Contains("== MainMenuActivity", Run("wait"));
            Assert.DoesNotContain("HourAddActivity", Screen);
            // The uploaded hour is kept locally in the synced table.
            Assert.Single(HourSyncedData.GetSyncedHours());
        }
    }
}
