/*
 * Runs the settings screen shown inside MainMenuActivity. From it the user picks a default
 * activity, a default time type and default hours, and decides whether to keep images. It also
 * offers a full sync, deleting local data, an update check, rating the app and browsing local
 * images. OnCreateView binds the views, wires the handlers and fills the lists from locally synced
 * activities and time types. When online it then chains a check-and-sync of activities and then of
 * time types, refreshing the view after each one. Preference handlers change one shared Settings
 * object and save it at once through Common.Update.
 */
using System;
using System.Collections.Generic;
using Android.Content.PM;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using SysaVia.Data;
using SysaVia.Droid.Activities.Login;
using SysaVia.Droid.Activities.LocalImages;
using SysaVia.Droid.Activities.MainMenu;
using SysaVia.Droid.ConvertionHelper;
using SysaVia.Droid.Helpers;
using SysaVia.Model;
using Android.Content;
using Android.Net;
using System.Threading.Tasks;
using Android.Text;

namespace SysaVia.Droid.Fragments
{
    /// <summary>
    /// Must be attached to a MainMenuActivity. Most UI updates and callbacks go through that cached
    /// owner rather than the current Activity property.
    /// </summary>
    public class SettingsFragment : Android.Support.V4.App.Fragment
    {
        private LinearLayout cardActivity;
        private LinearLayout cardTimetype;
        private TextView appVersion;
        private TextView activityNameTextView;
        private TextView timetypeNameTextView;
        private AppCompatSeekBar seekBar;
        private TextView textViewHours;
        private LinearLayout cardSyncAll;
        private LinearLayout cardDeleteLocalData;
        private LinearLayout cardShowInfomessages;
        private LinearLayout parentView;
        private LinearLayout llUpdate;
        private LinearLayout llRating;
        private LinearLayout localAvvikImages;
        private LinearLayout localNoteImages;
        private SwitchCompat SwitchKeepImages { get; set; }

        /// <summary>
        /// activities and activitynames are parallel lists built in the same order by
        /// PopulateLists, so an index chosen in the name dialog selects the matching object. The
        /// same holds for timetypes and timetypenames.
        /// </summary>
        private List<SysaVia.Model.Activities> activities = new List<SysaVia.Model.Activities>();
        private List<string> activitynames = new List<string>();
        private List<TimeTypes> timetypes = new List<TimeTypes>();
        private List<string> timetypenames = new List<string>();
        /// <summary>
        /// Loaded once when the fragment is constructed. Every handler edits this same instance and
        /// saves it, so changes made in one handler are seen by the others.
        /// </summary>
        private Settings settings = SettingsData.GetSettings();

        private MainMenuActivity ownerActivity;
        private ProgressBar progress_activities, progress_timetypes, progress_global;
        private int serverVersion;
        /// <summary>
        /// Counts taps on the version label for AppVersion_Click. It is never reset, so after the
        /// fifth tap every further tap repeats the rating rewrite.
        /// </summary>
        int clickCounter;

        #region Android events

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            // Throws InvalidCastException if the host is any other activity. AssignControls needs
            // this field through GetVersionNumber, so OnAttach must run before OnCreateView.
            ownerActivity = (MainMenuActivity)context;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.settings_fragmentview, container, false);

            // The order matters: controls must be bound before handlers are attached, and the
            // lists must be filled before PopulateViewWithStandardValues reads them to pick
            // defaults.
            AssignControls(view);
            AssignEventsToControls();
            PopulateLists();
            PopulateViewWithStandardValues();
            ownerActivity.SetToolbarTitle(Resources.GetString(Resource.String.Settings));

            ownerActivity.SetNonSyncedItemsVisibility(ViewStates.Gone);
            ownerActivity.SetProgressbarVisibility(ViewStates.Gone);

            var networkState = new NetworkState();
            // Offline, no background sync starts and the screen shows only what is already stored
            // locally.
            if (networkState.IsOnline(Activity, Context.ConnectivityService))
            {
                var syncHelper = new SyncHelper();
                syncHelper.ShouldSyncActivitiesCallback += DoneCheckingActivities;
                // Starts the chain activities check → optional activities sync → time types check
                // → optional time types sync. Each step creates a new SyncHelper and continues
                // from its callback.
                syncHelper.ShouldSyncActivities();
            }

            return view;
        }

        void DoneCheckingActivities(bool sync)
        {
            if (sync)
            {
                ownerActivity.RunOnUiThread(() =>
                {
                    progress_activities.Visibility = ViewStates.Visible;
                });
                // Callbacks may arrive off the UI thread, so view changes are posted with
                // RunOnUiThread, while the sync itself is started from this thread. They go
                // through ownerActivity, which stays set when the user has left the screen.
                PerformSyncActivities();
            }
            else
            {
                // When activities need no sync, the chain skips straight to checking time types,
                // so time types are checked in both branches.
                var syncHelper = new SyncHelper();
                syncHelper.ShouldSyncTimeTypesCallback += DoneCheckingTimeTypes;
                syncHelper.ShouldSyncTimeTypes();
            }
        }

        void PerformSyncActivities()
        {
            // Called only after the check reported that activities need syncing.
            // DoneSyncActivities continues the chain.
            var syncHelper = new SyncHelper();
            syncHelper.SyncActivitiesCallback += DoneSyncActivities;
            syncHelper.SyncActivities2();
        }

        void DoneSyncActivities()
        {
            // The lists and labels are rebuilt after sync so newly synced activities appear and a
            // stored default that is no longer synced gets replaced.
            ownerActivity.RunOnUiThread(() =>
            {
                progress_activities.Visibility = ViewStates.Gone;
                PopulateLists();
                PopulateViewWithStandardValues();
            });

            // This is started outside the posted UI block, so the time type check may run before
            // the refresh above has finished.
            var syncHelper = new SyncHelper();
            syncHelper.ShouldSyncTimeTypesCallback += DoneCheckingTimeTypes;
            syncHelper.ShouldSyncTimeTypes();
        }

        void DoneCheckingTimeTypes(bool sync)
        {
            // A false result ends the chain here without touching the views.
            if (sync)
            {
                ownerActivity.RunOnUiThread(() =>
                {
                    progress_timetypes.Visibility = ViewStates.Visible;
                });
                PerformSyncTimeTypes();
            }
        }

        void PerformSyncTimeTypes()
        {
            var syncHelper = new SyncHelper();
            syncHelper.SyncTimeTypesCallback += DoneSyncTimeTypes;
            // DoneSyncTimeTypes is the last step of the chain.
            syncHelper.SyncTimeTypes2();
        }

        void DoneSyncTimeTypes()
        {
            ownerActivity.RunOnUiThread(() =>
            {
                progress_timetypes.Visibility = ViewStates.Gone;
                PopulateLists();
                PopulateViewWithStandardValues();
            });
        }

        #endregion

        private void AssignControls(View view)
        {
            activityNameTextView = (TextView)view.FindViewById(Resource.Id.activityName_textView);
            timetypeNameTextView = (TextView)view.FindViewById(Resource.Id.timetypeName_textView);
            cardActivity = (LinearLayout)view.FindViewById(Resource.Id.settings_card_view_activity);
            cardTimetype = (LinearLayout)view.FindViewById(Resource.Id.settings_card_view_timetype);
            appVersion = (TextView)view.FindViewById(Resource.Id.appVersion_textView);
            // Shows the label "Version" followed by versionName.versionCode from GetVersionNumber.
            appVersion.Text = GetString(Resource.String.Version) + ": " + GetVersionNumber();
            appVersion.Click += AppVersion_Click;
            seekBar = (AppCompatSeekBar)view.FindViewById(Resource.Id.seekbar);
            textViewHours = (TextView)view.FindViewById(Resource.Id.textView_hour);
            SwitchKeepImages = (SwitchCompat)view.FindViewById(Resource.Id.switchKeepImages);
            parentView = (LinearLayout)view.FindViewById(Resource.Id.relativeLayout);
            llUpdate = (LinearLayout)view.FindViewById(Resource.Id.ll_Update);
            llRating = (LinearLayout)view.FindViewById(Resource.Id.ll_Rating);
            cardShowInfomessages = (LinearLayout)view.FindViewById(Resource.Id.settingsViewCardShowInfomessages);
            cardSyncAll = (LinearLayout)view.FindViewById(Resource.Id.settings_card_view_sync_all);
            cardDeleteLocalData = (LinearLayout)view.FindViewById(Resource.Id.settings_card_view_delete_local_data);
            progress_activities = view.FindViewById<ProgressBar>(Resource.Id.progresssbar_activities);
            progress_timetypes = view.FindViewById<ProgressBar>(Resource.Id.progresssbar_timetypes);
            progress_global = view.FindViewById<ProgressBar>(Resource.Id.progresssbar_global);
            localAvvikImages = (LinearLayout)view.FindViewById(Resource.Id.settings_local_avvik_images);
            localNoteImages = (LinearLayout)view.FindViewById(Resource.Id.settings_local_hantering_images);
        }

        private void AppVersion_Click(object sender, EventArgs e)
        {
            // Five taps on the version label act as a hidden gesture that overwrites the stored
            // rating record.
            clickCounter++;
            if(clickCounter >= 5)
            {
                var rating = RatingData.Get();
                // Writes fixed values for AskAgain, Counter and Date, saves them and confirms with
                // a short "Ok" toast.
                rating.AskAgain = false;
                rating.Counter = 20;
                rating.Date = new DateTime(2014, 1, 1);
                Common.Update(rating);

                Android.Widget.Toast.MakeText(ownerActivity, "Ok", Android.Widget.ToastLength.Short).Show();
            }
        }

        private void AssignEventsToControls()
        {
            cardShowInfomessages.Click += CardShowInfomessages_Click;
            cardActivity.Click += SelectActivityClick;
            cardTimetype.Click += SelectTimetypeClick;
            textViewHours.Click += SelectHoursClick;
            seekBar.ProgressChanged += SeekbarProgressChanged;
            SwitchKeepImages.CheckedChange += SwitchKeepImages_CheckedChange;
            cardSyncAll.Click += CardSyncAllDataClicked;
            cardDeleteLocalData.Click += CardDeleteLocalDataClicked;
            llUpdate.Click += CheckForUpdate;
            llRating.Click += Rating_Click;
            localAvvikImages.Click += LocalAvvikImages_Click;
            localNoteImages.Click += LocalNoteImages_Click;
        }

        private void SwitchKeepImages_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // The preference is saved before any permission check, so it stays on until
            // OnRequestPermissionsResult reports a denial.
            settings.KeepImages = SwitchKeepImages.Checked;
            Common.Update<Settings>(settings);

            // Runtime permission for external storage is requested only on API 23 and above, only
            // when the switch is being turned on, and only if the permission is currently denied.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M && SwitchKeepImages.Checked && ContextCompat.CheckSelfPermission(ownerActivity, Android.Manifest.Permission.WriteExternalStorage) == Permission.Denied)
                RequestPermissions(new string[] { Android.Manifest.Permission.WriteExternalStorage }, RequestCode.WriteExternalStorage);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults)
        {
            // Only the first result is inspected and requestCode is not compared. An empty result
            // array, for example from a cancelled request, leaves the setting on.
            if (grantResults.Length > 0 && grantResults[0] == Permission.Denied)
            {
                settings.KeepImages = false;
                Common.Update<Settings>(settings);

                // Setting Checked raises CheckedChange again. That handler saves false once more
                // and does not request permission, because the switch is now off.
                SwitchKeepImages.Checked = false;
            }
        }

        private void CardShowInfomessages_Click(object sender, EventArgs e)
        {
            // Dropping and recreating the table removes every stored Infomessages row while
            // keeping an empty table for later reads.
            DbContext.connection.DropTable<Infomessages>();
            DbContext.connection.CreateTable<Infomessages>();

            Snackbar.Make(parentView, Resource.String.MadeAvailable, Snackbar.LengthShort)
                .SetAction(Resource.String.OK, (View obj) => { })
                .Show();
        }

        private void SetTempSettingsID()
        {
            // Copies the standard activity and time type IDs into the temp fields and persists
            // them.
            settings.tempActivityID = settings.standardActivityID;
            settings.tempTimeTypeID = settings.standardTimeTypeID;
            Common.Update(settings);
        }

        private void PopulateLists()
        {
            // Only synced items are listed, so defaults and dialog choices always refer to records
            // that exist on the server side.
            activities = ActivityData.GetSyncedActivities();
            timetypes = TimeTypeData.GetSyncedTimeTypes();

            // The name lists are cleared rather than replaced, which keeps any existing references
            // to them valid across refreshes.
            activitynames.Clear();
            timetypenames.Clear();

            foreach (var item in activities)
            {
                activitynames.Add(item.Name);
            }

            foreach (var item in timetypes)
            {
                timetypenames.Add(item.Name);
            }
        }

        private void PopulateViewWithStandardValues()
        {
            // Clickability is reset first because a previous refresh may have disabled a card when
            // its list was empty.
            cardActivity.Clickable = true;
            cardTimetype.Clickable = true;

            // A standardActivityID of -1 means no default has been chosen. If the saved ID no
            // longer refers to a synced activity, the first synced activity becomes the default
            // and is saved.
            if (activities.Count == 0)
            {
                activityNameTextView.Text = Resources.GetString(Resource.String.NoActivityExistInCloud);
                cardActivity.Clickable = false;
            }
            else if (settings.standardActivityID == -1)
            {
                activityNameTextView.Text = activities[0].Name;
                settings.standardActivityID = activities[0].LocalActivityId;
                Common.Update(settings);
            }
            else
            {
                var activityCheckIsSynced = ActivityData.GetActivity(settings.standardActivityID);
                if (activityCheckIsSynced == null || activityCheckIsSynced.IsSynced == false)
                {
                    activityNameTextView.Text = activities[0].Name;
                    settings.standardActivityID = activities[0].LocalActivityId;
                    Common.Update(settings);
                }
                else 
                {
                    activityNameTextView.Text = ActivityData.GetActivity(settings.standardActivityID).Name;
                }
            }


            // Time types follow the same rules as activities. The one difference is that with no
            // default set, the first item named exactly "Normal" is preferred, and the first item
            // is used only when none matches.
            if (timetypes.Count == 0)
            {
                timetypeNameTextView.Text = Resources.GetString(Resource.String.NoTimeTypeExistInCloud);
                cardTimetype.Clickable = false;
            }
            else if (settings.standardTimeTypeID == -1)
            {
                bool foundTimetype = false;
                foreach (var item in timetypes)
                {
                    if (item.Name == "Normal")
                    {
                        timetypeNameTextView.Text = item.Name;
                        settings.standardTimeTypeID = item.LocalTimeTypeId;
                        Common.Update(settings);
                        foundTimetype = true;
                        break;
                    }
                }
                if (!foundTimetype)
                {
                    timetypeNameTextView.Text = timetypes[0].Name;
                    settings.standardTimeTypeID = timetypes[0].LocalTimeTypeId;
                    Common.Update(settings);
                }
            }
            else
            {
                var timeTypeCheckIsSynced = TimeTypeData.GetTimeType(settings.standardTimeTypeID);
                if (timeTypeCheckIsSynced == null || timeTypeCheckIsSynced.IsSynced == false)
                {
                    if (timetypes.Count > 0)
                    {
                        timetypeNameTextView.Text = timetypes[0].Name;
                        settings.standardTimeTypeID = timetypes[0].LocalTimeTypeId;
                        Common.Update(settings);
                    }
                    else
                    {
                        timetypeNameTextView.Text = Resources.GetString(Resource.String.NoTimeTypeExistInCloud);
                    }
                }
                else
                {
                    timetypeNameTextView.Text = TimeTypeData.GetTimeType(settings.standardTimeTypeID).Name;
                }
            }

            // Example: with defaultHours 7.5 the label shows 7.5 and the seek bar is set to 15.
            // One seek bar step is half an hour.
            textViewHours.Text = settings.defaultHours.ToString();
            SwitchKeepImages.Checked = settings.KeepImages;
            // The handler is detached while Progress is set, because SeekbarProgressChanged would
            // rewrite and save hours rounded to half hours. For example, 7.3 gives progress 14,
            // which would be stored back as 7.0.
            seekBar.ProgressChanged -= SeekbarProgressChanged;
            seekBar.Progress = (int)(2 * (Convert.ToDouble(textViewHours.Text)));
            seekBar.ProgressChanged += SeekbarProgressChanged;
        }

        /// <summary>
        /// Returns the position of the current default in activities so the dialog can preselect
        /// it. If the default is not found it falls back to position 0, the first entry.
        /// </summary>
        private int FindActivityIndex()
        {
            int position = 0;

            foreach (var item in activities)
            {
                if (item.LocalActivityId == settings.standardActivityID)
                    return position;
                position++;
            }

            return 0;
        }

        /// <summary>
        /// Works the same way as FindActivityIndex for time types, falling back to position 0 when
        /// the default is missing.
        /// </summary>
        private int FindTimetypeIndex()
        {
            int position = 0;

            foreach (var item in timetypes)
            {
                if (item.LocalTimeTypeId == settings.standardTimeTypeID)
                    return position;
                position++;
            }

            return 0;
        }

        public void SelectActivityClick(object sender, EventArgs e)
        {
            // Does nothing when the list is empty. PopulateViewWithStandardValues also makes the
            // card unclickable in that case.
            if (activities.Count > 0) 
                SingleChoiceItemList(activitynames.ToArray(), Resource.String.ChooseActivity, FindActivityIndex(), SingleChoiceItems.Activity);
        }

        public void SelectTimetypeClick(object sender, EventArgs e)
        {
            if (timetypes.Count > 0)
                SingleChoiceItemList(timetypenames.ToArray(), Resource.String.ChooseTimeType, FindTimetypeIndex(), SingleChoiceItems.TimeType);
        }

        private void SingleChoiceItemList(string[] items, int title, int itemSelectedBefore, SingleChoiceItems type)
        {
            // One dialog serves both lists. type decides which label and which settings field
            // e.Which updates.
            AlertDialog.Builder alertDialogBuilder = new AlertDialog.Builder(this.Activity, Resource.Style.AlertDialogStyle);
            alertDialogBuilder.SetSingleChoiceItems(items, itemSelectedBefore, (alertDialog, e) =>
            {
                if (type == SingleChoiceItems.Activity)
                {
                    activityNameTextView.Text = items[e.Which];
                    // e.Which indexes both items and activities, which is correct only because
                    // activitynames was built from activities in the same order.
                    settings.standardActivityID = activities[e.Which].LocalActivityId;
                }
                else if (type == SingleChoiceItems.TimeType)
                {
                    timetypeNameTextView.Text = items[e.Which];
                    settings.standardTimeTypeID = timetypes[e.Which].LocalTimeTypeId;
                }
                // The choice is saved and the dialog closed as soon as an item is tapped, with no
                // confirm step. Cancel leaves the settings unchanged.
                Common.Update(settings);
                ((AlertDialog)alertDialog).Dismiss();
            })
                .SetTitle(title)
                .SetCancelable(true)
                .SetNegativeButton(Resource.String.Cancel, (e, f) =>
                {
                });

            // Showing the dialog is posted to the UI thread, so the method can be called from any
            // thread.
            Activity.RunOnUiThread(() =>
            {
                alertDialogBuilder.Show();
            });
        }

        public void SelectHoursClick(object sender, EventArgs e)
        {
            EditText input = new EditText(this.Activity);
            // The input accepts decimals and a sign. Validity is decided in PositiveButton, not by
            // the input type.
            input.SetRawInputType(InputTypes.ClassNumber | InputTypes.NumberFlagDecimal | InputTypes.NumberFlagSigned);
            AlertDialog.Builder builder = new AlertDialog.Builder(this.Activity, Resource.Style.AlertDialogStyle);
            builder.SetTitle(Resource.String.EnterNewHours);

            var scale = Resources.DisplayMetrics.Density;

            builder.SetView(input);
            input.SetSingleLine();

            builder.SetPositiveButton("Ok", (senderPositive, ePositive) => PositiveButton(input))
                .SetNegativeButton(GetString(Resource.String.Cancel), (senderNegative, eNegative) => NegativeButton(senderNegative));

            AlertDialog dialog = builder.Create();
            
            // Forces the soft keyboard to open together with the dialog.
            dialog.Window.SetSoftInputMode(SoftInput.StateAlwaysVisible);
            dialog.Show();
        }

        private void PositiveButton(EditText input)
        {
            // Any value greater than -1 is treated as valid. Otherwise the user sees an
            // invalid-value alert and nothing is saved.
            double hours = ConvertionHelper.ConvertionHelper.TryGetValidHourValue(input.Text);
            if (hours > -1)
            {
                // The handler is detached so that setting Progress does not replace the typed
                // value with its half-hour rounding. For example, 7.3 is saved as 7.3 while the
                // bar shows 14.
                seekBar.ProgressChanged -= SeekbarProgressChanged;
                textViewHours.Text = hours.ToString();
                seekBar.Progress = (int)(2 * (Convert.ToDouble(textViewHours.Text)));
                seekBar.ProgressChanged += SeekbarProgressChanged;

                // The value is read back from the label text, so the stored hours match exactly
                // what is displayed.
                settings.defaultHours = Convert.ToDouble(textViewHours.Text);
                Common.Update(settings);
            }
            else
            {
                AlertHelper.OkAlert(this.Activity, GetString(Resource.String.Invalid), GetString(Resource.String.NotAValidHourValue));
            }
        }

        /// <summary>
        /// The sender is expected to be the AlertDialog that raised the button click.
        /// </summary>
        private void NegativeButton(Object sender)
        {
            (sender as AlertDialog).Cancel();
        }

        /// <summary>
        /// Syncs in a fixed order: activities, projects, time types, hours, avvik and notes. Each
        /// call is awaited before the next starts, and the parent view stays disabled until all of
        /// them finish.
        /// </summary>
        public async void CardSyncAllDataClicked(object sender, EventArgs e)
        {
            if (HasInternet())
            {
                progress_global.Visibility = ViewStates.Visible;
                parentView.Enabled = false;

                await SyncHelper.SyncActivities(false);
                await SyncHelper.SyncProjects(false);
                await SyncHelper.SyncTimeTypes(false);
                await SyncHelper.SyncHours(false);
                await SyncHelper.SyncAvvik(false);
                await SyncHelper.SyncNotes(false);

                // The progress bar is set to Invisible here, not Gone, so it keeps its space in
                // the layout.
                progress_global.Visibility = ViewStates.Invisible;
                parentView.Enabled = true;
            }
            else
            {
                AlertHelper.OkAlert(this.Activity, Resources.GetString(Resource.String.NoInternetConnection), Resources.GetString(Resource.String.NeedInternetForSynk));
            }
        }

        bool HasInternet()
        {
            // ActiveNetworkInfo is null when no network is active.
            NetworkInfo activeConnection = ((ConnectivityManager)Activity.GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo;
            return (activeConnection != null) && activeConnection.IsConnected;
        }

        /// <summary>
        /// DeleteLocalDataOkClick runs only if the user confirms. Passing null as the cancel
        /// handler means cancelling does nothing.
        /// </summary>
        public void CardDeleteLocalDataClicked(object sender, EventArgs e)
        {
            AlertHelper.OkCancelDialog(this.Activity, Resource.String.DeleteLocalData, Resource.String.DeleteLocalDataMessage, DeleteLocalDataOkClick, null);
        }

        private void DeleteLocalDataOkClick(object sender, DialogClickEventArgs e)
        {
            // After every local record is deleted, the login screen is started with ClearTask and
            // NewTask. This empties the back stack so no screen with stale data can be returned
            // to.
            Common.DeleteAllRecords();
            Intent i = new Intent(this.Activity, typeof(LoginActivity));
            i.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
            StartActivity(i);
            this.Activity.OverridePendingTransition(Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
            this.Activity.Finish();
        }

        /// <summary>
        /// Converts the seek bar position to hours at half-hour resolution. For example, progress
        /// 15 gives "7.5", which is saved as defaultHours on every change.
        /// </summary>
        public void SeekbarProgressChanged(object sender, SeekBar.ProgressChangedEventArgs e)
        {
            textViewHours.Text = (e.Progress / 2.0).ToString("f1");

            settings.defaultHours = Convert.ToDouble(textViewHours.Text);
            Common.Update(settings);
        }

        private void CheckForUpdate(object sender, EventArgs e)
        {
            // Reading package info and asking the server for the version run on a background task.
            // Both dialogs are then posted back to the UI thread through ownerActivity.
            Task.Run(() =>
            {
                var versionCode = ownerActivity.ApplicationContext.PackageManager.GetPackageInfo(ownerActivity.ApplicationContext.PackageName, 0).VersionCode;
                serverVersion = AppUpdateData.GetAndroidVersion();

                // Integer version codes are compared. Only a strictly higher server code offers
                // the update; an equal or lower code reports that the app is up to date.
                if (serverVersion > versionCode)
                {
                    ownerActivity.RunOnUiThread(() =>
                    {
                        AlertHelper.UpdateDialog(ownerActivity, Resource.String.UpdateAvailable, Resource.String.UpdateAvailableMessage, UpdateClickOk, null);
                    });
                }
                else
                {
                    ownerActivity.RunOnUiThread(() =>
                    {
                        AlertHelper.OkAlert(ownerActivity, ownerActivity.GetString(Resource.String.YouHaveTheLatestVersion));
                    });

                }
            });
        }

        /// <summary>
        /// Opens the app's listing in the store app. If no activity handles the market scheme, it
        /// falls back to the store's web page.
        /// </summary>
        private void UpdateClickOk(object sender, DialogClickEventArgs e)
        {
            var packageName = ownerActivity.PackageName;
            try
            {
                StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + packageName)));
            }
            catch (Android.Content.ActivityNotFoundException)
            {
                StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=" + packageName)));
            }

        }

        /// <summary>
        /// Works the same way as UpdateClickOk: it tries the store app and falls back to the web
        /// page when no store app is installed.
        /// </summary>
        private void Rating_Click(object sender, EventArgs e)
        {
            String packageName = ownerActivity.PackageName;
            try
            {
                StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + packageName)));
            }
            catch (Android.Content.ActivityNotFoundException)
            {
                StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=" + packageName)));
            }

        }

        void LocalAvvikImages_Click(object sender, EventArgs e)
        {
            // Opens the local avvik image list with a slide-in-from-right transition.
            StartActivity(new Intent(this.Activity, typeof(LocalImagesAvvik)));
            this.Activity.OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
        }

        void LocalNoteImages_Click(object sender, EventArgs e)
        {
            // Opens the local note image list with the same transition as the avvik images.
            StartActivity(new Intent(this.Activity, typeof(LocalImagesActivity)));
            this.Activity.OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
        }

        private string GetVersionNumber()
        {
            // Example: versionName "1.4" with versionCode 27 gives "1.4.27". Package info is
            // fetched twice, once for each part.
            return ownerActivity.ApplicationContext.PackageManager.GetPackageInfo(ownerActivity.ApplicationContext.PackageName, 0).VersionName + "." + ownerActivity.ApplicationContext.PackageManager.GetPackageInfo(ownerActivity.ApplicationContext.PackageName, 0).VersionCode;
        }

    }
}
