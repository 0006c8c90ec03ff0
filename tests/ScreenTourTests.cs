/*
 * Tours every screen the drawer opens after one phone login, checking each screen's activity or
 * fragment, its title and a sample label in the printed screen. The screens are given as tuples
 * and looped over, so covering a new screen needs only a new tuple. List screens stay inside
 * MainMenuActivity. Add screens open their own activity and are left with Back and the Forkast
 * choice, which returns to MainMenuActivity before the next item. The vernerunde start goes
 * through a template chooser first, so it is toured separately after the loops.
 */
namespace SysaVia.Tests
{
    /// <summary>Every screen of the drawer and every add screen opens on the device with its views and labels.</summary>
    public class ScreenTourTests : PhoneTest
    {
        [Fact]
        public void EveryDrawerAndAddScreen_OpensWithItsLabels()
        {
            LogInOnPhone();

            // drawer item -> the fragment it shows, its title and one label or row of it
            var lists = new[]
            {
                ("nav_hours", "HoursFragment", "Timer", "rv_text_missing_item TextView \"Ingen timer funnet for valgt periode\""),
                ("nav_avvik", "AvvikListFragment", "Avvik", "notFound TextView \"Ingen avvik funnet for valgt periode\""),
                ("nav_notes", "NoteListFragment", "Notater", "rv_text_missing_item TextView \"Ingen notater funnet for valgt periode\""),
                ("nav_vernerunder", "VernerundeListFragment", "Vernerunder", "list_no_items TextView \"Ingen vernerunder å vise\""),
                ("nav_settings", "SettingsFragment", "Innstillinger", "- TextView \"Lokale bilder for notater\""),
                ("nav_about", "AboutFragment", "Om SysaVia", "AboutWebWiev WebView file:///android_asset/about"),
            };
            foreach (var (item, fragment, title, label) in lists)
            {
                Run($"menu {item}");
                Assert.Contains("== MainMenuActivity", Screen);
                // The trailing newline makes the match exact, so a longer title or an extra
                // fragment name after this one fails.
                Assert.Contains($"fragments: {fragment}\n", Screen);
                Assert.Contains($"title: {title}\n", Screen);
                Assert.Contains(label, Screen);
            }
            // After the loop the screen is the About page, the last item, whose text holds a
            // support address.
            Assert.Contains("support@", Screen);

            // drawer item -> the add screen, its title and labels; Back and "Forkast" lead back to the main menu
            var adds = new[]
            {
                ("nav_addhour", "HourAddActivity", "Ny timeføring", new[] { "- TextView \"Dato\"", "hourAddProject TextView \"Skolebygg Nord\"", "hourAddSave Button \"Lagre\"" }),
                ("nav_addavvik", "AvvikAddActivity", "Nytt avvik", new[] { "fragments: AvvikAddFragment", "- TextView \"Kamera\"", "edittextAddAvvikFragmentTitle EditText (Tittel)" }),
                ("nav_addnote", "NoteAddActivity", "Nytt notat", new[] { "fragments: NoteAddFragment", "- TextView \"Galleri\"", "text_noteNotes EditText (Notat)" }),
            };
            foreach (var (item, activity, title, labels) in adds)
            {
                Run($"menu {item}");
                Assert.Contains($"== {activity}", Screen);
                Assert.Contains($"title: {title}\n", Screen);
                foreach (var label in labels)
                    Assert.Contains(label, Screen);
                // Back on a new entry opens a dialog. Forkast discards the entry, and StartsWith
                // checks that the main menu is the top screen again before the next item.
                Run("back", "dialog Forkast");
                Assert.StartsWith("== MainMenuActivity", Screen);
            }

            Run("menu nav_vernerunde_start");
            Assert.Contains("dialog: Velg mal for vernerunde", Screen);
            // The chooser lists the template at index 0 marked (x), and Ok goes on without picking
            // another template.
            Assert.Contains("0: (x) Vernerunde byggeplass", Screen);
            Run("dialog Ok");
            Assert.Contains("== VernerundeRegisterActivity", Screen);
            Assert.Contains("title: Ny vernerunde\n", Screen);
            Assert.Contains("vernerunde_register_page1_meetingleader EditText (Møteleder)", Screen);
            // Page 1 of the view pager holds the chosen template's checkpoints.
            Run("page vernerunde_register_viewpager 1");
            Assert.Contains("page2_item_title#0 TextView \"Orden og renhold\"", Screen);
            Run("back", "dialog Forkast");
            Assert.StartsWith("== MainMenuActivity", Screen);
        }
    }
}
