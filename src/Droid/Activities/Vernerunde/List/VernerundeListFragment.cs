/*
 * Shows the vernerunder of the period chosen in a spinner inside MainMenuActivity, and asks
 * SyncHelper to fetch rounds from the server when the view is created. The shared floating button
 * offers the vernerundemaler as a single-choice dialog and opens VernerundeRegisterActivity.
 * Results from that activity come back by Id through OnActivityResult and are applied to the
 * adapter. A swipe removes only the row; the stored round is deleted later by the undo snackbar's
 * callback. The upload menu item starts an upload through the activity, and a one-second timer
 * then polls UploadService.isRunning to reload the list when the upload ends. The chosen period
 * and the chosen template row are static, so they outlive a single fragment instance.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Timers;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Views;
using Android.Widget;
using SysaVia.Data;
using SysaVia.Droid.Activities.MainMenu;
using SysaVia.Droid.Activities.Vernerunde.Register;
using SysaVia.Droid.Helpers;
using SysaVia.Droid.Services;
using SysaVia.Model;

namespace SysaVia.Droid.Activities.Vernerunde.List
{
    public class VernerundeListFragment : Fragment
    {
        MainMenuActivity ownerActivity;
        AppCompatSpinner periodSelection;
        FloatingActionButton fab;
        VernerundeListAdapter vernerundeListAdapter;
        LinearLayout rootView;
        SnackbarVernerundeListCallback undoSnackbarCallback;
        /// <summary>
        /// Ticks every 1000 ms, but only after an upload is confirmed in UploadVernerunderClick; it
        /// is stopped in OnTimedEvent or OnDetach.
        /// </summary>
        readonly Timer timer = new Timer(1000);
        /// <summary>
        /// Static, so a recreated fragment restores the last spinner position and builds its
        /// adapter for that same period.
        /// </summary>
        static int selectedPeriod;
        static int selectedVernerundemalPosition;
        /// <summary>
        /// Stays null until OnCreateOptionsMenu runs; until then UpdateCanSync does nothing.
        /// </summary>
        IMenuItem menu_sync;

        public override void OnAttach(Android.Content.Context context)
        {
            base.OnAttach(context);
            // The cast throws if the fragment is attached to any other kind of activity, so this
            // fragment can only live in MainMenuActivity.
            ownerActivity = (MainMenuActivity)context;
        }

        /// <summary>
        /// The order matters: the controls and the adapter must exist before the saved period is
        /// restored and the handlers are attached, and the sync starts last so that its callback
        /// finds the adapter ready.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.activity_vernerunder_list, container, false);
            ownerActivity.SetToolbarTitle(Resources.GetString(Resource.String.Vernerunder));
            ownerActivity.SetProgressbarVisibility(ViewStates.Gone);
            ownerActivity.SetNonSyncedItemsVisibility(ViewStates.Gone);
            HasOptionsMenu = true;
            AssignControls(view);
            periodSelection.SetSelection(selectedPeriod);
            AssignEvents();
            PerformSyncVernerunde();
            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // The callback of the latest undo snackbar; each delete puts a new one here.
            undoSnackbarCallback = new SnackbarVernerundeListCallback(this);
        }

        /// <summary>
        /// When offline nothing starts and the progress bar stays hidden. The list then shows only
        /// what the adapter loaded locally.
        /// </summary>
        void PerformSyncVernerunde()
        {
            NetworkState status = new NetworkState();
            if (status.IsOnline(ownerActivity, Android.Content.Context.ConnectivityService))
            {
                ownerActivity.SetProgressbarVisibility(ViewStates.Visible);
                var syncHelper = new SyncHelper();
                // The callback may come back off the UI thread, which is why
                // DoneSyncingVernerunder moves its UI work through RunOnUiThread.
                syncHelper.SyncVernerunderCallback += DoneSyncingVernerunder;
                syncHelper.SyncVernerunder();
            }
        }

        /// <summary>
        /// After the rounds arrive, a template sync is also started when online, with no callback
        /// attached here. The received rounds are then added to the adapter, which sorts each one
        /// into place by date.
        /// </summary>
        void DoneSyncingVernerunder(List<VernerundeCombined> vernerunder)
        {
            NetworkState status = new NetworkState();
            if (status.IsOnline(ownerActivity, Android.Content.Context.ConnectivityService))
            {
                var syncHelper = new SyncHelper();
                syncHelper.SyncVernerundemaler(false);
            }

            // Once the fragment is left (Activity is null) there is no list to add to.
            Activity?.RunOnUiThread(() =>
            {
                if (!UploadService.isRunning)
                {
                    // The progress bar is left visible while an upload is running, since the
                    // upload polling hides it when it finishes.
                    ownerActivity.SetProgressbarVisibility(ViewStates.Gone);
                }
                vernerundeListAdapter.InsertItems(vernerunder);
            });
        }

        void AssignControls(View view)
        {
            periodSelection = view.FindViewById<AppCompatSpinner>(Resource.Id.spinner_period);
            // The button belongs to the activity and is shared with other screens. It is looked up
            // there and shown here.
            fab = ownerActivity.FindViewById<FloatingActionButton>(Resource.Id.fab);
            fab.Show();

            // Create an ArrayAdapter using the string array and a default spinner layout
            ArrayAdapter adapter = ArrayAdapter.CreateFromResource(ownerActivity,
                    Resource.Array.period_array, Android.Resource.Layout.SimpleSpinnerItem);
            // Specify the layout to use when the list of choices appears
            adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            // Apply the adapter to the spinner
            periodSelection.Adapter = adapter;

            RecyclerView recyclerView = (RecyclerView)view.FindViewById(Resource.Id.vernerundeList);
            recyclerView.SetLayoutManager(new LinearLayoutManager(ownerActivity));
            // The adapter loads its data in its constructor, using the static period restored
            // above.
            vernerundeListAdapter = new VernerundeListAdapter(selectedPeriod);
            recyclerView.SetAdapter(vernerundeListAdapter);
            recyclerView.AddOnScrollListener(new ScrollListener(fab));
            adapter.NotifyDataSetChanged();

            rootView = view.FindViewById<LinearLayout>(Resource.Id.list_vernerunder_snackbar);
            // Turns the button back to zero rotation. For example, a rotation of 45 is animated by
            // -45.
            if (fab.Rotation > 0)
            {
                fab.Animate().RotationBy(-fab.Rotation);
            }

            // Swipes are routed to Delete through the touch helper, which is given both the
            // adapter and this fragment.
            ItemTouchHelper itemTouchHelper = new ItemTouchHelper(new VernerundeListItemTouchHelper(vernerundeListAdapter, this));
            itemTouchHelper.AttachToRecyclerView(recyclerView);
        }

        /// <summary>
        /// Each handler attached here is detached in OnDetach.
        /// </summary>
        void AssignEvents()
        {
            periodSelection.ItemSelected += PeriodSelection_ItemSelected;
            vernerundeListAdapter.ItemClick += VernerundeListAdapter_ItemClick;
            fab.Click += Fab_Click;
        }

        /// <summary>
        /// When online, the templates are synced first and DoneSyncMaler runs as the callback. When
        /// offline, DoneSyncMaler runs at once on the templates already stored.
        /// </summary>
        void Fab_Click(object sender, EventArgs e)
        {
            NetworkState status = new NetworkState();
            if (status.IsOnline(ownerActivity, Android.Content.Context.ConnectivityService))
            {
                // The button stays disabled until DoneSyncMaler runs or the list is left, so
                // repeated taps cannot start parallel template syncs.
                fab.Enabled = false;
                ownerActivity.SetProgressbarVisibility(ViewStates.Visible);
                var syncHelper = new SyncHelper();
                syncHelper.SyncProjectsCallback += DoneSyncMaler;
                syncHelper.SyncVernerundemaler(true);
            }
            else
            {
                DoneSyncMaler();
            }
        }

        /// <summary>
        /// The spinner position is used directly as the TimePeriods value, and the list is reloaded
        /// and fully redrawn for that period.
        /// </summary>
        void PeriodSelection_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            selectedPeriod = e.Position;
            periodSelection.SetSelection(e.Position);
            vernerundeListAdapter.InitList(e.Position);
            vernerundeListAdapter.NotifyDataSetChanged();
        }

        void DoneSyncMaler()
        {
            // Runs on the UI thread because DoneSyncMaler can be called from the sync callback;
            // once the list is left (Activity is null) there is no dialog to show.
            Activity?.RunOnUiThread(() =>
            {
                fab.Enabled = true;
                var maler = VernerundemalData.GetMalerList();
                ownerActivity.SetProgressbarVisibility(ViewStates.Gone);
                // No templates gives a short snackbar instead of the dialog.
                if (maler.Item1.Count > 0)
                {
                    AlertDialog.Builder builder = new AlertDialog.Builder(Activity, Resource.Style.AlertDialogStyle);
                    // Item1 holds the names shown and Item2 the ids at the same indexes; the
                    // stored selection is reused as the preselected row, or the first row if the
                    // list has shrunk below it.
                    if (selectedVernerundemalPosition >= maler.Item1.Count)
                        selectedVernerundemalPosition = 0;
                    // The choice is saved as soon as a row is tapped, even if the dialog is then
                    // cancelled, so the next dialog preselects it.
                    builder.SetSingleChoiceItems(maler.Item1.ToArray(), selectedVernerundemalPosition, (sender, e) =>
                    {
                        selectedVernerundemalPosition = e.Which;
                    });
                    builder.SetCancelable(true);
                    builder.SetNegativeButton(Resource.String.Cancel, (sender, e) =>
                    {
                        ((AlertDialog)sender).Dismiss();
                    });
                    builder.SetPositiveButton("Ok", (sender, e) =>
                    {
                        // Opens the register screen with the template id found at the chosen row
                        // in Item2.
                        StartActivityRegisterVernerundeNew(maler.Item2[selectedVernerundemalPosition]);
                        ((AlertDialog)sender).Dismiss();
                    });
                    builder.SetTitle(Resource.String.Velg_maler_for_registering);
                    builder.Show();
                }
                else
                {
                    Snackbar snackbar = Snackbar.Make(rootView, Resource.String.No_vernerundemaler, Snackbar.LengthShort)
                    .SetAction(Resource.String.Hide, (obj) =>
                    {
                        //dismiss the snackbar
                    });
                    snackbar.Show();
                }
            });
        }

        /// <summary>
        /// The register screen takes its input from static fields, which must be set before it
        /// starts. Here malId carries the tapped round's Id, and EditVernerunde is true.
        /// </summary>
        void VernerundeListAdapter_ItemClick(object sender, int position)
        {
            VernerundeRegisterActivity.EditVernerunde = true;
            VernerundeRegisterActivity.malId = vernerundeListAdapter.GetId(position);
            StartActivityForResult(new Android.Content.Intent(Activity, typeof(VernerundeRegisterActivity)), RequestCode.Update);
            Activity.OverridePendingTransition(Resource.Animation.right_to_left_enter, Resource.Animation.left_to_right_exit);
        }

        /// <summary>
        /// For a new round, malId carries the template id, EditVernerunde is false, and the result
        /// comes back under RequestCode.Add.
        /// </summary>
        void StartActivityRegisterVernerundeNew(int malId)
        {
            VernerundeRegisterActivity.malId = malId;
            VernerundeRegisterActivity.EditVernerunde = false;
            StartActivityForResult(new Android.Content.Intent(Activity, typeof(VernerundeRegisterActivity)), RequestCode.Add);
            Activity.OverridePendingTransition(Resource.Animation.right_to_left_enter, Resource.Animation.left_to_right_exit);
        }

        /// <summary>
        /// With no result data nothing happens, not even a sync-state refresh. A missing "id" extra
        /// reads as -1.
        /// </summary>
        public override void OnActivityResult(int requestCode, int resultCode, Android.Content.Intent data)
        {
            if (data != null)
            {
                int? vernerundeId = data.GetIntExtra("id", -1);
                if (vernerundeId != null)
                {
                    var vernerunde = VernerundeData.GetCombinedVernerundeLocal((int)vernerundeId);

                    // Add with Ok inserts the new row. Update with Ok refreshes the row's texts.
                    // Update with Canceled removes the row by Id. Any other combination changes no
                    // row, but the sync state is still refreshed.
                    if (requestCode == RequestCode.Add && resultCode == (int)Android.App.Result.Ok)
                    {
                        vernerundeListAdapter.InsertItem(vernerunde);
                    }
                    else if (requestCode == RequestCode.Update && resultCode == (int)Android.App.Result.Ok)
                    {
                        vernerundeListAdapter.UpdateItem(vernerunde);
                    }
                    else if (requestCode == RequestCode.Update && resultCode == (int)Android.App.Result.Canceled)
                    {
                        vernerundeListAdapter.RemoveItem((int)vernerundeId);
                    }
                    UpdateCanSync();
                }
            }
        }

        /// <summary>
        /// The sync item is taken from the activity, not from the menu passed in here, and its icon
        /// is set at once from the unsynced count.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.sync, menu);
            menu_sync = ownerActivity.GetMenuItem(Resource.Id.uploadVernerunde);
            UpdateCanSync();
            base.OnCreateOptionsMenu(menu, inflater);
        }

        /// <summary>
        /// The check compares the selected item with the stored menu item, so any other item just
        /// falls through to the base handler.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item == menu_sync)
            {
                UploadVernerunder();
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// The checks run in order and the first one that matches shows its snackbar: an upload
        /// already running, nothing to upload, no connection, API down. The confirmation dialog
        /// appears only when none of them match.
        /// </summary>
        void UploadVernerunder()
        {
            NetworkState status = new NetworkState();
            if (UploadService.isRunning)
            {
                Snackbar.Make(rootView, Resource.String.Upload_is_running, Snackbar.LengthShort)
                    .SetAction(Resource.String.Hide, (sender) => { })
                    .Show();
            }
            else if (VernerundeData.GetNonSyncedVernerunderCount() == 0)
            {
                Snackbar.Make(rootView, Resource.String.No_items_to_upload, Snackbar.LengthShort)
                    .SetAction(Resource.String.Hide, (sender) => { })
                    .Show();
            }
            else if (status.IsNotConnected(ownerActivity, Android.Content.Context.ConnectivityService))
            {
                Snackbar.Make(rootView, Resource.String.Not_connected, Snackbar.LengthShort)
                    .SetAction(Resource.String.Hide, (sender) => { })
                    .Show();
            }
            else if (!status.IsAPIUp())
            {
                Snackbar.Make(rootView, Resource.String.API_is_down, Snackbar.LengthShort)
                    .SetAction(Resource.String.Hide, (sender) => { })
                    .Show();
            }
            else
            {
                AlertHelper.OkCancelDialog(ownerActivity, Resource.String.Synchronize_data, Resource.String.Do_you_want_to_synchronize_your_data_now, UploadVernerunderClick, null);
            }
        }

        /// <summary>
        /// After the activity starts the upload, the list is reloaded at once, and the timer is
        /// started so the list is reloaded again once UploadService.isRunning turns false.
        /// </summary>
        void UploadVernerunderClick(object sender, Android.Content.DialogClickEventArgs e)
        {
            ownerActivity.Upload(UploadCode.Vernerunde);
            vernerundeListAdapter.InitList(selectedPeriod);
            vernerundeListAdapter.NotifyDataSetChanged();
            ownerActivity.SetProgressbarVisibility(ViewStates.Visible);
            ownerActivity.SetNonSyncedItemsVisibility(ViewStates.Gone);
            Task.Run(() =>
            {
                timer.Elapsed += OnTimedEvent;
                timer.Enabled = true;
            });
        }

        /// <summary>
        /// For example, 3 unsynced rounds set the activity counter to 3, show it, and turn the icon
        /// red; 0 hides the counter and turns the icon white.
        /// </summary>
        public void UpdateCanSync()
        {
            if (menu_sync != null)
            {
                var nonSyncedChecklists = VernerundeData.GetNonSyncedVernerunderCount();
                if (nonSyncedChecklists > 0)
                {
                    ownerActivity.SetNonSyncedItems(nonSyncedChecklists);
                    ownerActivity.SetNonSyncedItemsVisibility(ViewStates.Visible);
                    menu_sync.SetIcon(Resource.Drawable.cloud_upload_red);
                }
                else
                {
                    ownerActivity.SetNonSyncedItems(0);
                    ownerActivity.SetNonSyncedItemsVisibility(ViewStates.Gone);
                    menu_sync.SetIcon(Resource.Drawable.cloud_upload_white);
                }
            }
        }

        /// <summary>
        /// The timer is only torn down if it is running. The handlers are detached so the shared
        /// button, spinner and adapter no longer call into a detached fragment.
        /// </summary>
        public override void OnDetach()
        {
            base.OnDetach();
            if (timer.Enabled)
            {
                //Event elapsed
                timer.Elapsed -= OnTimedEvent;
                //Timer stop
                timer.Stop();
                //Timer disable
                timer.Enabled = false;
                timer.Dispose();
            }
            fab.Click -= Fab_Click;
            // The button is shared with the other screens; a template sync still running must
            // not leave it disabled.
            fab.Enabled = true;
            periodSelection.ItemSelected -= PeriodSelection_ItemSelected;
            vernerundeListAdapter.ItemClick -= VernerundeListAdapter_ItemClick;
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so the list and the progress
        /// bar are updated through RunOnUiThread. Each tick while the upload is still running does
        /// nothing.
        /// </summary>
        void OnTimedEvent(System.Object sender, ElapsedEventArgs e)
        {
            if (!UploadService.isRunning)
            {
                timer.Elapsed -= OnTimedEvent;
                timer.Enabled = false;
                ownerActivity.RunOnUiThread(() =>
                {
                    vernerundeListAdapter.InitList(selectedPeriod);
                    vernerundeListAdapter.NotifyDataSetChanged();
                    UpdateCanSync();
                    ownerActivity.SetProgressbarVisibility(ViewStates.Gone);
                });
            }
        }

        /// <summary>
        /// Only the row is removed and the counter lowered by one. The stored round stays until the
        /// undo snackbar is dismissed without undo, when its callback deletes it.
        /// </summary>
        public void Delete(int position)
        {
            var vernerunde = vernerundeListAdapter.GetItem(position);
            vernerundeListAdapter.RemoveItem(vernerunde.Id);
            UpdateCanSync();
            ownerActivity.UpdateUploadCounter(false);
            ShowUndoSnackbar(vernerunde);
        }

        void ShowUndoSnackbar(VernerundeCombined vernerunde)
        {
            // The undo is offered for the long duration, unless the user acts or another snackbar
            // replaces it first.
            Snackbar snackbar = Snackbar.Make(rootView, Resource.String.Vernerunde_deleted, Snackbar.LengthLong);
            // The lambda keeps this delete's round and snackbar, so undo restores exactly this
            // row.
            snackbar.SetAction(Resource.String.Undo, (v) =>
                {
                    UndoClick(vernerunde, snackbar);
                });
            // Each delete gets a callback of its own, so a new delete before the previous snackbar
            // closes leaves the pending id of that one as it is.
            undoSnackbarCallback = new SnackbarVernerundeListCallback(this) { Id = vernerunde.Id };
            snackbar.AddCallback(undoSnackbarCallback);
            snackbar.Show();
        }

        /// <summary>
        /// The callback is removed before the snackbar closes, so OnDismissed does not delete the
        /// stored round. The row goes back in at its date position, and the counter is raised
        /// again.
        /// </summary>
        void UndoClick(VernerundeCombined vernerunde, Snackbar snackbar)
        {
            snackbar.RemoveCallback(undoSnackbarCallback);
            vernerundeListAdapter.InsertItem(vernerunde);
            UpdateCanSync();
            ownerActivity.UpdateUploadCounter(true);
        }
    }
}
