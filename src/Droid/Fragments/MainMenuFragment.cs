/*
 * Home screen: a list of menu entries that either swap the activity's fragment (HoursFragment,
 * AvvikListFragment, NoteListFragment, VernerundeListFragment) or start an upload of everything.
 * It also drives an expandable FAB menu built from views in the activity's layout. Each FAB item,
 * and its surrounding row, launches an add screen through the activity and then closes the menu.
 * FabAnimator holds the open/closed state. Handlers attached in OnCreateView are removed in
 * OnDestroy.
 */
using System;
using System.Timers;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using SysaVia.Data;
using SysaVia.Droid.Activities.Hours;
using SysaVia.Droid.Activities.MainMenu;
using SysaVia.Droid.Fragments.Helpers;
using SysaVia.Droid.Helpers;
using SysaVia.Droid.Services;
using Android.Support.V4.App;
using SysaVia.Droid.Activities.Avvik;
using SysaVia.Droid.Activities.Vernerunde.List;
using SysaVia.Droid.Activities.Vernerunde;

namespace SysaVia.Droid.Fragments
{    
    public class MainMenuFragment : Android.Support.V4.App.Fragment
    {
        public FloatingActionButton fab;
        public FloatingActionButton fab1;
        public FloatingActionButton fab2;
        public FloatingActionButton fab3;
        public FloatingActionButton fab0;
        public LinearLayout fabLayout1;
        public LinearLayout fabLayout2;
        public LinearLayout fabLayout3;
        public LinearLayout fabLayout0;
        public View fabBGLayout;
        private MainMenuAdapter MainMenuAdapter { get; set; }
        private MainMenuActivity OwnerActivity { get; set; }
        private CardView ParentView { get; set; }
        private FabAnimator FabAnimator { get; set; }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);  
        }

        public override void OnAttach(Android.Content.Context context)
        {
            base.OnAttach(context);

            // Using "as" gives null for any other host, and OnCreateView would then fail at its
            // first use of OwnerActivity.
            this.OwnerActivity = context as MainMenuActivity;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Use this to return your custom view for this Fragment
            var view = inflater.Inflate(Resource.Layout.Fragment_MainMenu, container, false);       

            HasOptionsMenu = true;
            OwnerActivity.SetProgressbarVisibility(ViewStates.Gone);
            OwnerActivity.SetNonSyncedItemsVisibility(ViewStates.Gone);

            // These views belong to the activity, not to this fragment's view, and are shared with
            // other fragments, so every handler added here is removed in OnDestroy.
            this.fab = OwnerActivity.FindViewById<FloatingActionButton>(Resource.Id.fab);            
            fab.Click += Fab_Click;
            fab.Show();

            this.fabLayout0 = OwnerActivity.FindViewById<LinearLayout>(Resource.Id.linearLayout0);
            this.fabLayout1 = OwnerActivity.FindViewById<LinearLayout>(Resource.Id.linearLayout1);
            this.fabLayout2 = OwnerActivity.FindViewById<LinearLayout>(Resource.Id.linearLayout2);
            this.fabLayout3 = OwnerActivity.FindViewById<LinearLayout>(Resource.Id.linearLayout3);
            this.fab0 = OwnerActivity.FindViewById<FloatingActionButton>(Resource.Id.fab0);
            this.fab1 = OwnerActivity.FindViewById<FloatingActionButton>(Resource.Id.fab1);
            this.fab2 = OwnerActivity.FindViewById<FloatingActionButton>(Resource.Id.fab2);
            this.fab3 = OwnerActivity.FindViewById<FloatingActionButton>(Resource.Id.fab3);

            // The button and its row share one handler, so a tap anywhere on the row does the same
            // thing.
            fab1.Click += Fab1_Click;
            fab2.Click += Fab2_Click;
            fab3.Click += Fab3_Click;
            fab0.Click += Fab0_Click;
            fabLayout1.Click += Fab1_Click;
            fabLayout2.Click += Fab2_Click;
            fabLayout3.Click += Fab3_Click;
            fabLayout0.Click += Fab0_Click;

            this.fabBGLayout = OwnerActivity.FindViewById<View>(Resource.Id.fabBGLayout);
            // Tapping the dimmed background closes an open FAB menu.
            fabBGLayout.Click += FabBGLayout_Click;

            var mRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerView1);
            var mLayoutManager = new LinearLayoutManager(OwnerActivity);

            mRecyclerView.SetLayoutManager(mLayoutManager);
            this.MainMenuAdapter = new MainMenuAdapter(OwnerActivity);
            this.MainMenuAdapter.ItemClick += MAdapter_ItemClick;
            mRecyclerView.SetAdapter(this.MainMenuAdapter);

            // Created only after all public FAB and layout fields are set; it receives the whole
            // fragment.
            this.FabAnimator = new FabAnimator(this);

            this.ParentView = view.FindViewById<CardView>(Resource.Id.parentView);

            OwnerActivity.SetToolbarTitle(Resources.GetString(Resource.String.offline_toolbar_title));

            UpdateCanSync();

            return view;
        }

        private void Fab0_Click(object sender, EventArgs e)
        {
            OwnerActivity.PrepareStartActivityAddVernerunde();
            CloseFABMenu();
        }

        private void Fab3_Click(object sender, EventArgs e)
        {
            OwnerActivity.StartActivityAddHour();
            CloseFABMenu();
        }

        private void Fab2_Click(object sender, EventArgs e)
        {
            OwnerActivity.StartActivityAddAvvik();
            CloseFABMenu();
        }

        private void FabBGLayout_Click(object sender, EventArgs e)
        {
            CloseFABMenu();
        }

        private void Fab1_Click(object sender, EventArgs e)
        {
            OwnerActivity.StartActivityAddNote();
            CloseFABMenu();
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // Called when the standard options menu is created
            inflater.Inflate(Resource.Menu.menu, menu);

            // The sync action is hidden on this screen, where uploading goes through menu entry 4
            // instead. The badge is set to Invisible here, after OnCreateView set it to Gone.
            OwnerActivity.GetMenuItem(Resource.Id.action_sync).SetVisible(false);
            OwnerActivity.SetNonSyncedItemsVisibility(ViewStates.Invisible);
            
            base.OnCreateOptionsMenu(menu, inflater);
        }

        /// <summary>
        /// Only redraws the menu rows so they reflect the current data; it does not change the
        /// toolbar.
        /// </summary>
        public void UpdateCanSync()
        {
            MainMenuAdapter.NotifyDataSetChanged();            
        }
        
        private void Fab_Click(object sender, EventArgs e)
        {
            FabAnimator.AnimateFab();
        }

        /// <summary>
        /// Closes the menu only when it is open, so calling it on a closed menu does nothing.
        /// </summary>
        public void CloseFABMenu()
        {
            if (FabAnimator.FabOpen)
            {
                FabAnimator.CloseFab();
            }
        }

        public bool IsFabOpen()
        {
            return FabAnimator.FabOpen;
        }

        public override void OnDestroy()
        {
            fab.Click -= Fab_Click;
            fab1.Click -= Fab1_Click;
            fab2.Click -= Fab2_Click;
            fab3.Click -= Fab3_Click;
            fab0.Click -= Fab0_Click;

            fabLayout1.Click -= Fab1_Click;
            fabLayout2.Click -= Fab2_Click;
            fabLayout3.Click -= Fab3_Click;
            fabLayout0.Click -= Fab0_Click;
            fabBGLayout.Click -= FabBGLayout_Click;

            MainMenuAdapter.ItemClick -= MAdapter_ItemClick;
            base.OnDestroy();
        }

        /// <summary>
        /// Positions follow the fixed row order of MainMenuAdapter: 0 hours, 1 AvvikListFragment, 2
        /// notes, 3 VernerundeListFragment, 4 upload all. Any other position only closes the FAB
        /// menu.
        /// </summary>
        private void MAdapter_ItemClick(object sender, int position)
        {
            CloseFABMenu();

            switch (position)
            {
                case 0:
                    OwnerActivity.ReplaceFragment(new HoursFragment());
                    break;
                case 1:
                    OwnerActivity.ReplaceFragment(new AvvikListFragment());
                    break;
                case 2:
                    OwnerActivity.ReplaceFragment(new NoteListFragment());
                    break;
                case 3:
                    OwnerActivity.ReplaceFragment(new VernerundeListFragment());
                    break;
                case 4:
                    OwnerActivity.PrepareUploadAll();
                    UpdateCanSync();
                    break;
            }
        }

        /// <summary>
        /// Sums the unsynced items from all four stores, for example 2 hours + 0 + 1 + 0 = 3. It
        /// then stops with a snackbar if an upload is running, the sum is 0, or there is no
        /// connection, checked in that order. Unlike the hours screen, it does not check whether
        /// the API is reachable before showing the dialog.
        /// </summary>
        public void PrepareUploadAll()
        {
            var networkState = new NetworkState();

            int count = HourNotSyncedData.GetNonSyncedHoursCount();
            count += AvvikData.GetNonSyncedAvvikCount();
            count += NoteData.GetNonSyncedNotesCount();
            count += VernerundeData.GetNonSyncedVernerunderCount();

            if (UploadService.isRunning)
            {
                Snackbar.Make(ParentView, Resource.String.ss_custom_uploadAgain, Snackbar.LengthShort).SetAction(Resource.String.ss_custom_undo_what_ok, (v) => SnackbarClick(v)).Show();
                return;
            }

            if (count == 0)
            {
                Snackbar.Make(ParentView, Resource.String.ss_custom_uploadNoItems, Snackbar.LengthShort).SetAction(Resource.String.ss_custom_undo_what_ok, (v) => SnackbarClick(v)).Show();
                return;
            }

            if (networkState.IsNotConnected(OwnerActivity, Context.ConnectivityService))
            {
                Snackbar.Make(ParentView, Resource.String.ss_custom_not_reach, Snackbar.LengthShort).SetAction(Resource.String.ss_custom_undo_what_ok, (v) => SnackbarClick(v)).Show();
                return;
            }
                       
            AlertHelper.OkCancelDialog(OwnerActivity, Resource.String.ss_custom_upload, Resource.String.ss_custom_uploadMessage, PerformUpload);
        }

        /// <summary>
        /// Does nothing; the OK action only needs the snackbar to be dismissed.
        /// </summary>
        private void SnackbarClick(View v)
        {
        }

        /// <summary>
        /// Confirmed from the dialog: starts the combined upload and redraws the menu rows.
        /// </summary>
        private void PerformUpload(Object sender, DialogClickEventArgs e)
        {
            OwnerActivity.Upload(UploadCode.All);            
            UpdateCanSync();
        }
    }
}
