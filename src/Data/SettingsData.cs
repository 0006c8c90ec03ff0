/*
 * Reads and prepares the settings row of the user whose id UserData.ServerUserId returns. Each
 * Prepare method loads that row, overwrites working fields from defaults or from the record being
 * edited, saves it with Common.Update and returns it. The row has to exist beforehand, which
 * InsertDefaultSettings provides.
 */
using System;
using System.Linq;
using SysaVia.Model;
using SQLite;
using static SysaVia.Data.DbContext;

namespace SysaVia.Data
{
    public static class SettingsData
    {
        public static Model.Settings GetSettings()
        {
            var serverUserId = UserData.ServerUserId();
            return connection.Table<Settings>().Where(s => s.serverUserID == serverUserId).FirstOrDefault();
        }
        /// <summary>
        /// Creates the row with 7.5 default hours, chosenDate set to now, and the standard
        /// activity, time type and project ids plus the temp activity and time type ids all set to
        /// -1.
        /// </summary>
        public static void InsertDefaultSettings(int serverUserID)
        {
            Settings settings = new Settings
            {
                serverUserID = serverUserID,
                defaultHours = 7.5,
                standardActivityID = -1,
                standardTimeTypeID = -1,
                standardProjectId = -1,
                tempActivityID = -1,
                tempTimeTypeID = -1,
                chosenDate = DateTime.Now
            };
            Common.Insert(settings);
        }


        /// <summary>
        /// Starts a fresh registration: the temp choices are reset to the user's standard ones, the
        /// date to now and editHour to false, so values left from an earlier edit are cleared.
        /// </summary>
        public static Settings PrepareForNewRegistration()
        {
            Settings settings;
            settings = SettingsData.GetSettings();

            
            settings.chosenDate = DateTime.Now;
            settings.tempProjectId = settings.standardProjectId;
            settings.tempActivityID = settings.standardActivityID;
            settings.tempTimeTypeID = settings.standardTimeTypeID;
            settings.editHour = false;
            Common.Update(settings);


            return settings;
        }


        /// <summary>
        /// Copies the hour's date, project, activity and time type into the temp fields and sets
        /// editHour to true, so the saved row reflects the hour being edited.
        /// </summary>
        public static Settings PrepareForEditHour(HoursNotSynced hour)
        {
            Settings settings;
            settings = SettingsData.GetSettings();


            settings.chosenDate = hour.Date;
            settings.tempProjectId = hour.LocalProjectId;
            settings.tempActivityID = hour.LocalActivityId;
            settings.tempTimeTypeID = hour.LocalTimeTypeId;
            settings.editHour = true;
            Common.Update(settings);


            return settings;
        }

        /// <summary>
        /// Only tempProjectId changes here; the date and the other temp fields keep their earlier
        /// values.
        /// </summary>
        public static Settings PrepareForEditAvvik(Avvik avvik)
        {
            Settings settings;
            settings = SettingsData.GetSettings();

            settings.tempProjectId = avvik.LocalProjectID;
            Common.Update(settings);


            return settings;
        }

        public static Settings PrepareForEditNote(NoteNotSynced note)
        {

            Settings settings;
            settings = SettingsData.GetSettings();

            settings.tempProjectId = note.LocalProjectId;
            Common.Update(settings);

            return settings;
        }
    }
}
