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
using SysaVia.Droid.Activities.MainMenu;
using SysaVia.Droid.Activities.Note;
using SysaVia.Droid.Fragments.RecyclerViews;
using SysaVia.Droid.Helpers;
using SysaVia.Droid.Services;
using SysaVia.Model;
using Environment = Android.OS.Environment;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;


namespace SysaVia.Droid.Fragments
{
    /// <summary>
    /// Fragment that lists the user's notes for the period chosen in the spinner, mixing local
    /// unsynced notes with locked synced ones, and starts project and note sync when online.
    /// </summary>
    public class NoteListFragment : Android.Support.V4.App.Fragment
    {
        RecyclerView mRecyclerView;
        RecyclerView.LayoutManager mLayoutManager;
        NoteListAdapter mAdapter;
        SwipeRefreshLayout swipeContainer;
        LinearLayout parentView;
        DateTime dateFrom;
        DateTime dateTo;
        IMenuItem menu_sync;

        FloatingActionButton fab;
        AppCompatSpinner periodSelection;

        MainMenuActivity ownerActivity;
        /// <summary>
        /// Created once per fragment instance and polled after an upload starts; see OnTimedEvent
        /// for how it stops.
        /// </summary>
        System.Timers.Timer timer = new System.Timers.Timer();

        /// <summary>
        /// Static so the chosen period survives the fragment being recreated. The dated periods map
        /// to the cases in SetDateToAndFrom, and ALL means all unsynced notes with no date filter.
        /// </summary>
        public static int chosenPeriod = TimePeriods.CURRENTWEEK;

        #region Lifecycle events

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            // The cast throws if the fragment is hosted by any activity other than
            // MainMenuActivity, so this fragment only works inside it.
            ownerActivity = (MainMenuActivity)context;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_note_list, container, false);

            ownerActivity.SetToolbarTitle(Resources.GetString(Resource.String.str_No_Title_Notes));
            ownerActivity.SetProgressbarVisibility(ViewStates.Gone);
            ownerActivity.SetNonSyncedItemsVisibility(ViewStates.Gone);
            HasOptionsMenu = true;

            AssignControls(view);

            // Restore the spinner before AssignEvents so that setting it does not run
            // OnPeriodSelected through a handler that is not yet attached.
            periodSelection.SetSelection(chosenPeriod);

            AssignEvents();
            // The dates must be set before PopulateNotes, which reads dateFrom and dateTo for
            // every period except ALL.
            SetDateToAndFrom();
            PopulateNotes();

            NetworkState netState = new NetworkState();

            // Sync runs as a callback chain: check projects, sync projects if needed, check notes,
            // then sync notes if needed. Each step starts the next one from its callback.
            if (netState.IsOnline(ownerActivity, Android.Content.Context.ConnectivityService))
            {
                SyncHelper helper = new SyncHelper();
                helper.ShouldSyncProjectsCallback += DoneCheckingProjects;
                helper.ShouldSyncProjects();

                // Show progress at once if an earlier upload is still pending or running,
                // independent of the sync chain.
                if (NotesInSyncData.HasItems() || UploadService.isRunning)
                {
                    ownerActivity.SetProgressbarVisibility(ViewStates.Visible);
                }
            }
            else
            {
                // Offline, swipe-to-refresh is switched off for the life of this view. It is not
                // turned back on if the device later comes online.
                swipeContainer.Enabled = false;
            }

            return view;
        }

        #endregion Lifecycle events


        #region Sync events

        /// <summary>
        /// First event in a list of events for syncing data before the intended one
        /// If there are data in sync we display the progressbar and run the needed events
        /// else we continue with checking the notes
        /// </summary>
        /// <param name="sync">Wether or not there are data in the sync tables</param>
        private void DoneCheckingProjects(bool sync)
        {
            if (sync)
            {
                // Callbacks may arrive off the UI thread, so every view change in this chain is
                // posted with RunOnUiThread.
                ownerActivity.RunOnUiThread(() =>
                {
                    ownerActivity.SetProgressbarVisibility(ViewStates.Visible);
                });
                PerformSyncProjects();
            }
            else
            {
                // With nothing to sync for projects, go straight on to the notes check so the
                // chain always ends in DoneCheckingNotes.
                DoneSyncProjects();
            }
        }

        /// <summary>
        /// Create a new syncHelper and start the needed events for performing a sync of projects
        /// </summary>
        private void PerformSyncProjects()
        {
            SyncHelper helper = new SyncHelper();
            helper.SyncProjectsCallback += DoneSyncProjects;
            helper.SyncProjects2();
        }

        /// <summary>
        /// After syncing projects we now want to sync the notelists
        /// </summary>
        private void DoneSyncProjects()
        {
            SyncHelper helper = new SyncHelper();
            helper.ShouldSyncNotesCallback += DoneCheckingNotes;
            helper.ShouldSyncNotes();
        }

        /// <summary>
        /// Second event in a list of events for syncing data before the intended one
        /// If there are data in sync we display the progressbar and run the needed events
        /// else we hide the progressbar
        /// </summary>
        /// <param name="sync">Wether or not there are data in the notelist sync tables</param>
        private void DoneCheckingNotes(bool sync)
        {
            if (sync)
            {
                ownerActivity.RunOnUiThread(() =>
                {
                    ownerActivity.SetProgressbarVisibility(ViewStates.Visible);
                });
                PerformSyncNotes();
            }
            else
            {
                ownerActivity.RunOnUiThread(() =>
                {
                    // This is the end of the chain when no note sync is needed. DoneSyncNotes
                    // hides the progress bar on the other path.
                    ownerActivity.SetProgressbarVisibility(ViewStates.Gone);
                });
            }
        }

        /// <summary>
        /// Last event in a list of events, we perform an actual sync here
        /// </summary>
        private void PerformSyncNotes()
        {
            SyncHelper helper = new SyncHelper();
            helper.SyncNotesCallback += DoneSyncNotes;
            helper.SyncNotes2();
        }

        /// <summary>
        /// Done syncing, now we repopulate the list
        /// </summary>
        private void DoneSyncNotes()
        {
            ownerActivity.RunOnUiThread(() =>
            {
                PopulateNotes();
                ownerActivity.SetProgressbarVisibility(ViewStates.Gone);
            });
        }

        #endregion Sync events


        #region Event handlers

        /// <summary>
        /// Eventhandler for when the swipe to refresh is used
        /// Syncs notes and projects if online and repopulates the lists
        /// </summary>
        /// <param name="sender">The object the event is placed on</param>
        /// <param name="e">Event arguments</param>
        private async void SwipeContainer_Refresh(object sender, EventArgs e)
        {
            NetworkState netState = new NetworkState();

            if (netState.IsOnline(ownerActivity, Android.Content.Context.ConnectivityService))
            {
                // Projects are synced before notes, presumably so that notes can find their
                // projects.
                await SyncHelper.SyncProjects(false);
                await SyncHelper.SyncNotes(false);

                PopulateNotes();
            }

            // Reset the spinner in every case, including offline, or it would keep spinning.
            swipeContainer.Refreshing = false;
        }

        public override void OnDestroy()
        {
            base.OnDestroy(); // Unassign The Events.

            fab.Click -= Fab_Click;
        }

        /// <summary>
        /// Eventhandler for when the fab is clicked
        /// Starts a NoteAddActivity
        /// </summary>
        /// <param name="sender">The object the event is placed on</param>
        /// <param name="e">Event arguments</param>
        private void Fab_Click(object sender, EventArgs e)
        {
            // A new note gets a database row before the editor opens, because the editor needs its
            // local "_id". If the editor is left without saving, that row still exists.
            var note = new NoteNotSynced
            {
                Created = DateTime.Now,
                Modified = DateTime.Now,
                ServerUserId = UserData.ServerUserId()
            };

            Common.Insert(note);                                  // Minimum insert - We need an "_id"

            NoteAddActivity.editNote = false;
            NoteAddActivity.Note = note;

            // The result comes back in OnActivityResult, which updates the list by the "id" extra.
            StartActivityForResult(new Intent(ownerActivity, typeof(NoteAddActivity)), RequestCode.Add);
            ownerActivity.OverridePendingTransition(Resource.Animation.slideintop, Resource.Animation.slideouttop);
        }

        #endregion Eventhandlers


        #region Events handling

        /// <summary>
        /// Assigns all the controls to this activity
        /// </summary>
        /// <param name="view">The inflated view of the fragment</param>
        private void AssignControls(View view)
        {
            //stuff for the period filter
            periodSelection = view.FindViewById<AppCompatSpinner>(Resource.Id.periodSelection);

            swipeContainer = view.FindViewById<SwipeRefreshLayout>(Resource.Id.swipeContainer);
            swipeContainer.SetColorSchemeResources(Resource.Color.swipeToRefresh);

            parentView = view.FindViewById<LinearLayout>(Resource.Id.projectList);
            //the recyclerview that goes with the list of notes
            mRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.my_recycler_view);
            mLayoutManager = new LinearLayoutManager(ownerActivity);
            mRecyclerView.SetLayoutManager(mLayoutManager);
            mAdapter = new NoteListAdapter(ownerActivity);
            mRecyclerView.SetAdapter(mAdapter);

            fab = ownerActivity.FindViewById<FloatingActionButton>(Resource.Id.fab);
            mRecyclerView.AddOnScrollListener(new ScrollListener(fab));
            fab.Show();

            // Undo any rotation left on the shared FAB from another screen, so it starts at 0
            // degrees.
            if (fab.Rotation > 0f)
            {
                fab.Animate().RotationBy(-fab.Rotation);
            }

            // Swipe-to-delete calls back into DeleteNote on this fragment.
            ItemTouchHelper itemTouchHelper = new ItemTouchHelper(new NoteItemTouchHelper(mAdapter, this));
            itemTouchHelper.AttachToRecyclerView(mRecyclerView);
        }

        /// <summary>
        /// Assigns all the events
        /// </summary>
        private void AssignEvents()
        {
            periodSelection.ItemSelected += OnPeriodSelected;
            mAdapter.ItemClick += OnItemClick;
            swipeContainer.Refresh += SwipeContainer_Refresh;
            fab.Click += Fab_Click;
        }

        /// <summary>
        /// Eventhandler activated after a period is selected
        /// <para>Saves the current position, updates the date filter and repopulates the list</para>
        /// </summary>
        /// <param name="sender">The object the event is placed on</param>
        /// <param name="e">Event arguments</param>
        private void OnPeriodSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            //We need to store the selected position, not the text.
            periodSelection.SetSelection(e.Position);
            chosenPeriod = e.Position;

            SetDateToAndFrom();
            PopulateNotes();
        }

        /// <summary>
        /// Sets dateFrom and dateTo with the values that corresponds to the dateSelection done by the user
        /// </summary>
        private void SetDateToAndFrom()
        {
            switch (chosenPeriod)
            {
                // Case values must match the order of entries in the period spinner. A value with
                // no case here, such as ALL, keeps the previous dates.
                case TimePeriods.CURRENTWEEK: // Current week
                    dateFrom = TimePeriods.getFirstDayOfWeek();
                    dateTo = TimePeriods.getLastDayOfWeek();
                    break;
                case TimePeriods.LASTWEEK: // Last week
                    dateFrom = TimePeriods.getFirstDayOfLastWeek();
                    dateTo = TimePeriods.getLastDayOfLastfWeek();
                    break;
                case TimePeriods.CURRENTMONTH: // This month
                    dateFrom = TimePeriods.getFirstDayOfMonth();
                    dateTo = TimePeriods.getLastDayOfMonth();
                    break;
                case TimePeriods.LASTMONTH: // Last month
                    dateFrom = TimePeriods.getFirstDayOfLastMonth();
                    dateTo = TimePeriods.getLastDayOfLastMonth();
                    break;
                case TimePeriods.NEXTMONTH: // Next month
                    dateFrom = TimePeriods.getFirstDayOfNextMonth();
                    dateTo = TimePeriods.getLastDayOfNextMonth();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Populates the list of notes with data from local database table
        /// </summary>
        private void PopulateNotes()
        {
            // The list is rebuilt from scratch on every call, so items inserted by hand are
            // replaced by what is in the database.
            mAdapter.notes.Clear();
            List<NoteNotSynced> notSyncedNotes = new List<NoteNotSynced>();

            if (chosenPeriod == TimePeriods.ALL)
            {
                // ALL lists only unsynced notes, with all dates included.
                notSyncedNotes = NoteData.GetNonSyncedNotes();
            }
            else
            {
                notSyncedNotes = NoteData.GetNonSyncedNotes(dateFrom, dateTo);
            }

            foreach (var note in notSyncedNotes)
            {
                // Unsynced notes keep their local _id and can be edited, swiped and deleted.
                var noteCombined = new NoteCombined
                {
                    Created = note.Created,
                    id = note._id,
                    IsLocked = false,
                    LocalProjectId = note.LocalProjectId,
                    Modified = note.Modified,
                    Title = note.Title
                };
                mAdapter.notes.Add(noteCombined);
            }

            // Synced notes are shown only for dated periods, never for ALL.
            if (chosenPeriod != TimePeriods.ALL)
            {
                var syncedNotes = NoteData.GetSyncedNotes(dateFrom, dateTo);
                foreach (var note in syncedNotes)
                {
                    var noteCombined = new NoteCombined()
                    {
                        Created = note.Created,
                        id = -1,
                        IsLocked = true,
                        LocalProjectId = note.LocalProjectID,
                        Modified = note.Modified,
                        Title = note.Title
                    };
                    mAdapter.notes.Add(noteCombined);
                }
            }

            // Sort after both sources are merged so that synced and unsynced notes interleave by
            // the adapter's order.
            mAdapter.SortList();
            mAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Eventhandler for when an item on the toolbar is selected
        /// Calls upload if the sync icon is clicked
        /// </summary>
        /// <param name="item">MenuItem that is selected</param>
        /// <returns>bool</returns>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item == menu_sync)
            {
                Upload();
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Eventhandler for when an item in the recyclerview is clicked
        /// Starts a NoteAddActivity with the Note clicked
        /// </summary>
        /// <param name="sender">The object the event is placed on</param>
        /// <param name="position">Position in the list of notes</param>
        private void OnItemClick(object sender, int position)
        {
            NoteAddActivity.editNote = true;
            // The note is looked up by the local id; for a locked note that id is -1.
            NoteAddActivity.Note = NoteData.GetNoteNotSynced(mAdapter.notes[position].id);

            ownerActivity.SetProgressbarVisibility(ViewStates.Visible);

            StartActivityForResult(new Intent(ownerActivity, typeof(NoteAddActivity)), RequestCode.Update);
            ownerActivity.OverridePendingTransition(Resource.Animation.slideintop, Resource.Animation.slideouttop);
        }

        #endregion Events handling


        #region ActivityResult

        /// <summary>
        /// Eventhandler for when an activity that this fragment started, returns
        /// </summary>
        /// <param name="requestCode">Code sent</param>
        /// <param name="resultCode">Result from the activity</param>
        /// <param name="data">Data sent back from the activity</param>
        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            // Hide the progress bar shown by OnItemClick before anything else, even when the
            // editor returns no data.
            ownerActivity.SetProgressbarVisibility(ViewStates.Gone);

            base.OnActivityResult(requestCode, resultCode, data);
            if (data != null)
            {
                // "id" falls back to -1 when the editor sends no id.
                int id = data.GetIntExtra("id", -1);
                NoteNotSynced note = NoteData.GetNoteNotSynced(id);

                var activityResultCode = data.GetIntExtra(ActivityResult.name, 0);
                if (activityResultCode == ActivityResult.Add) // A new note
                {
                    mAdapter.InsertItem(note);
                    AlertHelper.ShowInfomessage(ownerActivity, Resource.String.str_Info, Resource.String.str_New_Note_Created, Messagecodes.DeleteRowRecyclerView, null);

                    UpdateCanSync();
                    ownerActivity.UpdateUploadCounter(false);
                }
                else if (activityResultCode == ActivityResult.Update) // Updated note
                {
                    mAdapter.UpdateItem(note);
                }
                else if (activityResultCode == ActivityResult.Delete) // Deleted a note
                {
                    mAdapter.RemoveItem(id);
                    UpdateCanSync();
                    ownerActivity.UpdateUploadCounter(false);

                    // A deleted note can still be restored until the snackbar is dismissed.
                    ShowUndoSnackbar(id);
                }
            }
        }

        #endregion ActivityResult


        #region Deletion

        /// <summary>
        /// Initiate a deletion of a Note and update ui
        /// </summary>
        /// <param name="position">Position in listAdapter</param>
        public void DeleteNote(int position)
        {
            int id = mAdapter.notes[position].id;
            NoteNotSynced note = NoteData.GetNoteNotSynced(id);

            // The note is first copied to temp storage so that UndoClick can restore it with
            // ReverseTempNote, and only then deleted.
            NoteData.SetTempNote(note);
            NoteData.DeleteNote(note, false);

            // Remove by position, which must match the swiped row, before counts are refreshed.
            mAdapter.RemoveItemAt(position);

            UpdateCanSync();
            ownerActivity.UpdateUploadCounter(false);

            ShowUndoSnackbar(id);
        }

        #endregion Deletion


        #region menu stuff

        /// <summary>
        /// Creates the menu, in this case only one menu item
        /// <para>Finds the sync item to reuse it in the UpdateCanSync method</para>
        /// </summary>
        /// <param name="menu">Menu to inflate</param>
        /// <param name="inflater">Inflater for the menu</param>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.note_menu, menu);
            // The item is fetched from the activity, not from the menu argument. If it is null,
            // UpdateCanSync does nothing.
            menu_sync = ownerActivity.GetMenuItem(Resource.Id.action_note_sync);

            UpdateCanSync();

            base.OnCreateOptionsMenu(menu, inflater);
        }

        /// <summary>
        /// Method that updates the onscreen ui for the can sync notes
        /// </summary>
        private void UpdateCanSync()
        {
            // menu_sync is null until the options menu has been created, so calls made earlier do
            // not change the UI.
            if (menu_sync != null)
            {
                int count = NoteData.GetNonSyncedNotesCount();
                if (count > 0)
                {
                    ownerActivity.SetNonSyncedItems(count);
                    ownerActivity.SetNonSyncedItemsVisibility(ViewStates.Visible);
                    menu_sync.SetIcon(Resource.Drawable.ic_cloud_upload_white_24dp);
                }
                else
                {
                    ownerActivity.SetNonSyncedItems(0);
                    ownerActivity.SetNonSyncedItemsVisibility(ViewStates.Gone);
                    menu_sync.SetIcon(Resource.Drawable.ic_cloud_done_white_24dp);
                }
            }
        }

        #endregion menu


        #region Upload

        /// <summary>
        /// Method that handles uploading notes to the server
        /// Checks for internet connection and timeouts
        /// </summary>
        private void Upload()
        {
            NetworkState netState = new NetworkState();

            // Checks run in order: upload already running, nothing to upload, offline, then server
            // unreachable. Only when all pass is the user asked to confirm.
            if (UploadService.isRunning)
            {
                Snackbar.Make(parentView, Resource.String.str_upload_already_running, Snackbar.LengthShort)
                    .SetAction(Resource.String.str_Ok, (v) => SnackbarClick(v)).Show();
            }
            else if (NoteData.GetNonSyncedNotesCount() == 0)
            {
                Snackbar.Make(parentView, Resource.String.str_No_Items_To_Upload, Snackbar.LengthShort)
                    .SetAction(Resource.String.str_Ok, (v) => SnackbarClick(v)).Show();
            }
            else if (netState.IsNotConnected(ownerActivity, Android.Content.Context.ConnectivityService))
            {
                Snackbar.Make(parentView, Resource.String.str_offline, Snackbar.LengthShort)
                    .SetAction(Resource.String.str_Ok, (v) => SnackbarClick(v)).Show();
            }
            else if (!netState.IsAPIUp())
            {
                Snackbar.Make(parentView, Resource.String.str_server_timeout, Snackbar.LengthShort)
                    .SetAction(Resource.String.str_Ok, (v) => SnackbarClick(v)).Show();
            }
            else
            {
                AlertHelper.OkCancelDialog(ownerActivity, Resource.String.str_upload_items, 
                    Resource.String.str_confirm_upload_notes, PerformUpload);
            }
        }

        private void SnackbarClick(View v) { }

        /// <summary>
        /// Performs the actual upload, tells owner activity to start uploadService, updated adapter+ui and calls for refreshing items to display
        /// </summary>
        /// <param name="sender">The dialog that was clicked</param>
        /// <param name="e">Dialog click arguments</param>
        private void PerformUpload(object sender, DialogClickEventArgs e)
        {
            ownerActivity.Upload(UploadCode.Notes);
            mAdapter.NotifyDataSetChanged();
            ownerActivity.SetProgressbarVisibility(ViewStates.Visible);
            ownerActivity.SetNonSyncedItemsVisibility(ViewStates.Gone);

            // The timer keeps its default interval. Handlers are added on every upload, but
            // OnTimedEvent removes one when it finishes.
            Task.Run(() =>
            {
                timer.Elapsed += OnTimedEvent;
                timer.Enabled = true;
            });


        }

        public override void OnDetach()
        {
            // Cleanup here happens only while an upload poll is active. Once disposed, the timer
            // is not recreated for this fragment instance.
            if (timer.Enabled)
            {
                timer.Elapsed -= OnTimedEvent;
                timer.Stop();
                timer.Enabled = false;
                timer.Dispose();
            }

            periodSelection.ItemSelected -= OnPeriodSelected;
            mAdapter.ItemClick -= OnItemClick;
            swipeContainer.Refresh -= SwipeContainer_Refresh;
            fab.Click -= Fab_Click;
            base.OnDetach();
        }

        /// <summary>
        /// Timer that is used for checking if the upload is done
        /// </summary>
        /// <param name="sender">Object sending</param>
        /// <param name="e">Arguments</param>
        private void OnTimedEvent(Object sender, ElapsedEventArgs e)
        {
            // Polls until the upload service reports it has stopped, then unhooks itself and
            // refreshes the list and the counters on the UI thread.
            if (!UploadService.isRunning)
            {
                timer.Elapsed -= OnTimedEvent;
                timer.Enabled = false;

                ownerActivity.RunOnUiThread(() =>
                {
                    PopulateNotes();
                    UpdateCanSync();
                    ownerActivity.SetProgressbarVisibility(ViewStates.Gone);
                });
            }
        }

        #endregion Upload


        #region Custom snackbar

        /// <summary>
        /// Shows a snackbar with the option to undo the removal
        /// </summary>
        /// <param name="id">Id of the note</param>
        private void ShowUndoSnackbar(int id)
        {
            Snackbar snackbar = Snackbar.Make(parentView, Resource.String.str_Note_Removed, Snackbar.LengthLong);
            snackbar.SetAction(Resource.String.str_Undo, delegate (View v)
            {
                UndoClick(id);
            });
            // When the snackbar is dismissed, the temp copy is purged, so undo works only while
            // the snackbar is visible.
            snackbar.AddCallback(new SnackbarNoteCallback(id));
            snackbar.Show();
        }

        /// <summary>
        /// Eventhandler for when the undo action is clicked
        /// resets the removed note to its original place in the database and updates the ui
        /// </summary>
        /// <param name="id">Id of the note</param>
        private void UndoClick(int id)
        {
            // Brings the temp copy back into the note table and re-adds it to the adapter.
            NoteNotSynced note = NoteData.ReverseTempNote(id);
            mAdapter.InsertItem(note);
            
            UpdateCanSync();
            ownerActivity.UpdateUploadCounter(true);
        }


        #endregion Custom snackbar

    }
}
