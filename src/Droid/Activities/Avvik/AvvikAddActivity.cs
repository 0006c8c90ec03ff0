/*
 * Hosts the fragment that creates or edits one avvik record, handing it the shared static avvik
 * and editAvvik values before it is added. On start it settles which project the record belongs to
 * and saves that choice to settings and, for a new record, to the avvik itself. It also slides a
 * bottom toolbar in and out and routes the back button between the fragment's edit mode, a visible
 * single-image fragment and a save-or-discard dialog. It forwards permission results and child
 * activity results. Callers set the static fields before starting it, because OnCreate reads them.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using SysaVia.Data;
using SysaVia.Droid.Fragments;
using SysaVia.Model;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace SysaVia.Droid.Activities.Avvik
{
    /* 
     * This Activity is used both for creating and updating avvik item.
     * 
     * editAvvik determines if this activity should create a new avvik(false) or update old avvik(true)
     * To edit an avvik:
     * AvvikAddActivity.avvik = avvikModelThatIWantToEdit;
     * AvvikAddActivity.editAvvik = true;
     * 
     * If you don't want to finish activity after finishing an avvik, but instead start a new one
     * use intent.PutExtra("c", true/false). true means close after finished, false means don't close.
     * Don't forget to override OnActivityResult() and check the resultcode after you started this Activity.
     * 
     */
    [Activity(Label = "@string/avvikAdd", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class AvvikAddActivity : AppCompatActivity
    {
        public delegate void LoadImagesCallbackEventHandler();

        /// <summary>
        /// Set by the caller before start. It is copied into the fragment, picks the toolbar title,
        /// and decides whether the project id comes from the record or from settings.
        /// </summary>
        public static bool editAvvik;
        /// <summary>
        /// Shared statically with the caller. For a new record, SetTempSettingsID writes the
        /// project id onto it and saves it, and discarding through OkClick deletes it again.
        /// </summary>
        public static Model.Avvik avvik;
        public RelativeLayout parentView;
        /// <summary>
        /// Static so that the static SetTitle can reach it; it always refers to the toolbar of the
        /// most recently created instance.
        /// </summary>
        private static Toolbar toolbar;
        private Toolbar toolbar_bottom;
        List<int> avvikids = new List<int>();
        /// <summary>
        /// Toggled by ShowHideToolbar. OnBackPressed re-shows the bottom bar only while this is
        /// false.
        /// </summary>
        public bool toolbarIsHidden;
        public bool closeAfterFinished;

        private Settings settings = SettingsData.GetSettings();
        AvvikAddFragment avvikAddFragment = new AvvikAddFragment();
        /// <summary>
        /// Tells OnBackPressed which pending image action to apply when leaving the single-image
        /// fragment. It is reset to DoNothing after each such back press.
        /// </summary>
        public int requestCode = RequestCode.Add;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            SetContentView(Resource.Layout.AvvikAdd);
            base.OnCreate(savedInstanceState);

            SetupToolbar();

            SetTempSettingsID();

            parentView = FindViewById<RelativeLayout>(Resource.Id.avvikParentView);

            // The fragment reads these statics when it starts, so they must be set before the
            // transaction below is committed.
            AvvikAddFragment.avvik = avvik;
            AvvikAddFragment.editAvvik = editAvvik;

            // A recreated activity gets its fragment back from the saved state; that one is used
            // rather than adding a second.
            if (savedInstanceState == null)
                SupportFragmentManager.BeginTransaction().Add(Resource.Id.avvikAddFragmentFrame, avvikAddFragment).Commit();
            else
                avvikAddFragment = (AvvikAddFragment)SupportFragmentManager.FindFragmentById(Resource.Id.avvikAddFragmentFrame);
            // A missing "c" extra yields false, so by default the activity does not close after
            // finishing.
            closeAfterFinished = Intent.GetBooleanExtra("c", false);
            Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);
        }

        /// <summary>
        /// If no default project is set (-1), the first synced project becomes the default. Editing
        /// then uses the record's own project, while creating uses the default. Example: the
        /// default is -1 and the synced projects have local ids 7 and 9, so the default becomes 7
        /// and tempProjectId becomes 7.
        /// </summary>
        private void SetTempSettingsID()
        {
            List<Projects> projectList = ProjectData.GetSyncedProjects();

            if (settings.standardProjectId == -1 && projectList.Count > 0)
                settings.standardProjectId = projectList[0].LocalProjectId;

            if (editAvvik)            
                settings.tempProjectId = avvik.LocalProjectID;            
            else
                settings.tempProjectId = settings.standardProjectId;

            // Both the possibly changed default and the temp id are persisted before a new record
            // is stamped with the project.
            Common.Update(settings);

            if (!editAvvik)
            {
                avvik.LocalProjectID = settings.tempProjectId;
                Common.Update(avvik);
            }
        }

        /// <summary>
        /// Slides the bar by its own height over 250 ms. Showing makes it Visible when the
        /// animation starts, so it is seen while sliding in. Hiding sets Gone only when the
        /// animation ends, so it stays visible while sliding out. toolbarIsHidden is left
        /// unchanged.
        /// </summary>
        public void SetToolbarBottomVisibility(ViewStates state)
        {
            TranslateAnimation toolbarAnimation;
            if (state == ViewStates.Visible)
            {
                toolbarAnimation = new TranslateAnimation(0, 0, toolbar_bottom.Height, 0)
                {
                    Duration = 250
                };

                toolbarAnimation.AnimationStart += ShowToolbarAnimation_AnimationStart;

                toolbar_bottom.StartAnimation(toolbarAnimation);
            }
            else
            {
                toolbarAnimation = new TranslateAnimation(0, 0, 0, toolbar_bottom.Height)
                {
                    Duration = 250
                };
                toolbarAnimation.AnimationEnd += HideToolbarAnimation_AnimationEnd;
                toolbar_bottom.StartAnimation(toolbarAnimation);
            }

        }

        /// <summary>
        /// Runs the same two animations, chosen from toolbarIsHidden, then flips the flag and
        /// returns the new value (true means now hidden). The flag changes at once, before the hide
        /// animation ends.
        /// </summary>
        public bool ShowHideToolbar()
        {

            if (toolbarIsHidden)
            {
                TranslateAnimation ToolbarShowAnimation = new TranslateAnimation(0, 0, toolbar_bottom.Height, 0)
                {
                    Duration = 250
                };

                ToolbarShowAnimation.AnimationStart += ShowToolbarAnimation_AnimationStart;

                toolbar_bottom.StartAnimation(ToolbarShowAnimation);
            }
            else
            {
                TranslateAnimation ToolbarHideAnimation = new TranslateAnimation(0, 0, 0, toolbar_bottom.Height)
                {
                    Duration = 250
                };
                ToolbarHideAnimation.AnimationEnd += HideToolbarAnimation_AnimationEnd;
                toolbar_bottom.StartAnimation(ToolbarHideAnimation);
            }

            toolbarIsHidden = !toolbarIsHidden;

            return toolbarIsHidden;
        }

        private void ShowToolbarAnimation_AnimationStart(object sender, Animation.AnimationStartEventArgs e)
        {
            toolbar_bottom.Visibility = ViewStates.Visible;
        }

        private void HideToolbarAnimation_AnimationEnd(object sender, Animation.AnimationEndEventArgs e)
        {
            toolbar_bottom.Visibility = ViewStates.Gone;
        }

        private void SetupToolbar()
        {
            toolbar = FindViewById<Toolbar>(Resource.Id.avvikToolbar);
            SetSupportActionBar(toolbar);

            toolbar.SetTitleTextColor((int)Color.White);

            // Title is set after SetSupportActionBar so the action bar shows the update title.
            if (editAvvik)
                Title = GetString(Resource.String.avvikUpdate);

            toolbar_bottom = FindViewById<Toolbar>(Resource.Id.avvikAddToolbarBottom);

        }

        public static void SetTitle(string title)
        {
            toolbar.Title = title;
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Only the first grant result is checked and requestCode is ignored, so any granted
            // request leads to TakePhoto.
            if (grantResults.Length > 0 && grantResults[0] == Android.Content.PM.Permission.Granted)
            {
                avvikAddFragment.TakePhoto();
            }
        }

        public override void OnBackPressed()
        {

            Android.Support.V4.App.Fragment fragment = SupportFragmentManager.FindFragmentByTag("singleImage");

            // Priority order: leave the fragment's edit mode, else close a visible "singleImage"
            // fragment, else ask whether to save or discard.
            if (AvvikAddFragment.naAdapter.editMode)
            {
                avvikAddFragment.CancelEditmode();
            }
            else if (fragment != null && fragment.IsVisible)
            {
                if (editAvvik)
                    SetTitle(GetString(Resource.String.avvikUpdate));
                else
                    SetTitle(GetString(Resource.String.avvik));

                if (!toolbarIsHidden)
                    SetToolbarBottomVisibility(ViewStates.Visible);

                // The pending image action runs before base.OnBackPressed pops the image fragment.
                if (requestCode == RequestCode.Delete)
                    avvikAddFragment.DeleteImage();
                else if (requestCode == RequestCode.UpdateImage)
                    avvikAddFragment.UpdateImage();
                else if (requestCode == RequestCode.Update)
                    avvikAddFragment.UpdateImageTitle();

                requestCode = RequestCode.DoNothing;

                base.OnBackPressed();
            }
            else
            {
                // The first callback saves through the fragment. The second runs OkClick, which
                // discards a new record and returns.
                AlertHelper.SaveDiscardDialog(this, GetString(Resource.String.AlertDialog_SaveChanges),
                    (sender, e) =>
                    {
                        avvikAddFragment.SaveAvvik();
                    },
                    (sender, e) =>
                    {
                        OkClick();
                    });
            }
        }

        private void OkClick()
        {
            // A new record was already saved in SetTempSettingsID, so discarding it means deleting
            // that stored row.
            if (!editAvvik)
                Common.Delete(avvik);

            Intent resultIntent = new Intent();
            resultIntent.PutExtra("c", closeAfterFinished);
            SetResult(Result.Ok, resultIntent);

            // The flag is cleared only after being written into the result intent, so the caller
            // still receives the original value.
            closeAfterFinished = false;
            Finish();
            // Called after Finish so the closing uses the push-up and pop-down animations.
            OverridePendingTransition(Resource.Animation.animatePushInUp, Resource.Animation.animatePopOutDown);
        }

        /// <summary>
        /// The child activity's result code and data are passed on unchanged as this activity's own
        /// result.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            SetResult(resultCode, data);
        }

        public void ShowSnackbar()
        {
            // Snackbar actions dismiss the bar when tapped, so the empty SnackbarClose handler is
            // enough to close it.
            Snackbar snackbar = Snackbar.Make(parentView, Resource.String.changeDocumentToEdit, Snackbar.LengthShort);
            snackbar.SetAction(Resource.String.close, SnackbarClose);
            snackbar.Show();
        }

        public void SnackbarClose(View v)
        {

        }
    }
}
