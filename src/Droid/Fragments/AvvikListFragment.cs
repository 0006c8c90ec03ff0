using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Views;
using Android.Widget;
using SysaVia.Data;
using SysaVia.Droid.Activities.Avvik;
using SysaVia.Droid.Activities.MainMenu;
using SysaVia.Droid.Fragments.RecyclerViews;
using SysaVia.Droid.Helpers;
using SysaVia.Droid.Services;
using SysaVia.Model;
using Java.Lang;
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.Support.Design.Widget;
using Timer = System.Timers.Timer;

namespace SysaVia.Droid.Fragments
{
    public class AvvikListFragment : Fragment
    {
        /// <summary>
        /// Android's RecyclerView paints the list from mAdapter.avvik_list. PopulateAvvik,
        /// OnActivityResult, DeleteAvvik and UndoClick each change that list and then notify the
        /// adapter.
        /// </summary>
        RecyclerView mRecyclerView;
        RecyclerView.LayoutManager mLayoutManager;
        AvvikListAdapter mAdapter;
        SwipeRefreshLayout swipeContainer;
        MainMenuActivity ownerActivity;

        LinearLayout parentView;

        /// <summary>
        /// The date range for the selected period, filled by SetDateToAndFrom. When chosenPeriod is
        /// ALL, PopulateAvvik does not read it, and the switch leaves it unchanged.
        /// </summary>
        private DateTime dateFrom;
        private DateTime dateTo;

        /// <summary>
        /// The sync menu item. It is null until OnCreateOptionsMenu looks it up, and UpdateCanSync
        /// does nothing while it is null.
        /// </summary>
        private IMenuItem menu_sync;
        private FloatingActionButton fab;

        AppCompatSpinner periodSelection;
        /// <summary>
        /// Static, so the spinner position outlives this fragment instance and is restored when the
        /// view is created again. SetDateToAndFrom compares it with the TimePeriods constants, so
        /// spinner positions must equal those constant values.
        /// </summary>
        public static int chosenPeriod;

        /// <summary>
        /// Started by PerformUpload to poll UploadService.isRunning. System.Timers.Timer fires
        /// Elapsed on a pool thread, by default every 100 ms with AutoReset on, so OnTimedEvent
        /// must post its UI work to the UI thread.
        /// </summary>
        Timer timer = new Timer();

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            // The cast throws InvalidCastException if the fragment is attached to any activity
            // other than MainMenuActivity. Every other member depends on ownerActivity.
            ownerActivity = (MainMenuActivity)context;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.AvvikListFragment, container, false);

            ownerActivity.SetToolbarTitle(Resources.GetString(Resource.String.Avvik));

            ownerActivity.SetProgressbarVisibility(ViewStates.Gone);
            ownerActivity.SetNonSyncedItemsVisibility(ViewStates.Gone);

            HasOptionsMenu = true;

            // Controls must exist before the selection is restored and events are attached. The
            // saved period is set on the spinner before OnPeriodSelected is hooked up, and the
            // date range is then computed from the same static value.
            AssignControls(view);
            periodSelection.SetSelection(chosenPeriod);
            AssignEvents();

            SetDateToAndFrom();

            PopulateAvvik();

            NetworkState networkState = new NetworkState();
            // When online, a chain of callbacks runs: check projects, sync them if needed, then
            // check and sync reports. That chain ends by repopulating the list. When offline,
            // pull-to-refresh is turned off.
            if (networkState.IsOnline(ownerActivity, Context.ConnectivityService))
            {
                SyncHelper syncHelper = new SyncHelper();
                syncHelper.ShouldSyncProjectsCallback += DoneCheckingProjects;
                syncHelper.ShouldSyncProjects();

                // An upload started earlier may still be running, so the progress bar is shown for
                // it even if no sync is needed.
                if (UploadService.isRunning == true)
                {
                    ownerActivity.SetProgressbarVisibility(ViewStates.Visible);
                }
            }
            else
            {
                swipeContainer.Enabled = false;
            }

            return view;
        }

        /// <summary>
        /// The callback may arrive off the UI thread, which is why the progress bar change is
        /// posted. Either branch goes on to DoneSyncProjects, so the report check always follows
        /// the project step.
        /// </summary>
        private void DoneCheckingProjects(bool sync)
        {
            if (sync == true)
            {
                ownerActivity.RunOnUiThread(() =>
                {
                    ownerActivity.SetProgressbarVisibility(ViewStates.Visible);
                });

                PerformSyncProjects();
            }
            else
            {
                DoneSyncProjects();
            }
        }

        private void PerformSyncProjects()
        {
            // A fresh SyncHelper is used for each step, so each callback is subscribed on its own
            // instance and fires once for that step.
            SyncHelper syncHelper = new SyncHelper();
            syncHelper.SyncProjectsCallback += DoneSyncProjects;
            syncHelper.SyncProjects2();
        }

        private void DoneSyncProjects()
        {
            SyncHelper syncHelper = new SyncHelper();
            syncHelper.ShouldSyncAvvikCallback += DoneCheckingAvvik;
            syncHelper.ShouldSyncAvvik();
        }

        /// <summary>
        /// This is the end of the check chain when nothing needs syncing. Here the progress bar is
        /// hidden directly, instead of after PopulateAvvik.
        /// </summary>
        private void DoneCheckingAvvik(bool sync)
        {
            if (sync == true)
            {
                ownerActivity.RunOnUiThread(() =>
                {
                    ownerActivity.SetProgressbarVisibility(ViewStates.Visible);
                });

                SyncAvvik();
            }
            else
            {
                ownerActivity.RunOnUiThread(() =>
                {
                    ownerActivity.SetProgressbarVisibility(ViewStates.Gone);
                });
            }
        }

        private void SyncAvvik()
        {
            SyncHelper syncHelper = new SyncHelper();
            syncHelper.SyncAvvikCallback += DoneSyncAvvik;
            // When the sync finishes, DoneSyncAvvik reloads the list and hides the progress bar on
            // the UI thread.
            syncHelper.PerformSyncAvvik(true);
        }

        private void DoneSyncAvvik()
        {
            ownerActivity.RunOnUiThread(() =>
            {
                PopulateAvvik();
                ownerActivity.SetProgressbarVisibility(ViewStates.Gone);
            });
        }

        /// <summary>
        /// Projects are synced before reports, one after the other, and then the list is reloaded.
        /// The spinner is stopped in every case, including offline, so it never stays spinning.
        /// </summary>
        private async void SwipeContainer_Refresh(object sender, EventArgs e)
        {
            NetworkState networkState = new NetworkState();
            if (networkState.IsOnline(ownerActivity, Context.ConnectivityService))
            {
                await SyncHelper.SyncProjects(false);
                await SyncHelper.SyncAvvik(false);

                PopulateAvvik();
            }

            swipeContainer.Refreshing = false;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            // The FAB belongs to the activity layout and is shared. Its handler is removed here
            // and again in OnDetach, so this fragment stops reacting to it once gone.
            fab.Click -= Fab_Click;
        }

        void Fab_Click(object sender, EventArgs e)
        {
            // The new report is saved to the database before the editor opens. The editor receives
            // the saved object through static fields on AvvikAddActivity, and editAvvik = false
            // marks the object as new.
            Avvik avvik = new Avvik
            {
                DateCreated = DateTime.Now,
                ServerUserID = UserData.ServerUserId()
            };
            Common.Insert(avvik);

            AvvikAddActivity.editAvvik = false;
            AvvikAddActivity.avvik = avvik;

            StartActivityForResult(new Intent(ownerActivity, typeof(AvvikAddActivity)), RequestCode.Add);
            ownerActivity.OverridePendingTransition(Resource.Animation.SlideInUp, Resource.Animation.Hold);
        }

        private void AssignControls(View view)
        {
            periodSelection = view.FindViewById<AppCompatSpinner>(Resource.Id.periodSelection);

            // get our UI controls from the loaded layout
            swipeContainer = view.FindViewById<SwipeRefreshLayout>(Resource.Id.swipeContainer);
            swipeContainer.SetColorSchemeResources(new int[] { Resource.Color.colorPrimary });
            parentView = view.FindViewById<LinearLayout>(Resource.Id.parentView);

            mRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.mRecyclerView);
            mLayoutManager = new LinearLayoutManager(ownerActivity);
            mRecyclerView.SetLayoutManager(mLayoutManager);
            mAdapter = new AvvikListAdapter(ownerActivity);
            mRecyclerView.SetAdapter(mAdapter);

            // The FAB is taken from the activity and reset each time this view is built. It is
            // shown, and any rotation left from elsewhere is animated back to zero. For example, a
            // rotation of 45 is rotated by -45.
            fab = ownerActivity.FindViewById<FloatingActionButton>(Resource.Id.fab);
            mRecyclerView.AddOnScrollListener(new ScrollListener(fab));

            fab.Show();
            if (fab.Rotation > 0)
            {
                fab.Animate().RotationBy(-fab.Rotation);
            }

            // Swiping a row calls back into this fragment's DeleteAvvik. Locked rows get no
            // movement flags and cannot be swiped.
            var callback = new AvvikItemTouchHelper(mAdapter, this);
            new ItemTouchHelper(callback).AttachToRecyclerView(mRecyclerView);
        }

        private void AssignEvents()
        {
            periodSelection.ItemSelected += OnPeriodSelected;

            mAdapter.ItemClick += OnItemClick;

            // Plug in the swipe refresh container listener
            swipeContainer.Refresh += SwipeContainer_Refresh;

            fab.Click += Fab_Click;
        }

        private void OnPeriodSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // The position is stored in the static field before the range is recomputed, because
            // SetDateToAndFrom reads chosenPeriod rather than the event.
            periodSelection.SetSelection(e.Position);
            chosenPeriod = e.Position;
            SetDateToAndFrom();
            PopulateAvvik();
        }

        private void SetDateToAndFrom()
        {
            // Each case sets both ends of the range from TimePeriods. A value that matches no
            // case, ALL included, keeps the previous dates. Before any case has run, those are
            // DateTime's default.
            switch (chosenPeriod)
            {
                case TimePeriods.CURRENTWEEK: //Denne uka
                    dateFrom = TimePeriods.getFirstDayOfWeek();
                    dateTo = TimePeriods.getLastDayOfWeek();
                    break;
                case TimePeriods.LASTWEEK: //Siste uka
                    dateFrom = TimePeriods.getFirstDayOfLastWeek();
                    dateTo = TimePeriods.getLastDayOfLastfWeek();
                    break;
                case TimePeriods.CURRENTMONTH: //Denne måneden
                    dateFrom = TimePeriods.getFirstDayOfMonth();
                    dateTo = TimePeriods.getLastDayOfMonth();
                    break;
                case TimePeriods.LASTMONTH: //Siste måned
                    dateFrom = TimePeriods.getFirstDayOfLastMonth();
                    dateTo = TimePeriods.getLastDayOfLastMonth();
                    break;
                case TimePeriods.NEXTMONTH: //Neste måned
                    dateFrom = TimePeriods.getFirstDayOfNextMonth();
                    dateTo = TimePeriods.getLastDayOfNextMonth();
                    break;
            }
        }

        private void PopulateAvvik()
        {
            // This empties the list the adapter currently holds, before AvvikData supplies the new
            // one.
            mAdapter.avvik_list.Clear();

            // TimePeriods.ALL means all open reports, with no date range;
            // SetDateToAndFrom leaves the dates unchanged for it.
            if (chosenPeriod == TimePeriods.ALL)
            {
                mAdapter.avvik_list = AvvikData.GetOpen();
            }
            else
            {
                mAdapter.avvik_list = AvvikData.Get(dateFrom, dateTo);
            }

            // Sorting happens before NotifyDataSetChanged, so the adapter redraws in the sorted
            // order.
            mAdapter.SortList();

            mAdapter.NotifyDataSetChanged();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The item is matched by reference against the one found in OnCreateOptionsMenu. The
            // base handler is still called for every item.
            if (item == menu_sync)
            {
                Upload();
            }

            return base.OnOptionsItemSelected(item);
        }

        void OnItemClick(object sender, int position)
        {
            AvvikAddActivity.editAvvik = true;
            // The report is reloaded from the database by Id instead of taking the list entry, and
            // editAvvik = true opens it for editing. The progress bar shown here is hidden again
            // in OnActivityResult.
            AvvikAddActivity.avvik = AvvikData.Get(mAdapter.avvik_list[position].Id);

            ownerActivity.SetProgressbarVisibility(ViewStates.Visible);
            StartActivityForResult(new Intent(ownerActivity, typeof(AvvikAddActivity)), RequestCode.Update);
            ownerActivity.OverridePendingTransition(Resource.Animation.SlideInUp, Resource.Animation.Hold);
        }

        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            // The progress bar is hidden even when the editor returns no data. With data, a
            // missing "id" extra gives -1, and a missing result code gives 0, which matches none
            // of the branches.
            ownerActivity.SetProgressbarVisibility(ViewStates.Gone);
            if (data != null)
            {
                int avvikId = data.GetIntExtra("id", -1);
                Avvik avvik = AvvikData.Get(avvikId);

                int returnCode = data.GetIntExtra(ActivityResult.name, 0);
                if (returnCode == ActivityResult.Add)
                {
                    // A newly added report changes the non-synced count, so both the menu icon and
                    // the activity's upload counter are refreshed.
                    mAdapter.InsertItem(avvik);
                    AlertHelper.ShowInfomessage(ownerActivity, Resource.String.Info, Resource.String.AvvikEmailSent, Messagecodes.DeleteRowRecyclerView, null);

                    UpdateCanSync();
                    ownerActivity.UpdateUploadCounter(false);
                }
                else if (returnCode == ActivityResult.Update)
                {
                    mAdapter.UpdateItem(avvik);
                }
                else if (returnCode == ActivityResult.Delete)
                {
                    // A delete made inside the editor is removed by Id, since its list position is
                    // not known here. It then gets the same undo snackbar as a swipe delete.
                    mAdapter.RemoveItem(avvikId);

                    UpdateCanSync();
                    ownerActivity.UpdateUploadCounter(false);

                    ShowUndoSnackbar(avvikId);
                }
            }
        }

        public void DeleteAvvik(int position)
        {
            // The Id is read before RemoveItemAt changes positions. The temp copy is stored before
            // deletion so UndoClick can restore it through ReverseTempAvvik.
            int id = mAdapter.avvik_list[position].Id;

            Avvik avvik = AvvikData.Get(id);
            AvvikData.SetTempAvvik(avvik);
            AvvikData.DeleteAvvik(avvik, false);

            mAdapter.RemoveItemAt(position);                    

            UpdateCanSync();
            ownerActivity.UpdateUploadCounter(false);

            ShowUndoSnackbar(id);
        }

        public override void OnCreateOptionsMenu(Android.Views.IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.AvvikListMenu, menu);

            // The item is looked up through the owner activity rather than the menu argument, and
            // the icon is coloured right away.
            menu_sync = ownerActivity.GetMenuItem(Resource.Id.sync);

            UpdateCanSync();

            base.OnCreateOptionsMenu(menu, inflater);
        }

        private void UpdateCanSync()
        {
            if (menu_sync != null)
            {
                // The count drives both the activity badge and the icon. For example, 3 unsynced
                // reports give a visible badge of 3 and an orange cloud, while 0 hides the badge
                // and shows a green cloud.
                int rowsCount = AvvikData.GetNonSyncedAvvikCount();
                if (rowsCount > 0)
                {
                    ownerActivity.SetNonSyncedItems(rowsCount);
                    ownerActivity.SetNonSyncedItemsVisibility(ViewStates.Visible);

                    menu_sync.SetIcon(Resource.Drawable.cloud_orange);
                }
                else
                {
                    ownerActivity.SetNonSyncedItems(0);
                    ownerActivity.SetNonSyncedItemsVisibility(ViewStates.Gone);

                    menu_sync.SetIcon(Resource.Drawable.cloud_green);
                }
            }
        }        

        private void Upload()
        {
            NetworkState networkState = new NetworkState();

            //Kjører sync allerede.
            if (UploadService.isRunning == true)
            {
                Snackbar
                    .Make(parentView, Resource.String.ItemsAlreadyBeingUploaded, Snackbar.LengthShort)
                    .SetAction(Resource.String.Dismiss, SnackbarClick)
                    .Show();
            }
            //Er det ingenting å synke?
            else if (AvvikData.GetNonSyncedAvvikCount() == 0)
            {
                Snackbar
                    .Make(parentView, Resource.String.NothingToUpload, Snackbar.LengthShort)
                    .SetAction(Resource.String.Dismiss, SnackbarClick)
                    .Show();
            }
            //Har ikke nettverk
            else if (networkState.IsNotConnected(ownerActivity, Context.ConnectivityService) == true)
            {
                Snackbar
                    .Make(parentView, Resource.String.NoConnection, Snackbar.LengthShort)
                    .SetAction(Resource.String.Dismiss, SnackbarClick)
                    .Show();
            }
            //Er ikke API-serveren oppe?
            else if (networkState.IsAPIUp() == false)
            {
                Snackbar
                    .Make(parentView, Resource.String.ApiServerNotAvailable, Snackbar.LengthShort)
                    .SetAction(Resource.String.Dismiss, SnackbarClick)
                    .Show();
            }
            else
            {
                AlertHelper.OkCancelDialog(ownerActivity, Resource.String.Alert, Resource.String.AreYouSureYouWantToUploadItems, PerformUpload, null);
            }
        }

        /// <summary>
        /// An empty handler, so the Dismiss action just closes the snackbar.
        /// </summary>
        private void SnackbarClick(View v)
        {
        }

        private void PerformUpload(object sender, DialogClickEventArgs e)
        {
            // The upload itself runs in the owner activity. This fragment only shows progress and
            // polls until UploadService.isRunning turns false.
            ownerActivity.Upload(UploadCode.Avvik);

            mAdapter.NotifyDataSetChanged();

            ownerActivity.SetProgressbarVisibility(ViewStates.Visible);
            ownerActivity.SetNonSyncedItemsVisibility(ViewStates.Gone);

            Task.Run(() =>
            {
                // The handler is attached and the timer enabled. OnTimedEvent detaches itself when
                // polling ends, and OnDetach stops and disposes the timer if it is still running.
                timer.Elapsed += OnTimedEvent;
                timer.Enabled = true;
            });
        }

        public override void OnDetach()
        {
            base.OnDetach();
            // The timer is only cleaned up while enabled. A timer that already stopped itself in
            // OnTimedEvent is left as it is.
            if (timer.Enabled)
            {
                timer.Elapsed -= OnTimedEvent;
                timer.Stop();
                timer.Enabled = false;
                timer.Dispose();
            }

            // All handlers added in AssignEvents are removed, so a detached fragment gets no
            // further spinner, list, refresh or FAB events.
            periodSelection.ItemSelected -= OnPeriodSelected;
            mAdapter.ItemClick -= OnItemClick;
            swipeContainer.Refresh -= SwipeContainer_Refresh;
            fab.Click -= Fab_Click;
        }

        private void OnTimedEvent(object sender, System.Timers.ElapsedEventArgs e)
        {
            // The timer keeps firing while the upload runs. On the first tick after it ends,
            // polling stops, and the list, sync icon and progress bar are refreshed on the UI
            // thread.
            if (UploadService.isRunning == false)
            {
                timer.Elapsed -= OnTimedEvent;
                timer.Enabled = false;

                ownerActivity.RunOnUiThread(() =>
                {
                    PopulateAvvik();
                    UpdateCanSync();

                    ownerActivity.SetProgressbarVisibility(ViewStates.Gone);
                });
            }
        }

        private void ShowUndoSnackbar(int id)
        {
            // The undo action and the dismiss callback both capture the report Id. The callback
            // deletes the temp copy and the images on every dismissal.
            Snackbar snackBar = Snackbar
                .Make(parentView, Resource.String.AvvikReadyForDeletion, Snackbar.LengthLong)
                .SetAction(Resource.String.Undo, (v) =>
                {
                    UndoClick(id);
                });

            snackBar.AddCallback(new SnackbarAvvikCallback(id));
            snackBar.Show();
        }

        private void UndoClick(int id)
        {
            // The deleted report is rebuilt from its temp copy and put back into the adapter. The
            // counter gets true here, where the deletion paths pass false.
            Avvik avvik = AvvikData.ReverseTempAvvik(id);
            mAdapter.InsertItem(avvik);

            UpdateCanSync();
            ownerActivity.UpdateUploadCounter(true);
        }
    }

    public class SnackbarAvvikCallback : Snackbar.Callback
    {
        /// <summary>
        /// The Id of the report whose deletion this snackbar announces.
        /// </summary>
        private int AvvikID { get; set; }

        public SnackbarAvvikCallback(int id)
        {
            AvvikID = id;
        }

        /// <summary>
        /// Runs on every dismissal, including after the Undo action, so the report's images are
        /// dropped whether or not the user undid; Undo must have restored the report (and moved its
        /// images to the new row) before this fires. The temp copy is dropped only while it is this
        /// report's: a later deletion's snackbar dismisses this one after storing its own copy.
        /// </summary>
        public override void OnDismissed(Snackbar transientBottomBar, int @event)
        {
            base.OnDismissed(transientBottomBar, @event);

            if (DbContext.connection.Table<TempAvvik>().Count(t => t.Id == AvvikID) > 0)
                AvvikData.DeleteTempAvvik();
            AvvikImageData.DeleteImages(AvvikID);
        }        
    }

    /// <summary>
    /// Connects row gestures to the fragment. A swipe in either direction deletes the row, and rows
    /// are never reordered.
    /// </summary>
    public class AvvikItemTouchHelper : ItemTouchHelper.Callback
    {
        readonly AvvikListAdapter adapter;
        private readonly AvvikListFragment owner;

        public AvvikItemTouchHelper(AvvikListAdapter adapter, AvvikListFragment owner)
        {
            this.adapter = adapter;
            this.owner = owner;
        }

        public override int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
        {
            try
            {
                // The holder's position can fall outside the list, for example -1 while it has no
                // adapter position. The catch below turns that into no movement flags.
                Avvik avvik = adapter.avvik_list[viewHolder.AdapterPosition];
                if (avvik == null || avvik.IsLockedForEditing)
                {
                    return 0;
                }
                // Drag flags are granted, but because OnMove returns false, a drag never moves a
                // row.
                int dragFlags = ItemTouchHelper.Up | ItemTouchHelper.Down;
                int swipeFlags = ItemTouchHelper.Start | ItemTouchHelper.End;
                return MakeMovementFlags(dragFlags, swipeFlags);
            }
            catch (ArgumentOutOfRangeException)
            {
                return 0;
            }
        }

        public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target)
        {
            return false;
        }

        public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
        {
            // Either swipe direction deletes. DeleteAvvik also shows the undo snackbar.
            owner.DeleteAvvik(viewHolder.AdapterPosition);
        }
    }
}
