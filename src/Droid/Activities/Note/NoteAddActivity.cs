/*
 * Runs the screen for adding or editing a note, driven by the static Note and editNote values that
 * must be set before the activity starts. OnCreate copies them into NoteAddFragment's static
 * fields, assigns the note's project from the settings, and then adds or reattaches the fragment
 * that holds the editing UI. The back button is handled in three tiers: it cancels the adapter's
 * edit mode, closes the single-image view and applies the pending image action recorded in
 * requestCode, or offers to save or discard the note. The bottom toolbar is slid in and out with
 * matching animations, and results from child activities are passed through to this activity's
 * caller.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Net;
using Android.Views;
using Android.Views.Animations;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Widget;
using Android.Provider;

using Java.IO;

using RestSharp;

using Toolbar = Android.Support.V7.Widget.Toolbar;
using File = Java.IO.File;

using SysaVia.Model;
using SysaVia.Data;
using SysaVia.Droid.Helpers;
using SysaVia.Droid.Fragments;
using static SysaVia.Droid.Fragments.NoteAddFragment;


namespace SysaVia.Droid.Activities.Note
{
    /// <summary>
    /// Because orientation and screen size changes are listed here, rotation does not recreate the
    /// activity, so its fields and fragment survive turning the device.
    /// </summary>
    [Activity(Label = "@string/noteAdd", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class NoteAddActivity : AppCompatActivity
    {
        List<int> noteids = new List<int>();
        public delegate void LoadImagesCallbackEventHandler();
        public static bool editNote;

        /// <summary>
        /// Must be non-null before OnCreate runs, because SetTempSettingsID reads and writes its
        /// LocalProjectId.
        /// </summary>
        public static NoteNotSynced Note { get; set; }

        Settings settings = SettingsData.GetSettings();
        public NoteAddFragment noteAddFragment = new NoteAddFragment();
        /// <summary>
        /// Holds the image change waiting to be applied when the single-image view is closed by
        /// back press; it is reset to DoNothing once applied.
        /// </summary>
        public int requestCode = RequestCode.Add;
        static Toolbar toolbar;
        Toolbar toolbar_bottom;
        /// <summary>
        /// Records whether the user chose to hide the bottom toolbar; only ShowHideToolbar flips
        /// it, so SetToolbarBottomVisibility can show the bar again without losing that choice.
        /// </summary>
        public bool toolbarIsHidden;
        public RelativeLayout parentView;
        public bool closeAfterFinished;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The layout is inflated first so that SetupToolbar and the fragment container can
            // find their views.
            SetContentView(Resource.Layout.activity_note_add);

            base.OnCreate(savedInstanceState);

            SetupToolbar();

            SetTempSettingsID();

            // These static fields are set before the fragment is added, so the fragment sees the
            // current note when it builds its views.
            NoteAddFragment.note = Note;
            NoteAddFragment.editNote = editNote;

            // A recreated activity gets its fragment back from the saved state; that one is used
            // rather than adding a second.
            if (savedInstanceState == null)
                SupportFragmentManager.BeginTransaction().Add(Resource.Id.noteAddFragment, noteAddFragment).Commit();
            else
                noteAddFragment = (NoteAddFragment)SupportFragmentManager.FindFragmentById(Resource.Id.noteAddFragment);

            parentView = FindViewById<RelativeLayout>(Resource.Id.parentView);

            // Defaults to false when the starter sent no "c" extra; the value is returned to the
            // caller in OkClick.
            closeAfterFinished = Intent.GetBooleanExtra("c", false);

            Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);
        }

        void SetTempSettingsID()
        {
            var p = ProjectData.GetSyncedProjects();

            // A value of -1 means no default project is set, so the first synced project becomes
            // the default; with no synced projects it stays -1.
            if (settings.standardProjectId == -1 && p.Count > 0)
            {
                settings.standardProjectId = p[0].LocalProjectId;
            }

            // An edited note keeps its own project, while a new note is put in the default project
            // and saved right away with that id.
            if (editNote)
            {
                settings.tempProjectId = Note.LocalProjectId;
            }
            else
            {
                settings.tempProjectId = settings.standardProjectId;
                Note.LocalProjectId = settings.tempProjectId;
                Common.Update(Note);
            }

            // Persists both the new default project and the temporary project choice.
            Common.Update(settings);
        }

        // shows or hides toolbar_bottom with an animation, depending on the given state
        public void SetToolbarBottomVisibility(ViewStates state)
        {
            if (state == ViewStates.Visible)
            {
                // Starting the slide one toolbar height below its place and moving it to 0 brings
                // the bar up from the bottom edge; it is made Visible at animation start so the
                // whole slide is seen.
                TranslateAnimation animate = new TranslateAnimation(0, 0, toolbar_bottom.Height, 0);
                animate.Duration = 250;
                animate.AnimationStart += ShowToolbarAnimation_AnimationStart;
                toolbar_bottom.StartAnimation(animate);
            }
            else
            {
                // Slides the bar down by its own height, then sets it to Gone when the animation
                // ends so it no longer takes space.
                TranslateAnimation animate = new TranslateAnimation(0, 0, 0, toolbar_bottom.Height);
                animate.Duration = 250;
                animate.AnimationEnd += HideToolbarAnimation_AnimationEnd;
                toolbar_bottom.StartAnimation(animate);
            }
        }

        // checks if toolbar_bottom is hidden or not, used to hide and show the toolbar
        public bool ShowHideToolbar()
        {
            if (toolbarIsHidden)
            {
                TranslateAnimation animate = new TranslateAnimation(0, 0, toolbar_bottom.Height, 0);
                animate.Duration = 250;
                animate.AnimationStart += ShowToolbarAnimation_AnimationStart;
                toolbar_bottom.StartAnimation(animate);
            }
            else
            {
                TranslateAnimation animate = new TranslateAnimation(0, 0, 0, toolbar_bottom.Height);
                animate.Duration = 250;
                animate.AnimationEnd += HideToolbarAnimation_AnimationEnd;
                toolbar_bottom.StartAnimation(animate);
            }
            // The flag is flipped after the animation starts, so the returned value is the new
            // state: true means the bar is now hidden.
            toolbarIsHidden = !toolbarIsHidden;
            return toolbarIsHidden;
        }

        void ShowToolbarAnimation_AnimationStart(object sender, Animation.AnimationStartEventArgs e)
        {
            toolbar_bottom.Visibility = ViewStates.Visible;
        }

        void HideToolbarAnimation_AnimationEnd(object sender, Animation.AnimationEndEventArgs e)
        {
            toolbar_bottom.Visibility = ViewStates.Gone;
        }



        void SetupToolbar()
        {
            toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);

            // setting toolbar title for Add or Edit dependent on note param   
            SetSupportActionBar(toolbar);
            toolbar.SetTitleTextColor((int)Color.White);
            if (editNote)
            {
                Title = GetString(Resource.String.noteEdit);
            }

            // Setting up bottom Toolbar
            toolbar_bottom = FindViewById<Toolbar>(Resource.Id.toolbar_bottom);

        }

        /// <summary>
        /// This is static so other code can change the title without an activity reference; it uses
        /// the toolbar of the most recently created instance.
        /// </summary>
        public static void SetTitle(string title)
        {
            toolbar.Title = title;
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Only the first grant result is checked, and requestCode is ignored, so any granted
            // request retries TakePhoto.
            if (grantResults.Length > 0 && grantResults[0] == Permission.Granted)
            {
                noteAddFragment.TakePhoto();

            }
        }

        public override void OnBackPressed()
        {
            Android.Support.V4.App.Fragment frag = SupportFragmentManager.FindFragmentByTag("singleImage");

            // Adapter edit mode takes priority: back press only leaves edit mode and does nothing
            // else.
            if (NoteAddFragment.naAdapter.editMode == true)
            {
                noteAddFragment.CancelEditmode();
            }
            // if the image fragment is visible, hide it
            else if (frag != null && frag.IsVisible)
            {
                // change title back to default
                if (editNote)
                    SetTitle(GetString(Resource.String.noteEdit));
                else
                    SetTitle(GetString(Resource.String.noteAdd));

                // show bottom toolbar unless it was hidden
                if (toolbarIsHidden == false)
                    SetToolbarBottomVisibility(ViewStates.Visible);

                // apply the pending change to the image
                if (requestCode == RequestCode.Delete)
                {
                    noteAddFragment.DeleteImage();
                }
                else if (requestCode == RequestCode.UpdateImage)
                {
                    noteAddFragment.UpdateImage();
                }
                else if (requestCode == RequestCode.Update)
                {
                    noteAddFragment.UpdateImageTitle();
                }

                // Reset so that a later close of the image view does not apply the same change
                // twice.
                requestCode = RequestCode.DoNothing;
                // The default back handling then closes the image view.
                base.OnBackPressed();
            }
            else
            {
                AskToSaveNote();
            }
        }

        void AskToSaveNote()
        {
            // Saving is left to the fragment, while discarding goes through OkClick.
            AlertHelper.SaveDiscardDialog(this, GetString(Resource.String.warningSaveChangesNote), (s, e) => {
                noteAddFragment.SaveNote();
            }, (s, e) => {
                OkClick();
            });
        }

        void OkClick()
        {
            if (editNote == false)
            {
                // A new note was already stored when the screen opened, so discarding it deletes
                // that stored copy; an edited note is left as it is.
                Common.Delete<NoteNotSynced>(Note);
            }

            var intent = new Intent();
            intent.PutExtra("c", closeAfterFinished);

            SetResult(Result.Ok, intent);
            // The intent already holds the value, so clearing the field does not change the result
            // sent back.
            closeAfterFinished = false;
            Finish();

            OverridePendingTransition(Resource.Animation.enter, Resource.Animation.lefttoright);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Passes any child activity's result to this activity's caller as this activity's own
            // result.
            SetResult(resultCode, data);
        }

        public void ShowSnackbar()
        {
            // Reports that the note failed to load; the action gives the bar a close button, and
            // tapping a snackbar action dismisses it, which is why the handler can be empty.
            Android.Support.Design.Widget.Snackbar
                .Make(parentView, Resource.String.noteLoadFailed, Android.Support.Design.Widget.Snackbar.LengthShort)
                .SetAction(Resource.String.close, SnackbarClose).Show();
        }
        public void SnackbarClose(View v) { }
    }
}
