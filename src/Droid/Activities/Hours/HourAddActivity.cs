using System;
using System.Collections.Generic;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using SysaVia.Data;
using SysaVia.Droid.Helpers;
using SysaVia.Model;
using Toolbar = Android.Support.V7.Widget.Toolbar;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace SysaVia.Droid.Activities.Hours
{
    /*
     * This Activity is used both for creating and updating an hour entry (HoursNotSynced).
     *
     * editHour determines if this activity should create a new entry(false) or update one(true).
     * To edit an entry:
     * HourAddActivity.hour = hourThatIWantToEdit;
     * HourAddActivity.editHour = true;
     *
     * Both statics are cleared when the activity finishes, so a later start without them adds a
     * new entry. use intent.PutExtra("c", true) to get the flag back in the result (shortcuts).
     * The result intent is never null: "id", ActivityResult.name and "c".
     */
    [Activity(Label = "@string/hourAdd", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class HourAddActivity : AppCompatActivity
    {
        /// <summary>
        /// Set by the caller before starting this activity. hour is null when a synced (locked)
        /// row of the hours list was tapped; the screen then closes without a change.
        /// </summary>
        public static bool editHour;
        public static HoursNotSynced hour;

        const string dateFormat = "dd.MM.yyyy";

        private Toolbar toolbar;
        private ProgressBar progressBar;
        private EditText dateText, hoursText, noteText;
        private TextView projectNameTextView, activityNameTextView, timetypeNameTextView;
        private LinearLayout cardProject, cardActivity, cardTimetype;
        private Button saveButton, deleteButton;

        private List<Projects> projects = new List<Projects>();
        private List<SysaVia.Model.Activities> activities = new List<SysaVia.Model.Activities>();
        private List<TimeTypes> timetypes = new List<TimeTypes>();
        private Settings settings;
        private bool closeAfterFinished;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_hour_add);

            closeAfterFinished = Intent.GetBooleanExtra("c", false);

            if (editHour && hour == null)
            {
                FinishWithResult(ActivityResult.DoNothing, -1);
                return;
            }

            // The temp ids in Settings hold the choices while the screen is open.
            if (editHour)
                settings = SettingsData.PrepareForEditHour(hour);
            else
                settings = SettingsData.PrepareForNewRegistration();

            SetupToolbar();
            AssignControls();
            PopulateLists();
            PopulateViewWithValues();

            Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);

            // Offline the screen uses the projects, activities and time types stored before.
            NetworkState networkState = new NetworkState();
            if (networkState.IsOnline(this, Context.ConnectivityService))
            {
                SyncLists();
            }
        }

        private void SetupToolbar()
        {
            toolbar = FindViewById<Toolbar>(Resource.Id.hourAddToolbar);
            SetSupportActionBar(toolbar);
            toolbar.SetTitleTextColor((int)Color.White);

            if (editHour)
                Title = GetString(Resource.String.hourEdit);
        }

        private void AssignControls()
        {
            progressBar = FindViewById<ProgressBar>(Resource.Id.hourAddProgress);
            dateText = FindViewById<EditText>(Resource.Id.hourAddDate);
            hoursText = FindViewById<EditText>(Resource.Id.hourAddHours);
            noteText = FindViewById<EditText>(Resource.Id.hourAddNote);
            cardProject = FindViewById<LinearLayout>(Resource.Id.hourAddCardProject);
            cardActivity = FindViewById<LinearLayout>(Resource.Id.hourAddCardActivity);
            cardTimetype = FindViewById<LinearLayout>(Resource.Id.hourAddCardTimeType);
            projectNameTextView = FindViewById<TextView>(Resource.Id.hourAddProject);
            activityNameTextView = FindViewById<TextView>(Resource.Id.hourAddActivity);
            timetypeNameTextView = FindViewById<TextView>(Resource.Id.hourAddTimeType);
            saveButton = FindViewById<Button>(Resource.Id.hourAddSave);
            deleteButton = FindViewById<Button>(Resource.Id.hourAddDelete);

            // Only a stored entry can be deleted.
            deleteButton.Visibility = editHour ? ViewStates.Visible : ViewStates.Gone;

            cardProject.Click += (sender, e) => SingleChoiceItemList(ProjectNames(), Resource.String.chooseproject, projects.FindIndex(p => p.LocalProjectId == settings.tempProjectId), SingleChoiceItems.Project);
            cardActivity.Click += (sender, e) => SingleChoiceItemList(ActivityNames(), Resource.String.ChooseActivity, activities.FindIndex(a => a.LocalActivityId == settings.tempActivityID), SingleChoiceItems.Activity);
            cardTimetype.Click += (sender, e) => SingleChoiceItemList(TimetypeNames(), Resource.String.ChooseTimeType, timetypes.FindIndex(t => t.LocalTimeTypeId == settings.tempTimeTypeID), SingleChoiceItems.TimeType);
            saveButton.Click += (sender, e) => SaveHour();
            deleteButton.Click += (sender, e) => AlertHelper.OkCancelDialog(this, Resource.String.hour_delete_dialog_title, Resource.String.hour_delete_dialog_content, DeleteHour);
        }

        /// <summary>
        /// The syncs run one after another, and the lists are rebuilt when the last one is done.
        /// </summary>
        private async void SyncLists()
        {
            progressBar.Visibility = ViewStates.Visible;

            await SyncHelper.SyncProjects(false);
            await SyncHelper.SyncActivities(false);
            await SyncHelper.SyncTimeTypes(false);

            RunOnUiThread(() =>
            {
                PopulateLists();
                PopulateViewWithChoices();
                progressBar.Visibility = ViewStates.Gone;
            });
        }

        private void PopulateLists()
        {
            projects = ProjectData.GetSyncedProjects();
            activities = ActivityData.GetSyncedActivities();
            timetypes = TimeTypeData.GetSyncedTimeTypes();
        }

        private string[] ProjectNames() => projects.ConvertAll(p => p.Name).ToArray();
        private string[] ActivityNames() => activities.ConvertAll(a => a.Name).ToArray();
        private string[] TimetypeNames() => timetypes.ConvertAll(t => t.Name).ToArray();

        private void PopulateViewWithValues()
        {
            DateTime date = editHour ? hour.Date : settings.chosenDate;
            dateText.Text = date.ToString(dateFormat, CultureInfo.InvariantCulture);

            // A new entry starts with the user's default hours.
            hoursText.Text = (editHour ? hour.Hours : settings.defaultHours).ToString();
            noteText.Text = editHour ? hour.Note : string.Empty;

            PopulateViewWithChoices();
        }

        /// <summary>
        /// A temp id that is not among the synced items (-1 when nothing is chosen) falls back to
        /// the first item, as the project of the other add screens does. An empty list makes its
        /// card unclickable.
        /// </summary>
        private void PopulateViewWithChoices()
        {
            int index = projects.FindIndex(p => p.LocalProjectId == settings.tempProjectId);
            if (index == -1 && projects.Count > 0)
                settings.tempProjectId = projects[index = 0].LocalProjectId;
            projectNameTextView.Text = index == -1 ? GetString(Resource.String.credential_project_no_projects) : projects[index].Name;
            cardProject.Clickable = index != -1;

            index = activities.FindIndex(a => a.LocalActivityId == settings.tempActivityID);
            if (index == -1 && activities.Count > 0)
                settings.tempActivityID = activities[index = 0].LocalActivityId;
            activityNameTextView.Text = index == -1 ? GetString(Resource.String.NoActivityExistInCloud) : activities[index].Name;
            cardActivity.Clickable = index != -1;

            index = timetypes.FindIndex(t => t.LocalTimeTypeId == settings.tempTimeTypeID);
            if (index == -1 && timetypes.Count > 0)
                settings.tempTimeTypeID = timetypes[index = 0].LocalTimeTypeId;
            timetypeNameTextView.Text = index == -1 ? GetString(Resource.String.NoTimeTypeExistInCloud) : timetypes[index].Name;
            cardTimetype.Clickable = index != -1;

            Common.Update(settings);
        }

        private void SingleChoiceItemList(string[] items, int title, int itemSelectedBefore, SingleChoiceItems type)
        {
            var alertDialogBuilder = new AlertDialog.Builder(this, Resource.Style.AlertDialogTheme);

            alertDialogBuilder.SetSingleChoiceItems(items, itemSelectedBefore, (alertDialog, e) =>
            {
                // e.Which indexes the list the names were built from.
                switch (type)
                {
                    case SingleChoiceItems.Project:
                        projectNameTextView.Text = items[e.Which];
                        settings.tempProjectId = projects[e.Which].LocalProjectId;
                        break;
                    case SingleChoiceItems.Activity:
                        activityNameTextView.Text = items[e.Which];
                        settings.tempActivityID = activities[e.Which].LocalActivityId;
                        break;
                    case SingleChoiceItems.TimeType:
                        timetypeNameTextView.Text = items[e.Which];
                        settings.tempTimeTypeID = timetypes[e.Which].LocalTimeTypeId;
                        break;
                }
                Common.Update(settings);
                ((AlertDialog)alertDialog).Dismiss();
            }).SetTitle(title).SetCancelable(true).SetNegativeButton(Resource.String.cancel, (e, f) =>
            {
            });
            alertDialogBuilder.Show();
        }

        /// <summary>
        /// Checks in order: the hours, the date, and that a project, activity and time type exist.
        /// A duplicate of the same day, project, activity and time type is stored only after the
        /// user confirms it.
        /// </summary>
        private void SaveHour()
        {
            double hours = ConvertionHelper.ConvertionHelper.TryGetValidHourValue(hoursText.Text);
            DateTime date;

            if (hours == -1)
            {
                AlertHelper.OkAlert(this, GetString(Resource.String.Invalid), GetString(Resource.String.NotAValidHourValue));
            }
            else if (!DateTime.TryParseExact(dateText.Text.Trim(), new[] { dateFormat, "d.M.yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                AlertHelper.OkAlert(this, GetString(Resource.String.Invalid), GetString(Resource.String.hour_add_invalid_date));
            }
            else if (projects.Count == 0 || activities.Count == 0 || timetypes.Count == 0)
            {
                AlertHelper.OkAlert(this, GetString(Resource.String.hour_add_missing_lists));
            }
            else
            {
                HoursNotSynced entry = editHour ? hour : new HoursNotSynced { ServerUserId = UserData.ServerUserId() };
                entry.Date = date;
                entry.Hours = hours;
                entry.Note = noteText.Text;
                entry.LocalProjectId = settings.tempProjectId;
                entry.LocalActivityId = settings.tempActivityID;
                entry.LocalTimeTypeId = settings.tempTimeTypeID;

                if (HourNotSyncedData.CheckForDuplicate(entry))
                    AlertHelper.OkCancelDialog(this, Resource.String.hour_add_duplicate_title, Resource.String.hour_add_duplicate_message, (sender, e) => StoreHour(entry));
                else
                    StoreHour(entry);
            }
        }

        private void StoreHour(HoursNotSynced entry)
        {
            if (editHour)
                Common.Update(entry);
            else
                Common.Insert(entry);

            // The next registration starts with this project.
            settings.standardProjectId = settings.tempProjectId;
            Common.Update(settings);

            FinishWithResult(editHour ? ActivityResult.Update : ActivityResult.Add, entry.id);
        }

        /// <summary>
        /// The entry is copied to the temp table first, so the list's Undo can restore it.
        /// </summary>
        private void DeleteHour(object sender, DialogClickEventArgs e)
        {
            int id = hour.id;
            HourNotSyncedData.SetTempHour(hour);
            Common.Delete(hour);

            FinishWithResult(ActivityResult.Delete, id);
        }

        public override void OnBackPressed()
        {
            AlertHelper.SaveDiscardDialog(this, GetString(Resource.String.AlertDialog_SaveChanges),
                (sender, e) =>
                {
                    SaveHour();
                },
                (sender, e) =>
                {
                    FinishWithResult(ActivityResult.DoNothing, -1);
                });
        }

        /// <summary>
        /// Every exit ends here: the hours list reads the result intent without a null check.
        /// </summary>
        private void FinishWithResult(int activityResult, int id)
        {
            Intent resultIntent = new Intent();
            resultIntent.PutExtra("id", id);
            resultIntent.PutExtra(ActivityResult.name, activityResult);
            resultIntent.PutExtra("c", closeAfterFinished);
            SetResult(Result.Ok, resultIntent);

            editHour = false;
            hour = null;

            Finish();
            // Must follow Finish so the closing animation replaces the default transition.
            OverridePendingTransition(Resource.Animation.animatePushInUp, Resource.Animation.animatePopOutDown);
        }
    }
}
