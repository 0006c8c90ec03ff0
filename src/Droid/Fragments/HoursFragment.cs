/*
 * Shows the hour registrations for a chosen period, with a running total, and lets the user add,
 * edit, swipe-delete, undo, refresh and upload them. OnCreateView sets up the controls, restores
 * the period from the static chosenPeriod, computes dateFrom/dateTo and fills the list. When
 * online, it asks SyncHelper whether hours need syncing; the callbacks post their UI work through
 * RunOnUiThread. Add and edit go through HourAddActivity and come back in OnActivityResult, which
 * patches the adapter instead of reloading it. After an upload is confirmed, a one-second timer
 * polls UploadService.isRunning and reloads the list once the upload stops. Every path keeps
 * numberOfHoursTotal in step with the adapter's rows.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Timers;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Views;
using Android.Widget;

using SysaVia.Data;
using SysaVia.Droid.Activities.Hours;
using SysaVia.Droid.Activities.MainMenu;
using SysaVia.Droid.Fragments.RecyclerViews;
using SysaVia.Droid.Helpers;
using SysaVia.Droid.Services;
using SysaVia.Model;

namespace SysaVia.Droid.Fragments
{
    public class HoursFragment : Android.Support.V4.App.Fragment
    {
        private FloatingActionButton fab;
        private HourListAdapter hlAdapter;
        private TextView tvTotalHours;
        private SwipeRefreshLayout swipeContainer;
        private MainMenuActivity ownerActivity;
        private LinearLayout parentView;

        private DateTime dateFrom;
        private DateTime dateTo;

        private IMenuItem menu_sync;

        private AppCompatSpinner periodSelection;
        /// <summary>
        /// Static, so the last period survives when the fragment is recreated. The same value is
        /// used as a spinner position and compared with TimePeriods constants, so the order of the
        /// period_chooser entries must match those constants.
        /// </summary>
        public static int chosenPeriod = TimePeriods.CURRENTWEEK;

        /// <summary>
        /// Sum of Hours over the rows in the adapter. PopulateHours rebuilds it, and the add,
        /// update, delete and undo paths adjust it.
        /// </summary>
        double numberOfHoursTotal = 0;

        /// <summary>
        /// Created in AssignControls but only started by UploadHoursClick. Its Elapsed handler is
        /// attached per upload and removed by OnTimedEvent or OnDetach.
        /// </summary>
        private System.Timers.Timer timer;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override void OnAttach(Android.Content.Context context)
        {
            base.OnAttach(context);
            // This cast throws if the host is not a MainMenuActivity, and nearly every member
            // below depends on ownerActivity.
            this.ownerActivity = (MainMenuActivity)context;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.Fragment_Hours, container, false);

            ownerActivity.SetToolbarTitle(Resources.GetString(Resource.String.hours_toolbar_title));
            ownerActivity.SetProgressbarVisibility(ViewStates.Gone);
            ownerActivity.SetNonSyncedItemsVisibility(ViewStates.Gone);

            HasOptionsMenu = true;

            this.AssignControls(view);

            // Restores the saved period before any handlers are attached. SetDateToAndFrom must
            // run before PopulateHours because the query reads dateFrom/dateTo.
            periodSelection.SetSelection(chosenPeriod);

            AssignEvents();
            SetDateToAndFrom();
            PopulateHours();

            var network = new NetworkState();

            if (network.IsOnline(ownerActivity, Context.ConnectivityService))
            {
                SyncHelper syncHelper = new SyncHelper();
                syncHelper.ShouldSyncHoursCallback += DoneCheckingHours;
                syncHelper.ShouldSyncHours();

                // The indicator follows pending sync data or a running upload, whatever
                // ShouldSyncHours later reports.
                if (HoursInSyncData.HasItems() || UploadService.isRunning)
                {
                    ownerActivity.SetProgressbarVisibility(ViewStates.Visible);
                }
            }
            else
            {
                // Offline at creation, so pull-to-refresh is turned off for this view.
                swipeContainer.Enabled = false;
            }

            return view;
        }

        /// <summary>
        /// Callback from ShouldSyncHours. True shows progress and starts PerformSyncHours, whose
        /// completion comes back in DoneSyncHours. False hides the indicator.
        /// </summary>
        private void DoneCheckingHours(bool sync)
        {
            if (sync)
            {
                ownerActivity.RunOnUiThread(delegate { ownerActivity.SetProgressbarVisibility(ViewStates.Visible); });
                PerformSyncHours();
            }
            else
                ownerActivity.RunOnUiThread(delegate { ownerActivity.SetProgressbarVisibility(ViewStates.Gone); });
        }

        private void PerformSyncHours()
        {
            var syncHelper = new SyncHelper();
            syncHelper.SyncHoursCallback += DoneSyncHours;
            syncHelper.SyncHours2();
        }

        /// <summary>
        /// Reloads the list on the UI thread after SyncHours2 finishes. The indicator stays visible
        /// while an upload is still running, so OnTimedEvent can hide it later.
        /// </summary>
        private void DoneSyncHours()
        {
            ownerActivity.RunOnUiThread(delegate
            {
                this.PopulateHours();

                if (!UploadService.isRunning)
                {
                    ownerActivity.SetProgressbarVisibility(ViewStates.Gone);
                }
            }
            );
        }
           
        /// <summary>
        /// Only users with CanRegisterHours may open the add screen. The new row comes back through
        /// OnActivityResult with ActivityResult.Add.
        /// </summary>
        private void Fab_Click(object sender, EventArgs e)
        {
            if (UserData.GetLoggedInUser().CanRegisterHours)
            {
                var intent = new Intent(Activity, typeof(HourAddActivity));
                StartActivityForResult(intent, Droid.RequestCode.Add);

                ownerActivity.OverridePendingTransition(Resource.Animation.slide_in_up, Resource.Animation.slide_out_up);
            }
            else
            {
                AlertHelper.OkAlert(ownerActivity, Resources.GetString(Resource.String.ss_hours_authorization_failed_head), Resources.GetString(Resource.String.ss_hours_authorization_failed_body));
            }
        }

        public override void OnDestroy()
        {
            fab.Click -= Fab_Click;
            base.OnDestroy();
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.menu, menu);

            // Taken from the activity, not from the menu argument. Until this runs, menu_sync is
            // null and UpdateCanSync does nothing.
            this.menu_sync = ownerActivity.GetMenuItem(Resource.Id.action_sync);

            UpdateCanSync();

            base.OnCreateOptionsMenu(menu, inflater);
        }

        /// <summary>
        /// Runs the four syncs one after another and reloads the list only when online. Refreshing
        /// is cleared in both cases so the spinner always stops.
        /// </summary>
        private async void SwipeContainer_Refresh(object sender, EventArgs e)
        {
            var network = new NetworkState();
            if (network.IsOnline(ownerActivity, Context.ConnectivityService))
            {
                await SyncHelper.SyncActivities(false);
                await SyncHelper.SyncHours(false);
                await SyncHelper.SyncProjects(false);
                await SyncHelper.SyncTimeTypes(false);
                PopulateHours();
            }

            swipeContainer.Refreshing = false;
        }


        private void AssignControls(View view)
        {
            periodSelection = view.FindViewById<AppCompatSpinner>(Resource.Id.periodSelection);

            var adapter = ArrayAdapter.CreateFromResource(
               ownerActivity, Resource.Array.period_chooser, Android.Resource.Layout.SimpleSpinnerItem);

            adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            periodSelection.Adapter = adapter;

            tvTotalHours = view.FindViewById<TextView>(Resource.Id.lblTotalHours);

            swipeContainer = view.FindViewById<SwipeRefreshLayout>(Resource.Id.swipeContainer);
            swipeContainer.SetColorSchemeResources(Resource.Color.colorAccent);

            var mRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerView1);
            var mLayoutManager = new LinearLayoutManager(ownerActivity);

            mRecyclerView.SetLayoutManager(mLayoutManager);
            hlAdapter = new HourListAdapter(ownerActivity);
            mRecyclerView.SetAdapter(hlAdapter);

            // The FAB is part of the activity's layout, not this fragment's view, so its Click
            // handler is removed again in OnDestroy and OnDetach.
            this.fab = ownerActivity.FindViewById<FloatingActionButton>(Resource.Id.fab);

            mRecyclerView.AddOnScrollListener(new ScrollListener(fab));

            this.fab.Show();

            this.parentView = view.FindViewById<LinearLayout>(Resource.Id.parentView);

            // Undoes any rotation left on the shared FAB. For example, a rotation of 45 turns by
            // -45 back to 0.
            if (fab.Rotation > 0)
            {
                fab.Animate().RotationBy(-fab.Rotation);
            }

            this.timer = new System.Timers.Timer(1000);

            // Wires swipe handling: HourItemTouchHelper refuses locked rows and sends swipes to
            // DeleteHour.
            ItemTouchHelper.Callback callback = new HourItemTouchHelper(hlAdapter, this);
            ItemTouchHelper touchHelper = new ItemTouchHelper(callback);
            touchHelper.AttachToRecyclerView(mRecyclerView);
        }

        private void AssignEvents()
        {
            periodSelection.ItemSelected += OnPeriodSelected;

            hlAdapter.ItemClick += OnItemClick;
            swipeContainer.Refresh += SwipeContainer_Refresh;
            fab.Click += Fab_Click;
        }

        /// <summary>
        /// Stores the new position as the period, then recomputes the range and rebuilds the list.
        /// </summary>
        private void OnPeriodSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            periodSelection.SetSelection(e.Position);
            chosenPeriod = e.Position;
            SetDateToAndFrom();
            PopulateHours();
        }

        /// <summary>
        /// TimePeriods.ALL has no case, so dateFrom/dateTo keep their old values. PopulateHours
        /// ignores them for ALL.
        /// </summary>
        private void SetDateToAndFrom()
        {
            switch (chosenPeriod)
            {
                case TimePeriods.CURRENTWEEK:
                    dateFrom = TimePeriods.getFirstDayOfWeek();
                    dateTo = TimePeriods.getLastDayOfWeek();
                    break;
                case TimePeriods.LASTWEEK:
                    dateFrom = TimePeriods.getFirstDayOfLastWeek();
                    dateTo = TimePeriods.getLastDayOfLastfWeek();
                    break;
                case TimePeriods.CURRENTMONTH:
                    dateFrom = TimePeriods.getFirstDayOfMonth();
                    dateTo = TimePeriods.getLastDayOfMonth();
                    break;
                case TimePeriods.LASTMONTH:
                    dateFrom = TimePeriods.getFirstDayOfLastMonth();
                    dateTo = TimePeriods.getLastDayOfLastMonth();
                    break;
                case TimePeriods.NEXTMONTH:
                    dateFrom = TimePeriods.getFirstDayOfNextMonth();
                    dateTo = TimePeriods.getLastDayOfNextMonth();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the list from scratch. Unsynced hours, either all or within the range, become
        /// editable rows carrying their local id. Synced hours are added only for a bounded period,
        /// with id -1 and IsLocked true so they can't be swiped. For example, unsynced 7.5 and 3
        /// plus synced 8 give a total of 18.5. The adapter sorts the rows before it is notified.
        /// </summary>
        private void PopulateHours()
        {
            this.numberOfHoursTotal = 0;
            hlAdapter.hours.Clear();

            List<HoursNotSynced> notSyncedHours = new List<HoursNotSynced>();

            if (chosenPeriod == TimePeriods.ALL)
            {
                notSyncedHours = HourNotSyncedData.GetNonSyncedHours();
            }
            else
            {
                notSyncedHours = HourNotSyncedData.GetNonSyncedHours(dateFrom, dateTo);
            }           

            foreach (var row in notSyncedHours)
            {
                var item = new HoursCombined()
                {
                    Date = row.Date,
                    Hours = row.Hours,
                    id = row.id,
                    IsLocked = false,
                    LocalActivityId = row.LocalActivityId,
                    LocalProjectId = row.LocalProjectId,
                    LocalTimeTypeId = row.LocalTimeTypeId,
                    Note = row.Note
                };

                hlAdapter.hours.Add(item);
                numberOfHoursTotal += item.Hours;
            }

            if (chosenPeriod != TimePeriods.ALL)
            {
                foreach (var row in HourSyncedData.GetSyncedHours(dateFrom, dateTo))
                {
                    var item = new HoursCombined()
                    {
                        Date = row.Date,
                        Hours = row.Hours,
                        id = -1,
                        IsLocked = true,
                        LocalActivityId = row.LocalActivityId,
                        LocalProjectId = row.LocalProjectId,
                        LocalTimeTypeId = row.LocalTimeTypeId,
                        Note = row.Note
                    };

                    hlAdapter.hours.Add(item);
                    numberOfHoursTotal += item.Hours;
                }
            }

            hlAdapter.SortList();
            hlAdapter.NotifyDataSetChanged();
            UpdateTotalHoursText();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Only the sync item is handled here, matched by reference against the item fetched in
            // OnCreateOptionsMenu.
            if (item == menu_sync)
            {
                UploadHours();
            }

            return base.OnOptionsItemSelected(item);
        }

        private void OnItemClick(object sender, int position)
        {
            // HourAddActivity reads these static fields when it starts, so they must be set before
            // the intent is launched.
            HourAddActivity.editHour = true;
            HourAddActivity.hour = HourNotSyncedData.GetHour(hlAdapter.hours[position].id);

            var intent = new Intent(ownerActivity, typeof(HourAddActivity));
            StartActivityForResult(intent, Droid.RequestCode.Update);

            ownerActivity.OverridePendingTransition(Resource.Animation.slide_in_up, Resource.Animation.slide_out_up);
        }

        /// <summary>
        /// Reads the row id and result kind from the extras, both defaulting to -1, then loads that
        /// hour. Add and Update return a recomputed total from the adapter. Delete recounts the
        /// total from the adapter and offers undo.
        /// </summary>
        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            int id = data.GetIntExtra("id", -1);
            int activityResult = data.GetIntExtra(Droid.ActivityResult.name, -1);

            HoursNotSynced hour = HourNotSyncedData.GetHour(id);

            if (activityResult == Droid.ActivityResult.Add)
            {
                numberOfHoursTotal = hlAdapter.InsertItem(id, numberOfHoursTotal, hour, dateFrom, dateTo);
                UpdateTotalHoursText();
                UpdateCanSync();
                ownerActivity.UpdateUploadCounter(false);
                AlertHelper.ShowInfomessage(ownerActivity, Resource.String.ss_hours_added_head, Resource.String.ss_hours_added_body, Messagecodes.DeleteRowRecyclerView);
            }
            else if (activityResult == Droid.ActivityResult.Update)
            {
                numberOfHoursTotal = hlAdapter.UpdateItem(id, hour, dateFrom, dateTo);
                UpdateTotalHoursText();
            }
            else if (activityResult == Droid.ActivityResult.Delete)
            {
                hlAdapter.RemoveItem(id);
                numberOfHoursTotal = hlAdapter.NumberOfTotalHours();
                UpdateTotalHoursText();
                UpdateCanSync();
                ownerActivity.UpdateUploadCounter(false);
                ShowUndoSnackbar(id);
            }
        }

        private void UpdateTotalHoursText()
        {
           
            // A total of exactly 0 hides the label; any other value shows it in brackets, for
            // example 7.5 gives "(7.5)".
            if (numberOfHoursTotal.Equals(0))
            {
                tvTotalHours.Visibility = ViewStates.Gone;
            }
            else
            {
                tvTotalHours.Text = "(" + numberOfHoursTotal.ToString() + ")";
                tvTotalHours.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Called from a swipe. The hour is stored with SetTempHour before it is deleted so
        /// UndoClick can bring it back. The total is reduced before the row is removed from the
        /// database and the adapter.
        /// </summary>
        public void DeleteHour(int position)
        {
            int itemId = hlAdapter.hours[position].id;

            HoursNotSynced hour = HourNotSyncedData.GetHour(itemId);

            HourNotSyncedData.SetTempHour(hour);

            numberOfHoursTotal -= hour.Hours;
            UpdateTotalHoursText();

            Data.Common.Delete<HoursNotSynced>(hour);
            hlAdapter.RemoveItemAt(position);

            UpdateCanSync();
            ownerActivity.UpdateUploadCounter(false);
            ShowUndoSnackbar(itemId);
        }

        /// <summary>
        /// Shows the pending count and the filled icon when unsynced hours exist; otherwise it
        /// shows the outline icon and hides the badge. It does nothing before the options menu
        /// exists.
        /// </summary>
        private void UpdateCanSync()
        {
            if (menu_sync != null)
            {
                int nonSyncedItemsCount = HourNotSyncedData.GetNonSyncedHoursCount();

                if (nonSyncedItemsCount > 0)
                {
                    ownerActivity.SetNonSyncedItems(nonSyncedItemsCount);
                    ownerActivity.SetNonSyncedItemsVisibility(ViewStates.Visible);
                    menu_sync.SetIcon(Resource.Drawable.ic_cloud_upload_white_24dp);
                }
                else
                {
                    ownerActivity.SetNonSyncedItems(0);
                    ownerActivity.SetNonSyncedItemsVisibility(ViewStates.Gone);
                    menu_sync.SetIcon(Resource.Drawable.ic_cloud_upload_white_24dp_outline);
                }
            }
        }

        /// <summary>
        /// Checks, in order, for a running upload, nothing to upload, no connection and an
        /// unreachable API. The first failing check shows a snackbar and returns. Only when all
        /// pass is the OK/Cancel dialog shown, whose OK runs UploadHoursClick.
        /// </summary>
        private void UploadHours()
        {
            NetworkState networkState = new NetworkState();

            if (UploadService.isRunning)
            {
                Snackbar.Make(parentView, Resource.String.ss_custom_uploadAgain, Snackbar.LengthShort).SetAction(Resource.String.ss_custom_undo_what_ok, (v) => SnackbarClick(v)).Show();
                return;
            }

            if (HourNotSyncedData.GetNonSyncedHoursCount() == 0)
            {
                Snackbar.Make(parentView, Resource.String.upload_hours_no_items, Snackbar.LengthShort).SetAction(Resource.String.ss_custom_undo_what_ok, (v) => SnackbarClick(v)).Show();
                return;
            }

            if (networkState.IsNotConnected(ownerActivity, Context.ConnectivityService))
            {
                Snackbar.Make(parentView, Resource.String.ss_custom_not_reach, Snackbar.LengthShort).SetAction(Resource.String.ss_custom_undo_what_ok, (v) => SnackbarClick(v)).Show();
                return;
            }

            if (!networkState.IsAPIUp())
            {
                Snackbar.Make(parentView, Resource.String.ss_custom_api_unavailable, Snackbar.LengthShort).SetAction(Resource.String.ss_custom_undo_what_ok, (v) => SnackbarClick(v)).Show();
                return;
            }

            AlertHelper.OkCancelDialog(ownerActivity, Resource.String.ss_hours_head, Resource.String.upload_hours_body, UploadHoursClick);
        }

        /// <summary>
        /// Does nothing; the OK action only needs the snackbar to be dismissed.
        /// </summary>
        private void SnackbarClick(View v)
        {
        }

        /// <summary>
        /// Starts the hours upload through the activity and zeroes the total, then arms the timer
        /// so OnTimedEvent can reload the list once UploadService stops.
        /// </summary>
        private void UploadHoursClick(object sender, DialogClickEventArgs e)
        {
            ownerActivity.Upload(UploadCode.Hours);
            hlAdapter.NotifyDataSetChanged();
            ownerActivity.SetProgressbarVisibility(ViewStates.Visible);
            ownerActivity.SetNonSyncedItemsVisibility(ViewStates.Gone);
            numberOfHoursTotal = 0;

            Task.Run(() =>
            {
                timer.Elapsed += OnTimedEvent;
                timer.Enabled = true;
            });
        }

        /// <summary>
        /// The timer is disposed only if it is still enabled. Removing a handler that is no longer
        /// subscribed is a no-op for C# events, so unsubscribing fab.Click here as well as in
        /// OnDestroy is harmless.
        /// </summary>
        public override void OnDetach()
        {
            base.OnDetach();

            if (timer.Enabled)
            {
                timer.Elapsed -= OnTimedEvent;
                timer.Stop();
                timer.Enabled = false;
                timer.Dispose();
            }

            periodSelection.ItemSelected -= OnPeriodSelected;

            hlAdapter.ItemClick -= OnItemClick;
            swipeContainer.Refresh -= SwipeContainer_Refresh;
            fab.Click -= Fab_Click;
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so the list refresh is
        /// posted to the UI thread. It polls once a second until UploadService.isRunning is false,
        /// then unsubscribes and disables itself. Progress stays visible while HoursInSyncData
        /// still has items.
        /// </summary>
        private void OnTimedEvent(object sender, ElapsedEventArgs e)
        {
            if (!UploadService.isRunning)
            {
                timer.Elapsed -= OnTimedEvent;
                timer.Enabled = false;

                ownerActivity.RunOnUiThread(delegate
                {
                    this.PopulateHours();
                    this.UpdateCanSync();

                    if (!HoursInSyncData.HasItems())
                    {
                        ownerActivity.SetProgressbarVisibility(ViewStates.Gone);
                    }
                }
                );
            }
        }

        /// <summary>
        /// The captured id lets the undo action restore the stored hour.
        /// </summary>
        private void ShowUndoSnackbar(int id)
        {
            var snackbar = Snackbar.Make(parentView, Resource.String.hours_deleted, Snackbar.LengthLong);
            snackbar.SetAction(Resource.String.ss_undo, (v) => UndoClick(id));
            snackbar.Show();
        }

        /// <summary>
        /// Restores the hour stored by SetTempHour and reinserts it within the current range, then
        /// refreshes the total, badge and upload counter.
        /// </summary>
        private void UndoClick(int id)
        {
            HoursNotSynced item = HourNotSyncedData.ReverseTempHour(id);
            numberOfHoursTotal = hlAdapter.InsertItem(item.id, numberOfHoursTotal, item, dateFrom, dateTo);
            UpdateTotalHoursText();          
            UpdateCanSync();
            ownerActivity.UpdateUploadCounter(true);
        }
    }

    /// <summary>
    /// Swipe callback for the hours list. Only unlocked rows can be swiped, and any swipe deletes
    /// the row through the owning fragment.
    /// </summary>
    public class HourItemTouchHelper : ItemTouchHelper.Callback
    {
        HourListAdapter adapter;
        readonly HoursFragment owner;

        public HourItemTouchHelper(HourListAdapter adapter, HoursFragment owner)
        {
            this.adapter = adapter;
            this.owner = owner;
        }

        /// <summary>
        /// Locked (synced) rows and null rows get no movement. A position outside the list, such as
        /// RecyclerView's -1 for no position, is caught and also returns 0.
        /// </summary>
        public override int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
        {
            try
            {
                var item = adapter.hours[viewHolder.AdapterPosition];
                if (item == null || item.IsLocked)
                {
                    return 0;
                }
                else
                {
                    const int dragFlags = ItemTouchHelper.Up | ItemTouchHelper.Down;
                    const int swipeFlags = ItemTouchHelper.Start | ItemTouchHelper.End;

                    return (ItemTouchHelper.Callback.MakeMovementFlags(dragFlags, swipeFlags));
                }
            }
            catch (System.ArgumentOutOfRangeException)
            {
                return 0;
            }
        }

        /// <summary>
        /// Dragging is allowed by the flags but every move is refused, so rows keep their sorted
        /// order.
        /// </summary>
        public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target)
        {
            return false;
        }

        /// <summary>
        /// Swiping in either direction deletes the row.
        /// </summary>
        public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
        {
            owner.DeleteHour(viewHolder.AdapterPosition);
        }
    }
}
