/*
 * Runs the screen for adding or editing a note, which covers its title, its notes text, the
 * project it belongs to and its images. Before the view is built, the static note must already be
 * set, because control setup loads that note's image ids and fills the fields from it.
 * OnCreateView then finds the controls and wires their events. It loads the synced projects, and
 * when online it may sync them and refill the view afterwards. Photos and gallery picks arrive
 * through OnActivityResult and are resized and stored on a background Task, and the image adapter
 * is updated on the UI thread. SaveNote and DeleteNote write the note and the settings, then
 * finish the owner activity with a result intent.
 */
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Transitions;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using SysaVia.Data;
using SysaVia.Droid.Activities.Note;
using SysaVia.Droid.Activities.Vernerunde.Register;
using SysaVia.Droid.Fragments.RecyclerViews;
using SysaVia.Droid.Helpers;
using SysaVia.Model;
using Java.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SysaVia.Droid.Fragments
{
    /// <summary>
    /// Keeps some state in static fields (note, editNote, naAdapter, selectedImage), so it is
    /// shared with other screens and outlives this instance.
    /// </summary>
    public class NoteAddFragment : Android.Support.V4.App.Fragment
    {
        private EditText noteTitle;
        private EditText noteNotes;
        private NoteAddActivity ownerActivity;
        /// <summary>
        /// Shared image adapter, recreated in AssignControls each time the view is built.
        /// </summary>
        public static NoteAddAdapter naAdapter;
        private LinearLayout cardProject;
        private ProgressBar progress_projects;
        private IMenuItem menuCheckNone;
        private IMenuItem menuCheckAll;
        private IMenuItem menuFullscreen;
        private IMenuItem menuDelete;
        private IMenuItem menuSave;
        private List<Projects> projects;
        private List<string> projectnames;
        private TextView projectNameTextView;
        private Settings settings;
        private MediaHelper mediaHelper;
        /// <summary>
        /// Chooses the screen title and whether SaveNote reports Update or Add; when true, the
        /// project after a sync is taken from the note rather than the standard project.
        /// </summary>
        public static bool editNote = false;
        /// <summary>
        /// Must be set before OnCreateView runs, since AssignControls reads note._id and
        /// PopulateViewWithStandardValues reads its title and notes.
        /// </summary>
        public static NoteNotSynced note;
        private ProgressBar imageLoadingProgressBar;
        /// <summary>
        /// Position of the image last opened with OnItemClick; DeleteImage, UpdateImage and
        /// UpdateImageTitle act on this position.
        /// </summary>
        private static int selectedImage;
        private int requestCode = RequestCode.Add;
        /// <summary>
        /// Most recent image loading task; SaveNote refuses to save while it exists and is not
        /// completed.
        /// </summary>
        private Task Task { get; set; }

        /// <summary>
        /// Raised from the background task in LoadImagesAsync once every URI has been processed, so
        /// handlers must switch to the UI thread themselves.
        /// </summary>
        public event LoadImagesCallbackEventHandler LoadImagesCallback;
        public delegate void LoadImagesCallbackEventHandler(int requestCode);

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            // The cast throws InvalidCastException if the hosting activity is not a
            // NoteAddActivity.
            ownerActivity = (NoteAddActivity)context;
        }

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_noteadd, container, false);

            // Settings are read before the view is filled, because FindProjectIndex compares
            // projects against settings.tempProjectId.
            settings = SettingsData.GetSettings();
            HasOptionsMenu = true;

            // Controls are found before events are wired, because AssignEventsToControls uses
            // cardProject.
            AssignControls(view);

            AssignEventsToControls();

            // Projects must be loaded before PopulateViewWithStandardValues, which indexes into
            // them.
            PopulateLists();
            PopulateViewWithStandardValues();

            mediaHelper = new MediaHelper(ownerActivity, this);

            var networkState = new NetworkState();
            // Offline, the screen keeps the locally synced projects and no sync check is made.
            if (networkState.IsOnline(ownerActivity, Android.Content.Context.ConnectivityService))
            {
                // Sync tablename "projects"
                var syncHelper = new SyncHelper();
                syncHelper.ShouldSyncProjectsCallback += DoneCheckingProjects;
                syncHelper.ShouldSyncProjects();
            }

            return view;
        }

        /// <summary>
        /// Called with the result of the sync check; when true the spinner is shown through
        /// RunOnUiThread and the projects are synced.
        /// </summary>
        private void DoneCheckingProjects(bool sync)
        {
            if (sync)
            {
                ownerActivity.RunOnUiThread(() =>
                {
                    progress_projects.Visibility = ViewStates.Visible;
                });
                PerformSyncProjects();
            }
        }

        private void PerformSyncProjects()
        {
            var syncHelper = new SyncHelper();
            syncHelper.SyncProjectsCallback += DoneSyncProjects;
            syncHelper.SyncProjects2();
        }


        /// <summary>
        /// Runs after a project sync: it reloads the project list, picks a project and refreshes
        /// the view, all inside RunOnUiThread.
        /// </summary>
        private void DoneSyncProjects()
        {
            ownerActivity.RunOnUiThread(() =>
            {
                PopulateLists();

                // With no standard project (-1) and at least one project, the first project
                // becomes the standard one.
                if(settings.standardProjectId == -1 && projects.Count > 0)
                    settings.standardProjectId = projects[0].LocalProjectId;

                // Any choice made in the project dialog before the sync finished is replaced here
                // by the note's project or the standard one.
                if (editNote) settings.tempProjectId = note.LocalProjectId;
                else settings.tempProjectId = settings.standardProjectId;

                Common.Update<Settings>(settings);

                // The fields are refilled from note below, so what the user has typed while the
                // sync ran is kept in note first.
                note.Title = noteTitle.Text;
                note.Notes = noteNotes.Text;
                PopulateViewWithStandardValues();
                progress_projects.Visibility = ViewStates.Gone;
            });
        }

        /// <summary>
        /// Both lists start empty so that PopulateLists can call Clear on projectnames and the view
        /// sees an empty list before the first load.
        /// </summary>
        private void AssignControls(Android.Views.View view)
        {
            projects = new List<Projects>();
            projectnames = new List<string>();

            progress_projects = view.FindViewById<ProgressBar>(Resource.Id.progress_projects);

            cardProject = view.FindViewById<LinearLayout>(Resource.Id.cardProjectAdd);
            projectNameTextView = view.FindViewById<TextView>(Resource.Id.text_projectName);
            noteTitle = view.FindViewById<EditText>(Resource.Id.text_noteTitle);
            noteNotes = view.FindViewById<EditText>(Resource.Id.text_noteNotes);

            imageLoadingProgressBar = view.FindViewById<ProgressBar>(Resource.Id.progress_loading_recylerview);

            // The images are shown in a two-column staggered vertical grid.
            var layoutmanager = new CustomStaggeredGridLayoutManager(2, StaggeredGridLayoutManager.Vertical);
            var recyclerView = view.FindViewById<RecyclerView>(Resource.Id.noteAdd_recyclerView);
            recyclerView.SetLayoutManager(layoutmanager);

            naAdapter = new NoteAddAdapter(ownerActivity);
            recyclerView.SetAdapter(naAdapter);

            // Unsubscribing before subscribing keeps a handler from being attached twice.
            naAdapter.ItemClick -= OnItemClick;
            naAdapter.ItemClick += OnItemClick;

            noteTitle.Clickable = true;

            naAdapter.ItemLongClick -= OnItemLongClick;
            naAdapter.ItemLongClick += OnItemLongClick;

            // Loads the ids of the images already stored for this note, so the adapter shows them
            // at once.
            naAdapter.noteImageID = NoteImageData.GetNoteImageIds(note._id);
            naAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Turns the camera and gallery image buttons on or off; images turn them off while loading
        /// and DoneLoadingImages turns them back on.
        /// </summary>
        private void UpdateCanTakePhoto(bool canTakePhoto)
        {
            ownerActivity.FindViewById<AppCompatImageView>(Resource.Id.noteAdd_addPhotoCamera_img).Clickable = canTakePhoto;
            ownerActivity.FindViewById<AppCompatImageView>(Resource.Id.noteAdd_addPhotoGallery_img).Clickable = canTakePhoto;
        }

        /// <summary>
        /// While the adapter is in edit mode, a tap only leaves edit mode; otherwise it opens the
        /// tapped image full screen.
        /// </summary>
        private void OnItemClick(object sender, Tuple<NoteAddItems, int> obj)
        {
            if (naAdapter.editMode)
            {
                CancelEditmode();
                return;
            }
            // Item2 is the tapped position; storing it lets later DeleteImage or UpdateImage calls
            // find the same item.
            selectedImage = obj.Item2;
            var adapter = sender as NoteAddAdapter;

            var nextFragment = new SingleImageFragment();
            // The image id is handed to SingleImageFragment through its static field, before the
            // transaction shows it.
            SingleImageFragment.noteImageID = adapter.noteImageID[obj.Item2];

            // Transitions are set only on Lollipop and later, where these transition APIs exist.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                nextFragment.SharedElementEnterTransition = new DetailsExitTransition();
                nextFragment.EnterTransition = new Fade();
                this.ExitTransition = new Fade();
                nextFragment.SharedElementReturnTransition = new DetailsExitTransition();
            }

            // Replacing with a back stack entry lets the back button return to this fragment.
            this.Activity.SupportFragmentManager.BeginTransaction()
                .AddSharedElement(obj.Item1.Image, "lalala")
                .Replace(Resource.Id.frame_content, nextFragment, "singleImage")
                .AddToBackStack(null)
                .Commit();

            //Skrur av toolbars for å kunne bla mellom bildene i fullscreen.
            if (!ownerActivity.toolbarIsHidden)
                ownerActivity.SetToolbarBottomVisibility(ViewStates.Invisible);
        }

        /// <summary>
        /// A long press switches the menu to selection mode: select and deselect appear, save and
        /// fullscreen hide. This depends on OnCreateOptionsMenu having set the menu fields.
        /// </summary>
        private void OnItemLongClick(object sender, int position)
        {
            menuCheckNone.SetVisible(true);
            menuCheckAll.SetVisible(true);
            menuSave.SetVisible(false);
            menuFullscreen.SetVisible(false);
            NoteAddActivity.SetTitle(GetString(Resource.String.note_chooseImages));
        }

        /// <summary>
        /// If ShowInfomessage returns false, the gallery opens at once; otherwise
        /// OnInfomessageOkClick opens it after the message is confirmed.
        /// </summary>
        private void Gallery_Click(object sender, EventArgs e)
        {
            //Før man velger flere bilder, informer brukeren om at man har en egen knapp for enkeltbilder.
            if (!AlertHelper.ShowInfomessage(ownerActivity, Resource.String.global_infocode,
                Resource.String.infomessage_selectmultiple,
                Messagecodes.PickMultipleFromGallery, OnInfomessageOkClick))
            {
                if (naAdapter.editMode) CancelEditmode();
                mediaHelper.PickFromGallery();
            }


        }

        void OnInfomessageOkClick(object sender, DialogClickEventArgs e)
        {
            if (naAdapter.editMode) CancelEditmode();
            mediaHelper.PickFromGallery();
        }

        private void Camera_Click(object sender, EventArgs e)
        {
            if (naAdapter.editMode) CancelEditmode();
            mediaHelper.PrepareForPhoto();
        }

        /// <summary>
        /// Public entry that starts the camera flow without leaving edit mode, unlike Camera_Click.
        /// </summary>
        public void TakePhoto()
        {
            mediaHelper.PrepareForPhoto();
        }

        /// <summary>
        /// Collects the URIs of new images, starts loading them, and always resets the owner
        /// activity's requestCode at the end.
        /// </summary>
        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            //det finnes 2 måter å få frem valgte bilder.
            //1. Man har valgt ett eller flere enkelt bilder.
            //2. Man har valgt alle bilder i en mappe. Bildene kommer da i en arraylist

            List<Android.Net.Uri> list = new List<Android.Net.Uri>();
            // A camera result carries no URI in the intent; the photo is read from the file
            // MediaHelper prepared beforehand, and nothing is added if that file is null or the
            // camera was cancelled.
            if (requestCode == RequestCode.Camera && resultCode == (int)Android.App.Result.Ok && MediaHelper.imagefile != null)
            {
                list.Add(Android.Net.Uri.FromFile(MediaHelper.imagefile));
            }
            else
            if (requestCode == RequestCode.Gallery && data != null)
            {
                // A multi-selection comes in ClipData with one item per image; a single pick comes
                // in Data.
                if (data.ClipData != null)
                {
                    for (int i = 0; i < data.ClipData.ItemCount; i++)
                    {
                        list.Add(data.ClipData.GetItemAt(i).Uri);
                    }
                }
                else
                if (data.Data != null)
                {
                    list.Add(data.Data);

                }
            }

            // Nothing happens when no URI was found, such as a cancelled camera or gallery.
            if (list.Count > 0)
                if (requestCode == RequestCode.Camera || requestCode == RequestCode.Gallery)
                {
                    imageLoadingProgressBar.Visibility = ViewStates.Visible;

                    //Nullstill
                    LoadImagesCallback -= DoneLoadingImages;
                    LoadImagesCallback += DoneLoadingImages;
                    LoadImagesAsync(requestCode, list);

                    // Photo buttons stay disabled until DoneLoadingImages runs, so a second load
                    // cannot start while one is running.
                    UpdateCanTakePhoto(false);
                }
            ownerActivity.requestCode = RequestCode.DoNothing;
        }

        /// <summary>
        /// Runs on a thread pool task, so database inserts and resizing do not block the UI; the
        /// task is kept in Task for SaveNote to check.
        /// </summary>
        private void LoadImagesAsync(int code, List<Android.Net.Uri> list)
        {

            Task = Task.Run(() =>
            {
                if (list != null)
                {
                    foreach (var uri in list)
                    {
                        try
                        {
                            // Each image is resized by MediaHelper and stored with empty title and
                            // note text, linked to the current note.
                            var noteImage = new NoteImages
                            {
                                Image = mediaHelper.ResizeImage(uri),
                                NoteId = note._id,
                                Imagetitle = "",
                                Imagenote = "",
                            };

                            Common.Insert<NoteImages>(noteImage);
                            // Adapter changes must happen on the UI thread; the ImageId read after
                            // Common.Insert is passed to the adapter.
                            ownerActivity.RunOnUiThread(() =>
                            {
                                naAdapter.InsertItem(noteImage.ImageId);
                            });
                        }
                        catch (Exception)
                        {
                  
                        }
                    }

                    // The callback is raised even when every image failed, so the spinner is still
                    // hidden and the buttons come back.
                    if (LoadImagesCallback != null)
                        LoadImagesCallback(code);
                }
            });

        }

        /// <summary>
        /// Runs on the UI thread. It shows the first-image info message, hides the spinner and
        /// re-enables the photo buttons. For camera photos it also calls ScanLocalImage.
        /// </summary>
        private void DoneLoadingImages(int code)
        {
            ownerActivity.RunOnUiThread(() =>
            {
                AlertHelper.ShowInfomessage(ownerActivity, Resource.String.global_infocode, Resource.String.infomessage_firstimage_added, Messagecodes.AddedFirstImage, null);

                imageLoadingProgressBar.Visibility = ViewStates.Gone;
                UpdateCanTakePhoto(true);

                if (code == RequestCode.Camera)
                    mediaHelper.ScanLocalImage();
            });
        }

        /// <summary>
        /// When the camera permission is granted the photo is taken; a denial or empty result does
        /// nothing, and other codes go to the base class.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            switch (requestCode)
            {
                case RequestCode.Camera:
                    if (grantResults.Length > 0 && grantResults[0] == Android.Content.PM.Permission.Granted)
                    {
                        mediaHelper.TakePhoto();
                    }
                    break;

                default:
                    base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
                    break;
            }
        }

        /// <summary>
        /// The camera and gallery controls are looked up in the activity's layout rather than the
        /// fragment view; each handler is removed before being added so it never runs twice.
        /// </summary>
        private void AssignEventsToControls()
        {
            cardProject.Click -= SelectProjectClick;
            cardProject.Click += SelectProjectClick;

            ownerActivity.FindViewById<AppCompatImageView>(Resource.Id.noteAdd_addPhotoCamera_img).Click -= Camera_Click;
            ownerActivity.FindViewById<AppCompatImageView>(Resource.Id.noteAdd_addPhotoCamera_img).Click += Camera_Click;

            ownerActivity.FindViewById<AppCompatImageView>(Resource.Id.noteAdd_addPhotoGallery_img).Click -= Gallery_Click;
            ownerActivity.FindViewById<AppCompatImageView>(Resource.Id.noteAdd_addPhotoGallery_img).Click += Gallery_Click;

            // Two larger areas also open the gallery and camera, with the same handlers as the
            // image buttons.
            ownerActivity.FindViewById<RelativeLayout>(Resource.Id.noteAdd_addImage).Click -= Gallery_Click;
            ownerActivity.FindViewById<RelativeLayout>(Resource.Id.noteAdd_addPhotoButton).Click -= Camera_Click;

            ownerActivity.FindViewById<RelativeLayout>(Resource.Id.noteAdd_addImage).Click += Gallery_Click;
            ownerActivity.FindViewById<RelativeLayout>(Resource.Id.noteAdd_addPhotoButton).Click += Camera_Click;
        }

        /// <summary>
        /// projectnames keeps the same order as projects, so a dialog position indexes both lists.
        /// </summary>
        private void PopulateLists()
        {
            //henter ut prosjektliste og setter denne inn i en array
            projects = ProjectData.GetSyncedProjects();
            projectnames.Clear();
            foreach (Projects p in projects)
            {
                projectnames.Add(p.Name);
            }
        }

        /// <summary>
        /// The fields are always refilled from note, so any unsaved typing is lost unless it is
        /// copied into note first.
        /// </summary>
        private void PopulateViewWithStandardValues()
        {
            if (projects.Count == 0)
            {
                // With no projects, the card shows a message and cannot be tapped, so the dialog
                // is never opened on an empty list.
                projectNameTextView.Text = Resources.GetString(Resource.String.sync_projects_no_internet);
                cardProject.Clickable = false;
            }
            else
            {
                projectNameTextView.Text = projects[FindProjectIndex()].Name;
                cardProject.Clickable = true;
            }
            noteTitle.Text = note.Title;
            noteNotes.Text = note.Notes;
            // Puts the cursor at the end of the title.
            noteTitle.SetSelection(noteTitle.Text.Length);

        }

        /// <summary>
        /// Hides the soft keyboard before opening the project dialog, so it does not cover the
        /// list.
        /// </summary>
        public void SelectProjectClick(object sender, EventArgs e)
        {
            View view = ownerActivity.CurrentFocus;
            if (view != null)
            {
                InputMethodManager imm = (InputMethodManager)this.Context.GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
            }

            SingleChoiceItemList(projectnames.ToArray(), Resource.String.chooseproject, FindProjectIndex(), SingleChoiceItems.Project);
        }

        /// <summary>
        /// Shows a single-choice list; picking an item only changes tempProjectId, and
        /// standardProjectId changes later when the note is saved or deleted.
        /// </summary>
        private void SingleChoiceItemList(string[] items, int title, int itemSelectedBefore, SingleChoiceItems type)
        {
            Android.Support.V7.App.AlertDialog.Builder alertDialogBuilder = new Android.Support.V7.App.AlertDialog.Builder(ownerActivity, Resource.Style.MyAlertDialogTheme);
            alertDialogBuilder.SetSingleChoiceItems(items, itemSelectedBefore, (alertDialog, e) =>
            {
                if (type == SingleChoiceItems.Project)
                {
                    projectNameTextView.Text = items[e.Which];
                    settings.tempProjectId = projects[e.Which].LocalProjectId;
                }

                // Settings are persisted for every pick, whatever the type; cancel and the
                // negative button leave them unchanged.
                Common.Update<Settings>(settings);
                ((Android.Support.V7.App.AlertDialog)alertDialog).Dismiss();
            })
            .SetTitle(title)
            .SetCancelable(true)
            .SetNegativeButton(Resource.String.standard_cancel, (e, w) => { });

            ownerActivity.RunOnUiThread(() =>
            {
                alertDialogBuilder.Show();
            });
        }


        /// <summary>
        /// Returns the position of settings.tempProjectId in projects, or 0 when it is not found,
        /// and then also makes the first project the note's and the standard one. Callers only use
        /// this when projects is non-empty, since projects[0] would fail on an empty list.
        /// </summary>
        private int FindProjectIndex()
        {
            // Example: for project ids 5, 8 and 9 with tempProjectId 8 it returns 1; with
            // tempProjectId 3 both ids become 5 in memory only and it returns 0.
            int index = 0;
            foreach (var p in projects)
            {
                if (p.LocalProjectId == settings.tempProjectId)
                {
                    return index;
                }
                index++;
            }
            settings.tempProjectId = projects[0].LocalProjectId;
            settings.standardProjectId = projects[0].LocalProjectId;
            return 0;
        }


        /// <summary>
        /// Picks the singular dialog for exactly one checked image; any other count, zero included,
        /// uses the plural text with the count filled in.
        /// </summary>
        private void DeleteImagesDialog()
        {
            var count = naAdapter.imageIdsToDelete.Count;

            if (count == 1)
            {
                AlertHelper.OkCancelDialog(ownerActivity, Resource.String.dialog_remove_note_image_title,
                Resource.String.dialog_remove_note_image_message, DeleteImages, CancelDeleteImages);
            }
            else AlertHelper.OkCancelDialog(ownerActivity, GetString(Resource.String.dialog_remove_multiple_note_images_title),
                GetString(Resource.String.dialog_remove_multiple_note_images_message, count), DeleteImages, CancelDeleteImages);
        }

        /// <summary>
        /// Removes the image at selectedImage, the position last opened with OnItemClick.
        /// </summary>
        public void DeleteImage()
        {
            naAdapter.RemoveItemAt(selectedImage);
        }

        public void UpdateImage()
        {
            naAdapter.UpdateItem(selectedImage);
        }

        public void UpdateImageTitle()
        {
            naAdapter.UpdateTitle(selectedImage);
        }
        /// <summary>
        /// Removes every checked image and restores the normal title and menu.
        /// </summary>
        private void DeleteImages(object sender, EventArgs e)
        {
            naAdapter.RemoveItems();

            if (editNote)
                NoteAddActivity.SetTitle(GetString(Resource.String.note_editnote));
            else NoteAddActivity.SetTitle(GetString(Resource.String.note_addnote));
            menuCheckNone.SetVisible(false);
            menuCheckAll.SetVisible(false);
            menuSave.SetVisible(true);
            menuFullscreen.SetVisible(true);
        }

        /// <summary>
        /// Cancelling the delete dialog also leaves edit mode.
        /// </summary>
        private void CancelDeleteImages(object sender, EventArgs e)
        {
            CancelEditmode();
        }

        /// <summary>
        /// Når man trykker delete på hovedmenyen under tilbakeknapp til hovedlisten
        /// </summary>
        private void DeleteNoteDialog()
        {
            AlertHelper.OkCancelDialog(ownerActivity, Resource.String.dialog_remove_note_title,
                 Resource.String.dialog_remove_note_message, DeleteNote, null);
        }

        /// <summary>
        /// With a project and a title, the note is first saved with the current fields, kept
        /// through NoteData.SetTempNote, then deleted with the false flag, and the result is
        /// Delete. Otherwise it is deleted with the true flag and the result is DoNothing.
        /// </summary>
        private void DeleteNote(object sender, EventArgs e)
        {
            Intent returnIntent = new Intent();

            if (projects.Count > 0 && noteTitle.Text != string.Empty)
            {
                note.LocalProjectId = settings.tempProjectId;
                note.Modified = DateTime.Now;
                note.Notes = noteNotes.Text;
                note.Title = noteTitle.Text;
                Common.Update<NoteNotSynced>(note);

                settings.standardProjectId = settings.tempProjectId;
                Common.Update<Settings>(settings);

                returnIntent.PutExtra(ActivityResult.name, ActivityResult.Delete);
                NoteData.SetTempNote(note);
                NoteData.DeleteNote(note, false);
            }
            else
            {
                returnIntent.PutExtra(ActivityResult.name, ActivityResult.DoNothing);
                NoteData.DeleteNote(note, true);
            }
            // The caller gets the note id and the activity's closeAfterFinished flag, as in
            // SaveNote.
            returnIntent.PutExtra("id", note._id);
            returnIntent.PutExtra("c", ownerActivity.closeAfterFinished);

            ownerActivity.SetResult(Result.Ok, returnIntent);
            ownerActivity.Finish();
            ownerActivity.OverridePendingTransition(Resource.Drawable.fadein, Resource.Drawable.fadeout_slow);
        }

        /// <summary>
        /// Leaves selection mode in the adapter and brings back the normal menu and the add or edit
        /// title.
        /// </summary>
        public void CancelEditmode()
        {
            naAdapter.CancelEditMode();
            menuCheckNone.SetVisible(false);
            menuCheckAll.SetVisible(false);
            menuSave.SetVisible(true);
            menuFullscreen.SetVisible(true);

            if (editNote)
                NoteAddActivity.SetTitle(GetString(Resource.String.note_editnote));
            else NoteAddActivity.SetTitle(GetString(Resource.String.note_addnote));
        }
        /// <summary>
        /// Checks run in order: image loading finished (a null Task means none started), projects
        /// exist, title not empty, title at most 200 characters, notes at most 1000 characters. The
        /// first check that fails shows a message and stops the save.
        /// </summary>
        public void SaveNote()
        {
            // ikke lagre hvis bilde fortsatt lagres
            if (!(Task == null || Task.IsCompleted))
            {
                ownerActivity.ShowSnackbar();
                return;
            }

            // ikke lagre hvis offline sync, og ingen prosjekter. Uødvendig å lagre da.
            if (projects.Count == 0)
            {
                AlertHelper.OkAlert(ownerActivity, GetString(Resource.String.alert_no_projects_in_db));
                return;
            }

            //ikke lagre notat hvis tittel er ingenting
            if (noteTitle.Text == string.Empty)
            {
                Snackbar
                    .Make(ownerActivity.parentView, Resource.String.snackbar_noteaddactivity_notitle, Snackbar.LengthShort)
                        .SetAction(Resource.String.snackbar_close, ownerActivity.SnackbarClose)
                        .Show();
                return;
            }
            if (noteTitle.Length() > 200)
            {
                Snackbar
                   .Make(ownerActivity.parentView, GetString(Resource.String.snackbar_noteaddactivity_titlelength) + "200.", Snackbar.LengthShort)
                       .SetAction(Resource.String.snackbar_close, ownerActivity.SnackbarClose)
                       .Show();
                return;
            }
            if (noteNotes.Length() > 1000)
            {
                Snackbar
                   .Make(ownerActivity.parentView, GetString(Resource.String.snackbar_noteaddactivity_noteslength) + "1000.", Snackbar.LengthShort)
                       .SetAction(Resource.String.snackbar_close, ownerActivity.SnackbarClose)
                       .Show();
                return;
            }

            // Fields are copied from the controls into note only after every check has passed.
            note.LocalProjectId = settings.tempProjectId;
            note.Modified = DateTime.Now;
            note.Notes = noteNotes.Text;
            note.Title = noteTitle.Text;
            Common.Update<NoteNotSynced>(note);

            // The project just used becomes the standard project for the next note.
            settings.standardProjectId = settings.tempProjectId;
            Common.Update<Settings>(settings);

            Intent returnIntent = new Intent();

            // The result tells the caller whether an existing note was updated or a new one added.
            if (editNote)
                returnIntent.PutExtra(ActivityResult.name, ActivityResult.Update);
            else returnIntent.PutExtra(ActivityResult.name, ActivityResult.Add);

            returnIntent.PutExtra("id", note._id);
            returnIntent.PutExtra("c", ownerActivity.closeAfterFinished);

            ownerActivity.SetResult(Result.Ok, returnIntent);
            ownerActivity.Finish();
            ownerActivity.OverridePendingTransition(Resource.Drawable.fadein, Resource.Drawable.fadeout_slow);
        }

        // Metoden for å bestemme handling når menyknappene ble trykkset
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.save_note:
                    SaveNote();
                    break;
                case Resource.Id.delete_note:
                    // The same delete item removes the checked images in edit mode and the whole
                    // note otherwise.
                    if (naAdapter.editMode) DeleteImagesDialog();
                    else DeleteNoteDialog();
                    break;
                case Resource.Id.deselect_all:
                    CancelEditmode();
                    break;
                case Resource.Id.select_all:
                    naAdapter.CheckAll();
                    break;
                case Resource.Id.fullscreen:
                    // The icon chosen when ShowHideToolbar returns true matches the one
                    // OnCreateOptionsMenu uses when toolbarIsHidden is true.
                    if (ownerActivity.ShowHideToolbar()) item.SetIcon(Resource.Drawable.ic_fullscreen_white_24dp);
                    else item.SetIcon(Resource.Drawable.ic_fullscreen_exit_white_24dp);
                    break;

            }
            // The base result is returned for every item, handled here or not.
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Sets the menu fields that the long click, delete and edit mode code use, and hides the
        /// selection items until a long press.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.noteadd_menu, menu);
            menuCheckNone = menu.FindItem(Resource.Id.deselect_all);
            menuCheckAll = menu.FindItem(Resource.Id.select_all);
            menuFullscreen = menu.FindItem(Resource.Id.fullscreen);
            if (ownerActivity.toolbarIsHidden) menuFullscreen.SetIcon(Resource.Drawable.ic_fullscreen_white_24dp);
            else menuFullscreen.SetIcon(Resource.Drawable.ic_fullscreen_exit_white_24dp);

            menuDelete = menu.FindItem(Resource.Id.delete_note);
            menuSave = menu.FindItem(Resource.Id.save_note);
            menuCheckAll.SetVisible(false);
            menuCheckNone.SetVisible(false);

            base.OnCreateOptionsMenu(menu, inflater);
        }
    }


}
