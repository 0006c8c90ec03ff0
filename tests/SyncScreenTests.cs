/*
 * Checks downloads as the device screens show them. Data is added to the server replacement after
 * a list has opened, and each test confirms that the screen picks it up on the next refresh or
 * chooser open. Hours are registered through the app's API class, as if from another phone, while
 * templates are edited directly in Store. The last test makes the server unreachable and checks
 * that the chooser falls back to the templates already stored.
 */
using SysaVia.Data;
using SysaVia.Model;

namespace SysaVia.Tests
{
    /// <summary>Downloads from the server as the lists show them on the device (SyncHelper through the screens).</summary>
    public class SyncScreenTests : PhoneTest
    {
        [Fact]
        public void PullToRefreshOnHoursList_BringsTheUsersSyncedHours()
        {
            LogInOnPhone();
            // Drawer item 0 is the hours list here, as the empty-hours text confirms.
            Run("tap SidemeyItemText#0", "wait", "select periodSelection 0", "wait");
            Assert.Contains("Ingen timer funnet for valgt periode", Screen);
            // Registered from another phone after the list was opened.
            Assert.True(new API().RegisterHours(new List<HoursNotSynced>
            {
                new HoursNotSynced { ServerUserId = 101, LocalProjectId = 3, LocalActivityId = 2, LocalTimeTypeId = 1, Date = DateTime.Today, Hours = 6 }
            }));

            // Pull-to-refresh brings the hour: project 3 with activity 2 shows as "Rigging -
            // Kontorbygg Sentrum", and the total equals the single 6-hour row.
            Run("refresh swipeContainer", "wait");

            Assert.Contains("rv_detalist_item_icon ImageView check_circle", Screen);
            Assert.Contains("rv_detalist_item_text_caption_2 TextView \"Rigging - Kontorbygg Sentrum\"", Screen);
            Assert.Contains("rv_detalist_text_hours TextView \"6\"", Screen);
            Assert.Contains("lblTotalHours TextView \"(6)\"", Screen);
            Assert.True(Assert.Single(HourSyncedData.GetSyncedHours()).IsSynced);
        }

        [Fact]
        public void TemplateChooser_ListsServerTemplates_AndTheirLaterChanges()
        {
            LogInOnPhone();
            Run("tap SidemeyItemText#3", "wait", "tap fab", "wait");
            Assert.Contains("dialog: Velg mal for registrering", Screen);
            Assert.Contains(") Vernerunde byggeplass\n", Screen);
            Assert.Contains(") Vernerunde verksted\n", Screen);
            Run("dialog Avbryt");

            var changed = Store.Vernerundemaler[0];
            changed.Name = "Vernerunde bygg";
            // The counter is raised together with the name so the app treats the template as
            // changed; the second template is removed outright.
            changed.IncrementCounter++;
            Store.Vernerundemaler.RemoveAt(1);
            // Opening the chooser again shows the server's current templates, only the renamed
            // one, and the local table matches.
            Run("tap fab", "wait");

            Assert.Contains("dialog: Velg mal for registrering", Screen);
            Assert.Contains(") Vernerunde bygg\n", Screen);
            Assert.DoesNotContain("Vernerunde byggeplass", Screen);
            Assert.DoesNotContain("Vernerunde verksted", Screen);
            Assert.Equal(new[] { "Vernerunde bygg" }, VernerundemalData.GetMalerList().Item1);
        }

        [Fact]
        public void TemplateChooser_ServerUnreachable_ListsTheStoredTemplates()
        {
            LogInOnPhone();
            Run("tap SidemeyItemText#3", "wait");
            // With the server gone, the chooser must read the templates stored earlier, including
            // template 1's six checkpoints.
            ServerUnreachable();

            Run("tap fab", "wait");

            Assert.Contains("dialog: Velg mal for registrering", Screen);
            Assert.Contains(") Vernerunde byggeplass\n", Screen);
            Assert.Contains(") Vernerunde verksted\n", Screen);
            Assert.Equal(6, VernerundemalData.GetPunkter(1).Count);
        }
    }
}
