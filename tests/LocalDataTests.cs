/*
 * Calls the local database code directly, without the phone screens. It checks the update steps on
 * a new database, and the restoring of a deleted deviation report together with its images.
 */
using SysaVia.Data;
using SysaVia.Droid.Helpers;
using SysaVia.Model;

namespace SysaVia.Tests
{
    public class LocalDataTests : AppTest
    {
        [Fact]
        public void RunDBUpdates_NewDatabaseInHome_RunsEveryStepOnce()
        {
            // The database file lives under HOME/Documents and is already at version 6 when the
            // test starts.
            Assert.True(File.Exists(Path.Combine(Environment.GetEnvironmentVariable("HOME"), "Documents", "BSPDA.db3")));
            Assert.Equal(6, SystemData.Get("versionNumber").version);

            new DBUpdate().RunDBUpdates();

            // Running the updates again must not add a second rating row.
            Assert.Single(DbContext.connection.Table<Rating>().ToList());
            // The stat row's LastUpdated must come before today.
            Assert.True(DbContext.connection.Table<AppStatTable>().Single().LastUpdated < DateTime.Now.Date);
        }

        [Fact]
        public void ReverseTempAvvik_RestoresReportWithItsImages()
        {
            LogIn();
            var avvik = new Avvik { ServerUserID = 101, Title = "Løs kabel", DateCreated = DateTime.Now };
            Common.Insert(avvik);
            Common.Insert(new AvvikImages { AvvikId = avvik.Id, Imagetitle = "bilde", Image = new byte[] { 1, 2, 3 } });

            // The report is copied to the temporary store before the delete, which makes it
            // restorable.
            AvvikData.SetTempAvvik(avvik);
            AvvikData.DeleteAvvik(avvik, false);
            var restored = AvvikData.ReverseTempAvvik(avvik.Id);

            // Restoring inserts a new row with a new id. The image moves to it, so the old id has
            // zero images.
            Assert.NotEqual(avvik.Id, restored.Id);
            Assert.Equal("Løs kabel", AvvikData.Get(restored.Id).Title);
            Assert.Equal(1, AvvikImageData.ImageCount(restored.Id));
            Assert.Equal(0, AvvikImageData.ImageCount(avvik.Id));
        }
    }
}
