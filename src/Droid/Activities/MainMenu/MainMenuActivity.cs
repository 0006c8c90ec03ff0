/*
 * Hosts the app's main screen: a navigation drawer beside a content frame that starts on one
 * MainMenuFragment and swaps in list, settings and about fragments, plus entry points that open
 * the add screens for hours, notes, avvik and vernerunde. OnCreate binds the views and shows the
 * main fragment, sends device statistics, then either follows a home-screen shortcut or shows the
 * offline notice and checks for an app update, and finally may ask for a rating. mCurrentFragment
 * is compared by reference with mainMenuFragment to decide back-button behaviour, drawer
 * highlighting, FAB visibility and whether the fragment's sync state is refreshed. Uploads sum the
 * unsynced rows, gate on service, network and API state, then prepare rows and start
 * UploadService.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Widget;
using SysaVia.Data;
using SysaVia.Droid.Activities.Hours;
using SysaVia.Droid.Fragments;
using SysaVia.Droid.Helpers;
using SysaVia.Droid.Services;
using SysaVia.Model;
using NavigationView = Android.Support.Design.Widget.NavigationView;
using Android.Support.V7.Widget;
using SysaVia.Droid.Activities.Avvik;
using SysaVia.Droid.Activities.Login;
using SysaVia.Droid.Activities.Note;
using SysaVia.Droid.Activities.Vernerunde.List;
using SysaVia.Droid.Activities.Vernerunde.Register;
using Android.Views;
using View = Android.Views.View;
using Toolbar = Android.Support.V7.Widget.Toolbar;
using Fragment = Android.Support.V4.App.Fragment;
using FragmentTransaction = Android.Support.V4.App.FragmentTransaction;
using AlertDialog = Android.Support.V7.App.AlertDialog;
using ActionBarDrawerToggle = Android.Support.V7.App.ActionBarDrawerToggle;
using Uri = Android.Net.Uri;

namespace SysaVia.Droid.Activities.MainMenu
{
    /// <summary>
    /// MainMenuActivity
    /// </summary>
    [Activity(Label = "@string/MainMenuTitle", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainMenuActivity : AppCompatActivity
    {
        /// <summary>
        /// The drawer.
        /// </summary>
        private DrawerLayout drawer;

        // Items
        /// <summary>
        /// The nav drawer header username.
        /// </summary>
        private TextView nav_drawer_header_username;
        /// <summary>
        /// The toolbar.
        /// </summary>
        public Toolbar toolbar;

        /// <summary>
        /// The m current fragment.
        /// </summary>
        public Android.Support.V4.App.Fragment mCurrentFragment;

        /// <summary>
        /// The main menu fragment.
        /// </summary>
        private MainMenuFragment mainMenuFragment;

        /// <summary>
        /// Progress indicator whose visibility fragments can switch through
        /// SetProgressbarVisibility.
        /// </summary>
        private ProgressBar progressbar;
        /// <summary>
        /// Text view for a count of unsynced items that other code sets through SetNonSyncedItems
        /// and SetNonSyncedItemsVisibility.
        /// </summary>
        private TextView nonSyncedItems;
        private FloatingActionButton fab;
        private LinearLayout parentView;
        /// <summary>
        /// Badge text inside the upload drawer item's action view; UpdateUploadCounter writes the
        /// unsynced total here.
        /// </summary>
        private TextView counterView;
        private IMenuItem menuItemUpload;
        /// <summary>
        /// Drawer menu whose fragment items are checked and unchecked to mirror the fragment
        /// currently shown.
        /// </summary>
        private NavigationView navigationView;
        /// <summary>
        /// Index into the vernerunde template list chosen in the last dialog; starts at 0 and
        /// carries over to the next dialog.
        /// </summary>
        private int selectedVernerundemalPosition;

        // - OnCreate()
        /// <summary>
        /// Create this instance.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The layout must be in place before SetControls looks up the toolbar, drawer and
            // navigation views.
            SetContentView(Resource.Layout.activity_main);

            // Besides binding views, this commits the MainMenuFragment and sets mCurrentFragment,
            // which later navigation depends on.
            SetControls();

            // Any exception while sending statistics is swallowed inside UploadStat, so startup
            // continues even if it fails.
            UploadStat();

            // A shortcut that opened an add screen skips the offline notice and the update check;
            // a denied add-hour shortcut returns false and so still gets them. The rating prompt
            // runs in either case.
            if (!StartActivityAfterShortcutPressed(this.Intent))
            {
                // check if user is offline, and inform that the app is locked
                if (this.Intent.GetBooleanExtra("loggedInOfflineMode", false))
                {
                    // Shown for 3000 ms; the OK action has an empty handler, so tapping it only
                    // dismisses the bar.
                    var snack = Snackbar.Make(parentView, Resource.String.snack_bar_logged_in_offline, 3000)
                        .SetAction(Resource.String.snack_bar_ok, v =>
                        {
                        });
                    snack.Show();
                }
                // if online and connected is ok, check for update
                NetworkState ns = new NetworkState();
                // The update check only runs when a connection is reported, since it needs the
                // server's version number.
                if (ns.IsOnline(this, Context.ConnectivityService))
                {
                    CheckForUpdate();
                }

            }
            AskForRating();
        }



        /// <summary>Snacks the bar click.</summary>
        /// <param name="v">The v.</param>
        private void SnackBarClick(View v)
        {
        }

        // - CheckForUpdate()

        #region CheckForUpdate()

        private void CheckForUpdate()
        {
            // The installed version lookup and the server request run on a thread-pool thread;
            // only the dialog is posted back to the UI thread.
            Task.Run(() =>
            {
                int currentVersion = ApplicationContext.PackageManager.GetPackageInfo(ApplicationContext.PackageName, 0).VersionCode;
                int serverVersion = AppUpdateData.GetAndroidVersion();
                // Example: installed code 12, server 13 shows the prompt; server 11 passes the
                // version to AppUpdateData.Update with no prompt; equal versions do nothing.
                if (serverVersion > currentVersion)
                {
                    RunOnUiThread(() =>
                    {
                        // The prompt is skipped when HasAskedUser reports this server version;
                        // both dialog buttons pass the same version to AppUpdateData.Update.
                        if (!AppUpdateData.HasAskedUser(serverVersion, true))
                        {
                            AlertHelper.UpdateDialog(this,
                                Resource.String.soa_update_header,
                                Resource.String.soa_update_msg,
                                (o, e) => { UpdateClickOk(serverVersion); },
                                (o, e) => { UpdateClickCancel(serverVersion); }
                                );
                        }
                    });
                }
                else if (serverVersion != currentVersion)
                {
                    AppUpdateData.Update(serverVersion, true);
                }

            });
        }

        /// <summary>
        /// Tries the market: scheme first; if no installed app can handle it,
        /// ActivityNotFoundException falls back to the web store page, and the version is recorded
        /// either way.
        /// </summary>
        private void UpdateClickOk(int serverVersion)
        {
            string appPackageName = PackageName;
            try
            {
                StartActivity(new Intent(Intent.ActionView, Uri.Parse("market://details?id=" + appPackageName)));
            }
            catch (ActivityNotFoundException)
            {
                StartActivity(new Intent(Intent.ActionView, Uri.Parse("https://play.google.com/store/apps/details?id=" + appPackageName)));
            }

            AppUpdateData.Update(serverVersion, true);
        }

        /// <summary>
        /// Declining only records the server version, without opening the store.
        /// </summary>
        private void UpdateClickCancel(int serverVersion)
        {
            AppUpdateData.Update(serverVersion, true);
        }

        #endregion

        /// <summary>Sets the controls.</summary>
        protected void SetControls()
        {
            toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            // The toolbar has to be the support action bar before the drawer toggle below is
            // attached to it.
            SetSupportActionBar(toolbar);
            progressbar = FindViewById<ProgressBar>(Resource.Id.MainMenuProgressBar);
            nonSyncedItems = FindViewById<TextView>(Resource.Id.MainMenuNonSyncedItems);
            parentView = FindViewById<LinearLayout>(Resource.Id.MainMenuLinearLayoutParentView);
            navigationView = FindViewById<NavigationView>(Resource.Id.nvView);
            IMenu menu = navigationView.Menu;
            // The counter view lives in the upload item's action view, so it must be found before
            // UpdateUploadCounter runs further down.
            menuItemUpload = menu.FindItem(Resource.Id.nav_upload);
            var actionView = menuItemUpload.ActionView;
            counterView = actionView.FindViewById<TextView>(Resource.Id.notif_count);
            fab = FindViewById<FloatingActionButton>(Resource.Id.fab);
            navigationView.NavigationItemSelected += NavigationView_NavigationItemSelected;
            drawer = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            // Both description resources are passed as 0; SyncState then makes the toolbar icon
            // match the drawer's current open or closed state.
            var toggle = new ActionBarDrawerToggle(this, drawer, toolbar, 0, 0);
            drawer.AddDrawerListener(toggle);
            toggle.SyncState();

            UpdateUploadCounter();

            View headerView = navigationView.GetHeaderView(0);
            nav_drawer_header_username = headerView.FindViewById<TextView>(Resource.Id.nav_drawer_header_username);
            // The drawer header shows the name of the user UserData reports as logged in.
            nav_drawer_header_username.Text = UserData.GetLoggedInUser().Name;

            // A new instance is created on each call; this exact instance is what OnBackPressed
            // and other checks compare against by reference.
            mainMenuFragment = new MainMenuFragment();

            FragmentTransaction transaction = SupportFragmentManager.BeginTransaction();
            transaction.Replace(Resource.Id.MainMenuContentFrame, mainMenuFragment);
            transaction.Commit();
            // mCurrentFragment must be set here because ReplaceFragment and
            // SetNavViewMenuItemSelected call GetType on it.
            mCurrentFragment = mainMenuFragment;
        }

        /// <summary>Starts the activity after shortcut pressed.</summary>
        /// <returns><c>true</c> if user clicked shortcut menu, <c>false</c> otherwise.</returns>
        /// <param name="intent">Intent.</param>
        private bool StartActivityAfterShortcutPressed(Intent intent)
        {
            bool isShortcut = false;
            // Reads the activity's own Intent property; when no shortcut code was passed the
            // DoNothing default matches none of the branches and false is returned.
            int shortcutCode = Intent.GetIntExtra("shortcutCode", ShortcutCodes.DoNothing);

            // AddHour returns true only when the user may register hours; otherwise an alert is
            // shown and false lets OnCreate continue its normal path.
            if (shortcutCode == ShortcutCodes.AddHour)
            {
                // user is not allowed to add hour
                if (UserData.GetLoggedInUser().CanRegisterHours)
                {
                    isShortcut = true;
                    var intentHour = new Intent(this, typeof(HourAddActivity));
                    // Screens opened from a shortcut get c=true; OnActivityResult calls
                    // OnBackPressed when the returned data carries c=true.
                    intentHour.PutExtra("c", true);
                    StartActivityForResult(intentHour, RequestCode.Add);
                    OverridePendingTransition(Resource.Animation.slide_in_up, Resource.Animation.slide_out_up);
                }
                else
                {
                    AlertHelper.OkAlert(
                        this,
                        Resources.GetString(Resource.String.no_access),
                        Resources.GetString(Resource.String.no_access_add_hour)
                    );
                }
                intent = null;
            }
            else if (shortcutCode == ShortcutCodes.AddAvik)
            {
                // The avvik row is inserted before the editor opens and handed over through static
                // fields together with editAvvik=false.
                var avvik = new SysaVia.Model.Avvik
                {
                    DateCreated = DateTime.Now,
                    ServerUserID = UserData.ServerUserId()
                };
                Common.Insert(avvik);
                AvvikAddActivity.editAvvik = false;
                AvvikAddActivity.avvik = avvik;

                isShortcut = true;
                var intentavvik = new Intent(this, typeof(AvvikAddActivity));
                intentavvik.PutExtra("c", true);
                StartActivityForResult(intentavvik, RequestCode.Add);
                OverridePendingTransition(Resource.Animation.slide_in_up, Resource.Animation.slide_out_up);
            }
            else if (shortcutCode == ShortcutCodes.AddNote)
            {
                // Same pattern as avvik: the note row exists in the database before
                // NoteAddActivity reads it from its static fields.
                var note = new NoteNotSynced
                {
                    Created = DateTime.Now,
                    Modified = DateTime.Now,
                    ServerUserId = UserData.ServerUserId(),

                };
                Common.Insert(note);

                isShortcut = true;
                NoteAddActivity.editNote = false;
                NoteAddActivity.Note = note;
                var intentnote = new Intent(this, typeof(NoteAddActivity));
                intentnote.PutExtra("c", true);
                StartActivityForResult(intentnote, RequestCode.Add);
                OverridePendingTransition(Resource.Animation.slide_in_up, Resource.Animation.slide_out_up);
            }

            return isShortcut;
        }

        /// <summary>Navigations the view navigation item selected.</summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void NavigationView_NavigationItemSelected(object sender, NavigationView.NavigationItemSelectedEventArgs e)
        {
            UserData.GetLoggedInUser();

            // Any open FAB menu on the main fragment is closed first, whichever item was chosen.
            mainMenuFragment.CloseFABMenu();

            switch (e.MenuItem.ItemId)
            {
                // Add items open an activity on top and leave the current fragment alone; list
                // items go through ReplaceFragment.
                case Resource.Id.nav_addhour:
                    StartActivityAddHour();
                    break;
                case Resource.Id.nav_addnote:
                    StartActivityAddNote();
                    break;
                case Resource.Id.nav_addavvik:
                    StartActivityAddAvvik();
                    break;
                case Resource.Id.nav_vernerunde_start:
                    PrepareStartActivityAddVernerunde();
                    break;
                case Resource.Id.nav_hours:
                    ReplaceFragment(new HoursFragment());
                    break;
                case Resource.Id.nav_avvik:
                    ReplaceFragment(new AvvikListFragment());
                    break;
                case Resource.Id.nav_notes:
                    ReplaceFragment(new NoteListFragment());
                    break;
                case Resource.Id.nav_vernerunder:
                    ReplaceFragment(new VernerundeListFragment());
                    break;
                case Resource.Id.nav_about:
                    ReplaceFragment(new AboutFragment());
                    break;
                case Resource.Id.nav_settings:
                    ReplaceFragment(new SettingsFragment());
                    break;
                // Stored users are deleted, and userVars.logout is true while LoginActivity is
                // started with ClearTop, then reset to false.
                case Resource.Id.nav_logout:
                    //Delete users
                    UserData.DeleteAllUsers();

                    Finish();

                    // Logout and Relogin
                    userVars.logout = true;
                    var i = new Intent(this, typeof(LoginActivity));
                    i.SetFlags(ActivityFlags.ClearTop);

                    StartActivity(i);
                    OverridePendingTransition(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);

                    Finish();

                    // unset logout flag for login page
                    userVars.logout = false;
                    break;
                // Goes through the same checks and confirmation as any other upload-all request.
                case Resource.Id.nav_upload:
                    PrepareUploadAll();
                    break;
            }
        }

        public override void OnBackPressed()
        {
            // Back is handled in priority order: an open drawer closes, then an open FAB menu on
            // the main fragment closes, then any other fragment returns to the main one, and only
            // then does the default back behaviour run.
            if (drawer.IsDrawerOpen((int)GravityFlags.Start))
                drawer.CloseDrawer((int)GravityFlags.Start);
            else if (mCurrentFragment == mainMenuFragment && mainMenuFragment.IsFabOpen())
                mainMenuFragment.CloseFABMenu();
            else if (mCurrentFragment != mainMenuFragment)
            {
                FragmentTransaction transaction = SupportFragmentManager.BeginTransaction();
                transaction.SetCustomAnimations(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
                // The saved mainMenuFragment instance is reused, which keeps the reference
                // comparisons elsewhere valid.
                transaction.Replace(Resource.Id.MainMenuContentFrame, mainMenuFragment);
                transaction.Commit();
                mCurrentFragment = mainMenuFragment;
                // Undoes the fab.Hide done by ReplaceFragment and clears the drawer highlight,
                // since the main fragment has no drawer item.
                fab.Show();
                ClearNavViewSelection();
            }
            else
                base.OnBackPressed();

        }

        /// <summary>Replaces the fragment.</summary>
        /// <param name="fragment">New fragment to replace with.</param>
        public void ReplaceFragment(Fragment fragment)
        {
            // en if for aa hindre aa velger menyitem men er allerede der
            if (fragment.GetType() == mCurrentFragment.GetType())
                return;

            // Reached only for a different fragment type; choosing the fragment already shown
            // returns early and leaves the drawer open.
            FragmentTransaction transaction = SupportFragmentManager.BeginTransaction();
            transaction.SetCustomAnimations(
                Resource.Animation.abc_grow_fade_in_from_bottom, 
                Resource.Animation.abc_shrink_fade_out_from_bottom);
            transaction.Replace(Resource.Id.MainMenuContentFrame, fragment);
            transaction.Commit();
            // Must be assigned before SetNavViewMenuItemSelected, which reads the new type to pick
            // the highlighted item.
            mCurrentFragment = fragment;
            // modify interface
            fab.Hide();
            drawer.CloseDrawer((int)GravityFlags.Start);

            SetNavViewMenuItemSelected();
        }

        /// <summary>Prepares the upload to all.</summary>
        public void PrepareUploadAll()
        {
            // check for data av uploade 
            var antall = HourNotSyncedData.GetNonSyncedHoursCount();
            // Same four counts as UpdateUploadCounter, added in a different order; only the total
            // matters.
            antall += AvvikData.GetNonSyncedAvvikCount();
            antall += NoteData.GetNonSyncedNotesCount();
            antall += VernerundeData.GetNonSyncedVernerunderCount();
            NetworkState ns = new NetworkState();
            // Checks run in order: upload already running, nothing to send, no connection, API
            // down; each shows a short snackbar and stops, and only if all pass is the confirm
            // dialog shown.
            if (UploadService.isRunning)
            {
                var snack = Snackbar.Make(parentView, Resource.String.snack_bar_upload_all_running, Snackbar.LengthShort)
                          .SetAction(Resource.String.snack_bar_ok, SnackBarClick);
                snack.Show();
            }
            else if (antall == 0)
            {
                var snack = Snackbar.Make(parentView, Resource.String.snack_bar_upload_all_nothing, Snackbar.LengthShort)
                          .SetAction(Resource.String.snack_bar_ok, SnackBarClick);
                snack.Show();
            }
            else if (ns.IsNotConnected(this, Context.ConnectivityService))
            {
                var snack = Snackbar.Make(parentView, Resource.String.snack_bar_no_connection, Snackbar.LengthShort)
                          .SetAction(Resource.String.snack_bar_ok, SnackBarClick);
                snack.Show();
            }
            else if (!ns.IsAPIUp())
            {
                // api is down
                var snack = Snackbar.Make(parentView, Resource.String.snack_bar_api_down, Snackbar.LengthShort)
                          .SetAction(Resource.String.snack_bar_ok, SnackBarClick);
                snack.Show();
            }
            else
            {
                // Confirming runs PerformUpload; the cancel handler is null, so cancelling only
                // closes the dialog.
                AlertHelper.OkCancelDialog(this,
                    Resource.String.alert_upload,
                    Resource.String.alert_upload_msg,
                    PerformUpload,
                    null);
            }

        }

        private void PerformUpload(object sender, DialogClickEventArgs e)
        {
            // The confirm dialog always uploads all four kinds of data.
            Upload(UploadCode.All);
        }

        /// <summary>Upaloads to server.</summary>
        /// <param name="uploadCode">Code for what to upload.</param>
        public void Upload(int uploadCode)
        {
            // Rows are prepared first, then the counter and the main fragment's sync state are
            // refreshed, and only then is the service started with the code as an extra.
            PrepareForUpload(uploadCode);
            UpdateUploadCounter();

            if (mCurrentFragment == mainMenuFragment)
            {
                mainMenuFragment.UpdateCanSync();
            }
            var i = new Intent(this, typeof(UploadService));
            i.PutExtra("UploadCode", uploadCode);
            StartService(i);

            // The service clears the NotesInSync rows once it has sent the notes, so they are
            // cleared here only for an upload without notes.
            if (uploadCode != UploadCode.All && uploadCode != UploadCode.Notes)
                DbContext.connection.DeleteAll<NotesInSync>();
        }
        private void PrepareForUpload(int uploadCode)
        {
            // All prepares the four sources; an unknown code prepares nothing, though Upload still
            // starts the service with it.
            if (uploadCode == UploadCode.All)
            {
                AvvikData.PrepareForUpload();
                HoursInSyncData.PrepareForUpload();
                NotesInSyncData.PrepareForUpload();
                VernerundeData.PrepareForUpload();
            }
            else if (uploadCode == UploadCode.Avvik)
            {
                AvvikData.PrepareForUpload();
            }
            else if (uploadCode == UploadCode.Hours)
            {
                HoursInSyncData.PrepareForUpload();
            }
            else if (uploadCode == UploadCode.Notes)
            {
                NotesInSyncData.PrepareForUpload();
            }
            else if (uploadCode == UploadCode.Vernerunde)
            {
                VernerundeData.PrepareForUpload();
            }
        }

        /// <summary>Sets the toolbar title.</summary>
        /// <param name="title">Title.</param>
        public void SetToolbarTitle(string title)
        {
            // Lets hosted fragments set their own title on the shared toolbar.
            toolbar.Title = title;
        }
        /// <summary>Sets the progressbar visibility.</summary>
        /// <param name="viewstate">Viewstate.</param>
        public void SetProgressbarVisibility(ViewStates viewstate)
        {
            progressbar.Visibility = viewstate;
        }
        /// <summary>Sets the non synced items visibility.</summary>
        /// <param name="viewstate">Viewstate.</param>
        public void SetNonSyncedItemsVisibility(ViewStates viewstate)
        {
            nonSyncedItems.Visibility = viewstate;
        }
        /// <summary>Sets the non synced items.</summary>
        /// <param name="n">Items to display.</param>
        public void SetNonSyncedItems(int n)
        {
            nonSyncedItems.Text = n.ToString();
        }
        /// <summary>Gets the menu item.</summary>
        /// <returns>The menu item.</returns>
        /// <param name="id">identifier for MenuItem.</param>
        public IMenuItem GetMenuItem(int id)
        {
            // Searches the toolbar menu, not the drawer menu; Android returns null when no item
            // has that id.
            return toolbar.Menu.FindItem(id);
        }

        public void UpdateUploadCounter(bool updateFragment = false)
        {
            // check antall not synced elements
            var antall = HourNotSyncedData.GetNonSyncedHoursCount();
            antall += NoteData.GetNonSyncedNotesCount();
            antall += AvvikData.GetNonSyncedAvvikCount();
            antall += VernerundeData.GetNonSyncedVernerunderCount();

            counterView.Text = antall.ToString();

            if (antall == 0)
                menuItemUpload.SetIcon(Resource.Drawable.ic_action_upload);
            else
                menuItemUpload.SetIcon(Resource.Drawable.ic_action_upload_with_counter);

            // The fragment is refreshed only on request, because callers such as Upload and
            // OnActivityResult refresh it themselves.
            if (updateFragment)
                mainMenuFragment.UpdateCanSync();
        }

        public void StartActivityAddHour()
        {
            // user is not allowed to add hour
            if (UserData.GetLoggedInUser().CanRegisterHours)
            {
                var intent = new Intent(this, typeof(HourAddActivity));
                StartActivityForResult(intent, RequestCode.Add);
                OverridePendingTransition(Resource.Animation.slide_in_up, Resource.Animation.slide_out_up);
            }
            else
            {
                AlertHelper.OkAlert(
                               this,
                               Resources.GetString(Resource.String.no_access),
                               Resources.GetString(Resource.String.no_access_add_hour)
                           );
            }
        }
        public void StartActivityAddAvvik()
        {
            // The avvik row is created and inserted before the editor starts; AvvikAddActivity
            // picks it up from its static fields.
            var avvik = new SysaVia.Model.Avvik
            {
                DateCreated = DateTime.Now,
                ServerUserID = UserData.ServerUserId()
            };
            Common.Insert(avvik);
            AvvikAddActivity.editAvvik = false;
            AvvikAddActivity.avvik = avvik;

            var intent = new Intent(this, typeof(AvvikAddActivity));
            StartActivityForResult(intent, RequestCode.Add);
            OverridePendingTransition(Resource.Animation.slide_in_up, Resource.Animation.slide_out_up);
        }

        public void StartActivityAddNote()
        {
            // Created and Modified are set from two separate DateTime.Now calls, so they may
            // differ slightly.
            var note = new NoteNotSynced
            {
                Created = DateTime.Now,
                Modified = DateTime.Now,
                ServerUserId = UserData.ServerUserId()
            };
            Common.Insert(note);

            NoteAddActivity.editNote = false;
            NoteAddActivity.Note = note;
            var intent = new Intent(this, typeof(NoteAddActivity));
            StartActivityForResult(intent, RequestCode.Add);
            OverridePendingTransition(Resource.Animation.slide_in_up, Resource.Animation.slide_out_up);
        }

        public void PrepareStartActivityAddVernerunde()
        {
            // Start sync etter vernerunde _________________________________________________________________
            SyncHelper syncHelper = new SyncHelper();
            // The callback is attached before the sync starts so its completion is not missed; a
            // new SyncHelper is created for each request.
            syncHelper.SyncProjectsCallback += SyncHelper_SyncProjectsCallback;
            syncHelper.SyncVernerundemaler(true);
        }

        private void SyncHelper_SyncProjectsCallback()
        {
            RunOnUiThread(() =>
            {
                // Item1 holds the names shown in the dialog and Item2 the ids at the same indexes,
                // so the selected position indexes both lists.
                var maler = VernerundemalData.GetMalerList();
                if (maler.Item1.Count > 0)
                {
                    // Choose which marl:
                    AlertDialog.Builder alert = new AlertDialog.Builder(this, Resource.Style.alertDialogTheme);
                    // The selected position is kept across dialogs; if the list has shrunk below
                    // the previous choice, the first template is preselected again.
                    if (selectedVernerundemalPosition >= maler.Item1.Count)
                        selectedVernerundemalPosition = 0;
                    // The click handler only stores the position; nothing starts until OK is
                    // pressed.
                    alert.SetSingleChoiceItems(maler.Item1.ToArray(), selectedVernerundemalPosition, (sender, e) =>
                    {
                        selectedVernerundemalPosition = e.Which;
                    });
                    alert.SetCancelable(true);
                    alert.SetNegativeButton(Resource.String.dialog_cancel, (sender, e) => { ((AlertDialog)sender).Dismiss(); });
                    alert.SetPositiveButton("Ok", (sender, e) =>
                    {
                        // Example: names [A, B, C] with B selected pass Item2[1]; if the user taps
                        // no item, the preselected position is used.
                        StartActivityAddVernerunde(maler.Item2[selectedVernerundemalPosition]);
                        ((AlertDialog)sender).Dismiss();
                    });
                    alert.SetTitle(Resource.String.dialog_choose_vernerunde_marl);
                    alert.Show();
                }
                else
                {
                    // With no templates after the sync, a snackbar is shown instead of the dialog.
                    var snack = Snackbar.Make(parentView, Resource.String.snack_bar_vernerunde_sync_list_empty, Snackbar.LengthShort)
                          .SetAction(Resource.String.snack_bar_ok, SnackBarClick);
                    snack.Show();
                }
            });
        }

        private void StartActivityAddVernerunde(int malId)
        {
            // The template id and non-edit mode are passed through static fields, so they must be
            // set before the activity starts.
            VernerundeRegisterActivity.malId = malId;
            VernerundeRegisterActivity.EditVernerunde = false;
            var intent = new Intent(this, typeof(VernerundeRegisterActivity));
            StartActivityForResult(intent, RequestCode.Add);
            OverridePendingTransition(Resource.Animation.slide_in_up, Resource.Animation.slide_out_up);
        }



        /// <summary>Called when [activity result].</summary>
        /// <param name="requestCode">Request code.</param>
        /// <param name="resultCode">Result code.</param>
        /// <param name="data">Data.</param>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // data is null when the child returned no intent; the null-conditional then leaves
            // finishActivity without a value and the else branch runs.
            bool? finishActivity = data?.GetBooleanExtra("c", false);
            if (finishActivity.HasValue && finishActivity.Value)
            {
                // Goes through the back priority order; on the main fragment with drawer and FAB
                // menu closed this reaches base.OnBackPressed.
                this.OnBackPressed();
            }
            else
            {
                // After any other return the badge and, on the main fragment, the sync state are
                // refreshed, since the child may have added unsynced rows.
                UpdateUploadCounter();

                if (mCurrentFragment == mainMenuFragment)
                {
                    mainMenuFragment.UpdateCanSync();
                }
            }
        }

        private void AskForRating()
        {
            // The counter check comes first and the two checks are exclusive, so at most one
            // rating dialog appears per start.
            if (RatingData.CounterIs15())
            {

                AlertHelper.OkCancelDialog(
                    this,
                    Resource.String.rate_dialog_title,
                    Resource.String.rate_dialog_message,
                    LeaveRatingClickedOk,
                    LeaveRatingClickedCancel
                );
            }
            else if (RatingData.DaysIs60())
            {
                AlertHelper.OkCancelDialog(
                    this,
                    Resource.String.rate_dialog_title,
                    Resource.String.rate_dialog_message,
                    LeaveRating3MonthsClickedOk,
                    LeaveRating3MonthsClickedCancel
                );
            }
        }

        /// <summary>
        /// Accepting the first prompt stops future prompts and opens the store page.
        /// </summary>
        private void LeaveRatingClickedOk(object sender, DialogClickEventArgs e)
        {
            RatingData.NeverAskAgain();
            RateApp();
        }

        private void LeaveRatingClickedCancel(object sender, DialogClickEventArgs e)
        {
            // Declining the first prompt only calls SetDate, which the later DaysIs60 check reads.
            RatingData.SetDate();
        }

        /// <summary>
        /// Same actions as LeaveRatingClickedOk, in the opposite order.
        /// </summary>
        private void LeaveRating3MonthsClickedOk(object sender, DialogClickEventArgs e)
        {
            RateApp();
            RatingData.NeverAskAgain();
        }

        private void LeaveRating3MonthsClickedCancel(object sender, DialogClickEventArgs e)
        {
            // On the second prompt both buttons stop future prompts.
            RatingData.NeverAskAgain();
        }

        private void RateApp()
        {
            string appPackageName = PackageName;
            try
            {
                // market: first, with the web store page as fallback when no app handles that
                // scheme.
                StartActivity(new Intent(Intent.ActionView, Uri.Parse("market://details?id=" + appPackageName)));
            }
            catch (ActivityNotFoundException)
            {
                StartActivity(new Intent(Intent.ActionView, Uri.Parse("https://play.google.com/store/apps/details?id=" + appPackageName)));
            }
        }

        private void UploadStat()
        {
            try
            {
                // Version name and code are joined with a dot, e.g. name "2.1" and code 45 give
                // "2.1.45".
                var versionName = ApplicationContext.PackageManager.GetPackageInfo(ApplicationContext.PackageName, 0).VersionName + "." +
                    ApplicationContext.PackageManager.GetPackageInfo(ApplicationContext.PackageName, 0).VersionCode;
                var androidVer = Android.OS.Build.VERSION.Release;
                var phoneType = Android.OS.Build.Model;

                // Any exception from building or sending the statistics is swallowed, so OnCreate
                // is never interrupted by it.
                AppStatData.Upload(true, androidVer, versionName, phoneType);
            }
            catch (Exception)
            {
            }
        }

        private void ClearNavViewSelection()
        {
            // Only the six fragment items are unchecked; the add, upload and logout items are not
            // touched.
            navigationView.Menu.FindItem(Resource.Id.nav_hours).SetChecked(false);
            navigationView.Menu.FindItem(Resource.Id.nav_avvik).SetChecked(false);
            navigationView.Menu.FindItem(Resource.Id.nav_notes).SetChecked(false);
            navigationView.Menu.FindItem(Resource.Id.nav_vernerunder).SetChecked(false);
            navigationView.Menu.FindItem(Resource.Id.nav_settings).SetChecked(false);
            navigationView.Menu.FindItem(Resource.Id.nav_about).SetChecked(false);
        }

        public void SetNavViewMenuItemSelected()
        {
            ClearNavViewSelection();

            // Exact type comparison; MainMenuFragment matches no branch, so all six items stay
            // unchecked.
            if (mCurrentFragment.GetType() == typeof(NoteListFragment))
                navigationView.Menu.FindItem(Resource.Id.nav_notes).SetChecked(true);
            else if (mCurrentFragment.GetType() == typeof(HoursFragment))
                navigationView.Menu.FindItem(Resource.Id.nav_hours).SetChecked(true);
            else if (mCurrentFragment.GetType() == typeof(SettingsFragment))
                navigationView.Menu.FindItem(Resource.Id.nav_settings).SetChecked(true);
            else if (mCurrentFragment.GetType() == typeof(AboutFragment))
                navigationView.Menu.FindItem(Resource.Id.nav_about).SetChecked(true);
            else if (mCurrentFragment.GetType() == typeof(VernerundeListFragment))
                navigationView.Menu.FindItem(Resource.Id.nav_vernerunder).SetChecked(true);
            else if (mCurrentFragment.GetType() == typeof(AvvikListFragment))
                navigationView.Menu.FindItem(Resource.Id.nav_avvik).SetChecked(true);
        }

    }
}
