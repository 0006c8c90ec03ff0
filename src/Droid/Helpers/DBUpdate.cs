/*
 * Brings the local database schema up to the current version each time RunDBUpdates is called. The
 * stored version is read from a Model.System record, each step numbered above it runs in ascending
 * order, and the record is then stamped with versionNumber. A new step needs its own branch and a
 * raised versionNumber, or it never runs on devices already stamped with the old number.
 */
using System;
using SysaVia.Data;
using SysaVia.Model;

namespace SysaVia.Droid.Helpers
{
    public class DBUpdate
    {
        /// <summary>
        /// Version written after the steps have run; it must equal the highest step number checked
        /// in RunDBUpdates.
        /// </summary>
        const int versionNumber = 6;

        public void RunDBUpdates()
        {
            Common common = new Common();
            // The System table has to exist before SystemData.Get can read the version from it.
            common.CreateTable<Model.System>();
            Model.System system = SystemData.Get("versionNumber");
            // Steps are cumulative: a stored version of 3 runs the V4, V5 and V6 steps and then
            // stores 6, while a stored version of 0 runs all six.
            if(system.version < 1)
            {
                CreateInitialTables();
            }
            if(system.version < 2)
            {
                // Step 2 creates no tables; it clears every stored user.
                UserData.DeleteAllUsers();
            }
            if(system.version < 3)
            {
                CreateTablesV3();
            }
            if(system.version < 4)
            {
                CreateTablesV4();
            }
            if(system.version < 5)
            {
                CreateTablesV5();
            }
            if(system.version < 6)
            {
                CreateTablesV6();
            }
            UpdateVersionNumber(system);
        }

        void CreateInitialTables()
        {
            Common common = new Common();
            common.CreateTable<Model.Activities>();
            common.CreateTable<HoursNotSynced>();
            common.CreateTable<HoursSynced>();
            common.CreateTable<Projects>();
            common.CreateTable<Settings>();
            common.CreateTable<TimeTypes>();
            common.CreateTable<Users>();
        }

        void UpdateVersionNumber(Model.System system)
        {
            system.version = versionNumber;
            // Writes back the record read in RunDBUpdates, so the stamp is stored only after all
            // steps have returned without throwing.
            Common.Update(system);
        }

        void CreateTablesV3()
        {
            Common common = new Common();
            common.CreateTable<Avvik>();
            common.CreateTable<AvvikImages>();
            common.CreateTable<NoteSynced>();
            common.CreateTable<NoteImages>();
            common.CreateTable<NoteNotSynced>();
            common.CreateTable<NoteCombined>();
            common.CreateTable<NoteEdit>();
            common.CreateTable<NoteImagesEdit>();
            common.CreateTable<NotesInSync>();
            common.CreateTable<Infomessages>();
            common.CreateTable<Settings>();
            common.CreateTable<HoursInSync>();
            common.CreateTable<Users>();
            common.CreateTable<AppUpdate>();
            common.CreateTable<TempNoteNotSynced>();
            common.CreateTable<TempHoursNotSynced>();
            common.CreateTable<TempAvvik>();


        }

        void CreateTablesV4()
        {
            Common common = new Common();
            common.CreateTable<Rating>();
            // A single Rating row starts with counter 0 and asking enabled; it is inserted only
            // once per database because the stamp then moves past 4.
            Rating rating = new Rating()
            {
                Counter = 0,
                AskAgain = true
            };
            Common.Insert(rating);
        }

        void CreateTablesV5()
        {
            Common common = new Common();
            common.CreateTable<AppStatTable>();
            AppStatTable stat = new AppStatTable()
            {
                LastUpdated = DateTime.Now.AddDays(-2)
            };

            Common.Insert(stat);
        }

        void CreateTablesV6()
        {
            Common common = new Common();
            common.CreateTable<VernerundemalPunkter>();
            common.CreateTable<Vernerundemal>();
            common.CreateTable<Vernerunde>();
            common.CreateTable<VernerundePunkter>();
            common.CreateTable<ServerVernerunde>();
        }
    }
}
