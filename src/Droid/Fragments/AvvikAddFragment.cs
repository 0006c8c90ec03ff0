/*
 * Drives the form that creates or edits one deviation report, the static avvik, and binds its
 * title, description, cause and measures fields, a closed switch, a project chooser and an image
 * grid to that object and to the stored settings. OnCreateView builds the view. When the device is
 * online, it asks SyncHelper whether projects need syncing, and after a sync it reloads the
 * project list and refills the form on the UI thread. Camera and gallery results arrive in
 * OnActivityResult and are resized and inserted one by one on a background task, and each new
 * image is handed to the adapter on the UI thread. A long press on an image switches the menu to
 * selection mode, and the delete item then removes images instead of the report. SaveAvvik and
 * DeleteAvvik copy the fields into avvik, store it and the settings, and finish the activity with
 * a result intent that carries the action and the report id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Transitions;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using SysaVia.Droid.Activities.Avvik;
using SysaVia.Droid.Activities.Vernerunde.Register;
using SysaVia.Droid.Fragments.RecyclerViews;
using SysaVia.Droid.Helpers;
using SysaVia.Data;
using SysaVia.Model;
using Android.Support.V7.Widget;

namespace SysaVia.Droid.Fragments
{
    /// <summary>
    /// The host must be an AvvikAddActivity, because OnAttach casts to it. The static avvik must be
    /// set before the view is built, because AssignControls reads avvik.Id.
    /// </summary>
    public class AvvikAddFragment : Android.Support.V4.App.Fragment
    {
        AppCompatEditText avvikTitle, avvikDescription, avvikCause, avvikMeasures;
        SwitchCompat switchClosed;
        AvvikAddActivity ownerActivity;
        /// <summary>
        /// Static and shared by every instance of this fragment; AssignControls replaces it with a
        /// new adapter each time the view is built.
        /// </summary>
        public static AvvikAddAdapter naAdapter;
        LinearLayout cardProject;
        ProgressBar progress_projects;
        IMenuItem menuCheckNone, menuCheckAll, menuFullscreen, menuDelete, menuSave;
        private List<Projects> projects;
        private List<string> projectnames;
        private TextView projectNameTextView;
        private Settings settings;
        /// <summary>
        /// The report being created or edited. Fields are copied into it on sync, save and delete,
        /// and the closed switch writes IsClosed and DateClosed directly.
        /// </summary>
        public static Avvik avvik { get; set; }
        private MediaHelper mediaHelper;
        /// <summary>
        /// Chooses the Update or Add result, the screen title, and whether a project sync keeps the
        /// report's own project or switches to the standard one.
        /// </summary>
        public static bool editAvvik;
        ProgressBar imageLoadingProgressBar;
        /// <summary>
        /// Adapter position of the last tapped image; DeleteImage, UpdateImage and UpdateImageTitle
        /// act on this position.
        /// </summary>
        int selectedImage;

        public delegate void LoadImagesCallbackEventHandler(int requestCode);
        /// <summary>
        /// Raised from the background loading task with the request code once every picked image
        /// has been tried.
        /// </summary>
        public event LoadImagesCallbackEventHandler LoadImagesCallback;

        /// <summary>
        /// The current image-loading task; SaveAvvik refuses to save while it has not completed.
        /// </summary>
        private Task Task { get; set; }
        private int requestCode = RequestCode.Add;


        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            // Throws InvalidCastException if the fragment is attached to any other activity type.
            ownerActivity = (AvvikAddActivity)context;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_avvik_add, container, false);
            // Settings must be loaded before PopulateViewWithStandardValues, which reads and may
            // change tempProjectId through FindProjectIndex.
            settings = SettingsData.GetSettings();
            HasOptionsMenu = true;

            // AssignControls must run first: it creates the project lists and finds the views that
            // the next three calls use.
            AssignControls(view);
            AssignEventsToControls();
            PopulateLists();
            PopulateViewWithStandardValues();

            // Keeps the keyboard closed when the form opens, even though the title field gets a
            // selection.
            ownerActivity.Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);

            // The photo handlers attached above only use mediaHelper when clicked, so creating it
            // here is early enough.
            mediaHelper = new MediaHelper(ownerActivity, this);

            NetworkState networkState = new NetworkState();
            // When offline no sync is attempted, and the form keeps the projects already stored
            // locally.
            if(networkState.IsOnline(ownerActivity, Context.ConnectivityService))
            {
                SyncHelper sync = new SyncHelper();
                sync.ShouldSyncProjectsCallback += DoneCheckingProjects;
                sync.ShouldSyncProjects();
            }

            return view;
        }


        /// <summary>
        /// SyncHelper reports whether projects need syncing. The progress bar is shown through
        /// RunOnUiThread because the callback is not assumed to run on the UI thread; on false
        /// nothing changes.
        /// </summary>
        private void DoneCheckingProjects(bool sync)
        {
            if (sync)
            {
                ownerActivity.RunOnUiThread(() => progress_projects.Visibility = ViewStates.Visible);
                PerformSyncProjects();
            }
        }

        private void PerformSyncProjects()
        {
            SyncHelper syncHelper = new SyncHelper();
            syncHelper.SyncProjectsCallback += DoneSyncProjects;
            syncHelper.SyncProjects2();
        }

        /// <summary>
        /// Runs all its work on the UI thread because it touches views. Example: if
        /// standardProjectId is -1 and the synced ids are [7, 9], the standard project becomes 7,
        /// and a new report takes 7 as its temporary project.
        /// </summary>
        private void DoneSyncProjects()
        {
            ownerActivity.RunOnUiThread(() =>
            {
                PopulateLists();

                // -1 marks that no standard project has been chosen yet.
                if(settings.standardProjectId == -1 && projects.Count > 0)
                {
                    settings.standardProjectId = projects[0].LocalProjectId;
                }

                // An edited report keeps its own project; a new one follows the standard project.
                if(editAvvik)
                {
                    settings.tempProjectId = avvik.LocalProjectID;
                }else
                {
                    settings.tempProjectId = settings.standardProjectId;
                }

                // Settings are stored before the form is refilled, so the chosen project survives
                // even if the view is rebuilt.
                Common.Update<Settings>(settings);
                // The fields are refilled from avvik below, so what the user has typed while the
                // sync ran is kept in avvik first.
                avvik.Title = avvikTitle.Text;
                avvik.Description = avvikDescription.Text;
                avvik.Cause = avvikCause.Text;
                avvik.Measures = avvikMeasures.Text;
                PopulateViewWithStandardValues();
                // Hidden here only after the list and fields are refilled, so the spinner covers
                // the whole reload.
                progress_projects.Visibility = ViewStates.Gone;
            });
        }

        /// <summary>
        /// Resets the project lists to empty and builds a new image adapter for avvik.Id, so this
        /// must run before any method that reads projects or naAdapter.
        /// </summary>
        private void AssignControls(View view)
        {
            projects = new List<Projects>();
            projectnames = new List<string>();

            progress_projects = view.FindViewById<ProgressBar>(Resource.Id.progress_projects);
            cardProject = view.FindViewById<LinearLayout>(Resource.Id.linearLayoutAddAvvikProject);
            projectNameTextView = view.FindViewById<TextView>(Resource.Id.textviewAddAvvikProjectValue);
            avvikTitle = view.FindViewById<AppCompatEditText>(Resource.Id.edittextAddAvvikFragmentTitle);
            avvikDescription = view.FindViewById<AppCompatEditText>(Resource.Id.edittextAddAvvikFragmentDescription);
            avvikCause = view.FindViewById<AppCompatEditText>(Resource.Id.edittextAddAvvikFragmentCause);
            avvikMeasures = view.FindViewById<AppCompatEditText>(Resource.Id.edittextAddAvvikFragmentMeasures);
            imageLoadingProgressBar = view.FindViewById<ProgressBar>(Resource.Id.progressbarAvvikAddImageLoading);
            // The switch and its row are looked up on the activity rather than on this fragment's
            // view, so they belong to the activity layout and outlive a rebuilt view; each handler
            // is removed before it is added.
            switchClosed = ownerActivity.FindViewById<SwitchCompat>(Resource.Id.switchAvvikAddIsClosed);
            switchClosed.CheckedChange -= SwitchClosed_CheckedChange;
            switchClosed.CheckedChange += SwitchClosed_CheckedChange;

            ownerActivity.FindViewById<LinearLayout>(Resource.Id.linearLayoutAvvikIsClosedSwitch).Click -= AvvikAddFragment_Click;
            ownerActivity.FindViewById<LinearLayout>(Resource.Id.linearLayoutAvvikIsClosedSwitch).Click += AvvikAddFragment_Click;

            // Images are laid out in two vertical staggered columns.
            var staggeredLayoutManager = new CustomStaggeredGridLayoutManager(2, StaggeredGridLayoutManager.Vertical);
            var recyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerviewAvvikAdd);

            recyclerView.SetLayoutManager(staggeredLayoutManager);
            naAdapter = new AvvikAddAdapter(ownerActivity, avvik.Id);
            recyclerView.SetAdapter(naAdapter);
            // The adapter is new at this point, so each handler ends up attached to it once.
            naAdapter.ItemClick -= OnItemClick;
            naAdapter.ItemClick += OnItemClick;
            naAdapter.ItemLongClick += OnItemLongClick;
            naAdapter.NotifyDataSetChanged();
            // Photo buttons start enabled; they are disabled only while a load runs.
            UpdateCanTakePhoto(true);
        }

        /// <summary>
        /// Tapping anywhere on the row toggles the switch, which in turn raises CheckedChange and
        /// updates avvik.
        /// </summary>
        private void AvvikAddFragment_Click(object sender, EventArgs e)
        {
            switchClosed.Checked = !switchClosed.Checked;
        }

        /// <summary>
        /// Checking stamps DateClosed with the current local time; unchecking clears it to null.
        /// </summary>
        private void SwitchClosed_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (e.IsChecked)
            {
                avvik.IsClosed = true;
                avvik.DateClosed = DateTime.Now;
            }
            else
            {
                avvik.IsClosed = false;
                avvik.DateClosed = null;
            }
        }

        /// <summary>
        /// Used to block the two image buttons while a load is running, so that no new pick starts
        /// until DoneLoadingImages enables them again.
        /// </summary>
        private void UpdateCanTakePhoto(bool canTakePhoto)
        {
            ownerActivity.FindViewById<AppCompatImageView>(Resource.Id.imageViewAvvikAdd_Camera).Clickable = canTakePhoto;
            ownerActivity.FindViewById<AppCompatImageView>(Resource.Id.imageViewAvvikAdd_Gallery).Clickable = canTakePhoto;
        }


        /// <summary>
        /// While images are being selected, a tap only leaves selection mode. Otherwise the tapped
        /// image id is handed to SingleImageAvvikFragment through its static field, and that
        /// fragment replaces the one in avvik_frame.
        /// </summary>
        private void OnItemClick(object sender, Tuple<AvvikAddItems, int> obj)
        {
            if (naAdapter.editMode)
            {
                CancelEditmode();
                return;
            }
            selectedImage = obj.Item2;

            AvvikAddAdapter adapter = sender as AvvikAddAdapter;

            SingleImageAvvikFragment singleImageAvvikFragment = new SingleImageAvvikFragment();
            SingleImageAvvikFragment.avvikImageID = adapter.avvikImageID[obj.Item2];

            // The transition classes are only available from API level 21, so older devices switch
            // fragments without animation.
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                singleImageAvvikFragment.SharedElementEnterTransition = new DetailsExitTransition();
                singleImageAvvikFragment.EnterTransition = new Android.Transitions.Fade();

                ExitTransition = new Android.Transitions.Fade();

                singleImageAvvikFragment.SharedElementReturnTransition = new DetailsExitTransition();

            }

            // Adding the transaction to the back stack means Back returns to this form with its
            // state.
            Activity.SupportFragmentManager.BeginTransaction()
                .AddSharedElement(obj.Item1.Image, "lalala")
                .Replace(Resource.Id.avvik_frame, singleImageAvvikFragment, "singleImage")
                .AddToBackStack(null)
                .Commit();

            // The bottom toolbar is hidden behind the single-image view only if it is currently
            // shown.
            if (!ownerActivity.toolbarIsHidden)
            {
                ownerActivity.SetToolbarBottomVisibility(ViewStates.Invisible);
            }
        }

        /// <summary>
        /// Switches the menu to selection mode and shows the selection title; CancelEditmode and
        /// DeleteImages switch it back.
        /// </summary>
        private void OnItemLongClick(object sender, int position)
        {
            menuCheckNone.SetVisible(true);
            menuCheckAll.SetVisible(true);
            menuSave.SetVisible(false);
            menuFullscreen.SetVisible(false);
            AvvikAddActivity.SetTitle(GetString(Resource.String.bilder_i_avviket));
        }

        /// <summary>
        /// ShowInfomessage returns true when it shows the info dialog; picking is then deferred to
        /// OnInfomessageOkClick, otherwise it starts at once.
        /// </summary>
        private void Gallery_Click(object sender, EventArgs e)
        {
            bool isShowing = AlertHelper.ShowInfomessage(ownerActivity, Resource.String.avvik_info_images_title, Resource.String.avvik_info_images_content, Messagecodes.PickMultipleFromGallery,
            OnInfomessageOkClick);

            if (!isShowing)
            {
                if (naAdapter.editMode)
                {
                    CancelEditmode();
                }
                mediaHelper.PickFromGallery();
            }
        }

        /// <summary>
        /// Runs when the info dialog is confirmed and does the same work the gallery click would
        /// have done.
        /// </summary>
        private void OnInfomessageOkClick(object sender, DialogClickEventArgs e)
        {
            if (naAdapter.editMode)
            {
                CancelEditmode();
            }
            mediaHelper.PickFromGallery();
        }

        /// <summary>
        /// Starting a capture leaves selection mode first, so the menu returns to its normal items.
        /// </summary>
        private void Camera_Click(object sender, EventArgs e)
        {
            if (naAdapter.editMode)
            {
                CancelEditmode();
            }
            mediaHelper.PrepareForPhoto();
        }

        /// <summary>
        /// Public entry point that starts the same capture preparation as the camera button without
        /// touching selection mode.
        /// </summary>
        public void TakePhoto()
        {
            mediaHelper.PrepareForPhoto();
        }


        /// <summary>
        /// Collects the picked or captured images into a URI list and hands them to
        /// LoadImagesAsync; any other request code, or an empty list, leaves the form unchanged.
        /// </summary>
        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            List<Android.Net.Uri> urilist = new List<Android.Net.Uri>();

            // A camera result carries no data, so the photo is read from the file MediaHelper
            // prepared before the capture, unless the camera was cancelled.
            if (requestCode == RequestCode.Camera && resultCode == (int)Android.App.Result.Ok &&
               MediaHelper.imagefile != null)
            {
                urilist.Add(Android.Net.Uri.FromFile(MediaHelper.imagefile));
            }
            else if (requestCode == RequestCode.Gallery &&
                        data != null)
            {
                // A multiple selection arrives in ClipData and a single pick in Data. Example:
                // choosing three images gives ItemCount 3 and three URIs.
                if (data.ClipData != null)
                {
                    for (int i = 0; i < data.ClipData.ItemCount; i++)
                    {
                        urilist.Add(data.ClipData.GetItemAt(i).Uri);
                    }
                }
                else if (data.Data != null)
                {
                    urilist.Add(data.Data);
                }
            }

            // A cancelled pick yields an empty list, so nothing is started.
            if (urilist.Count > 0)
            {
                if (requestCode == RequestCode.Camera ||
                    requestCode == RequestCode.Gallery)
                {
                    imageLoadingProgressBar.Visibility = ViewStates.Visible;
                    // Detaching before attaching keeps DoneLoadingImages from running more than
                    // once per load when several loads happen in one session.
                    LoadImagesCallback -= DoneLoadingImages;
                    LoadImagesCallback += DoneLoadingImages;
                    LoadImagesAsync(requestCode, urilist);
                    // Buttons stay disabled until DoneLoadingImages enables them again.
                    UpdateCanTakePhoto(false);
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. Each URI is resized, stored as an AvvikImages row for the
        /// current report, and its ImageId is then passed to the adapter on the UI thread. An image
        /// that throws is skipped and the loop goes on.
        /// </summary>
        private void LoadImagesAsync(int code, List<Android.Net.Uri> list)
        {
            Task = Task.Run(() =>
            {
                foreach (var item in list)
                {
                    try
                    {
                        AvvikImages avvikImage = new AvvikImages
                        {
                            Image = mediaHelper.ResizeImage(item),
                            AvvikId = avvik.Id,
                            Imagetitle = "",
                            Imagenote = "",
                        };

                        // The row is stored before the adapter is told about it, so the adapter
                        // receives the id read after the insert.
                        Common.Insert(avvikImage);

                        ownerActivity.RunOnUiThread(() =>
                        {
                            naAdapter.InsertItem(avvikImage.ImageId);
                        });
                    }
                    catch (System.Exception)
                    {
                    }
                }

                // Raised after the loop whether or not any image succeeded, so the progress bar is
                // always hidden again.
                LoadImagesCallback?.Invoke(code);
            });
        }

        /// <summary>
        /// Called from the background task, so all UI work is moved to the UI thread. The info
        /// message is keyed by AddedFirstImage, so AlertHelper decides whether it appears.
        /// </summary>
        private void DoneLoadingImages(int code)
        {
            ownerActivity.RunOnUiThread(() =>
            {
                AlertHelper.ShowInfomessage(ownerActivity, Resource.String.avvik_info_images_title, Resource.String.avvik_info_images_content2, Messagecodes.AddedFirstImage, null);
                imageLoadingProgressBar.Visibility = ViewStates.Gone;
                UpdateCanTakePhoto(true);

                if (code == RequestCode.Camera)
                {
                    // Only camera photos are files created by this app, so only they are scanned.
                    mediaHelper.ScanLocalImage();
                }
            });
        }

        /// <summary>
        /// For the camera request, the capture starts only when the first permission was granted; a
        /// denial does nothing. Other codes go to the base class.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            if (requestCode == RequestCode.Camera)
            {
                if (grantResults.Length > 0 && grantResults[0] == Android.Content.PM.Permission.Granted)
                {
                    mediaHelper.TakePhoto();
                }
            }
            else
            {
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }
        }

        /// <summary>
        /// cardProject belongs to this fragment's new view, so it only needs a plain subscription.
        /// </summary>
        private void AssignEventsToControls()
        {
            cardProject.Click += SelectProjectClick;

            // The photo buttons belong to the activity, so a rebuilt view must not subscribe again.
            ownerActivity.FindViewById<AppCompatImageView>(Resource.Id.imageViewAvvikAdd_Camera).Click -= Camera_Click;
            ownerActivity.FindViewById<AppCompatImageView>(Resource.Id.imageViewAvvikAdd_Camera).Click += Camera_Click;
            ownerActivity.FindViewById<AppCompatImageView>(Resource.Id.imageViewAvvikAdd_Gallery).Click -= Gallery_Click;
            ownerActivity.FindViewById<AppCompatImageView>(Resource.Id.imageViewAvvikAdd_Gallery).Click += Gallery_Click;
            ownerActivity.FindViewById<RelativeLayout>(Resource.Id.relativelayoutAnmarkningAdd_text_Camera).Click -= Camera_Click;
            ownerActivity.FindViewById<RelativeLayout>(Resource.Id.relativelayoutAnmarkningAdd_text_Camera).Click += Camera_Click;
            ownerActivity.FindViewById<RelativeLayout>(Resource.Id.relativelayoutAnmarkningAdd_text_Gallery).Click -= Gallery_Click;
            ownerActivity.FindViewById<RelativeLayout>(Resource.Id.relativelayoutAnmarkningAdd_text_Gallery).Click += Gallery_Click;
        }

        /// <summary>
        /// projectnames is rebuilt in the same order as projects, so an index in the chooser dialog
        /// is also an index into projects.
        /// </summary>
        private void PopulateLists()
        {
            projects = ProjectData.GetSyncedProjects();

            projectnames.Clear();

            foreach (Projects p in projects)
            {
                projectnames.Add(p.Name);
            }
        }

        /// <summary>
        /// With no projects, the chooser card is disabled and shows a placeholder text. Otherwise
        /// FindProjectIndex picks the displayed project, which can reset the project settings.
        /// </summary>
        private void PopulateViewWithStandardValues()
        {
            if (projects.Count == 0)
            {
                projectNameTextView.Text = Resources.GetString(Resource.String.credential_project_no_projects);
                cardProject.Clickable = false;
            }
            else
            {
                projectNameTextView.Text = projects[FindProjectIndex()].Name;
                cardProject.Clickable = true;
            }
            avvikTitle.Text = avvik.Title;
            avvikDescription.Text = avvik.Description;
            avvikCause.Text = avvik.Cause;
            avvikMeasures.Text = avvik.Measures;

            // Puts the cursor at the end of the title text.
            avvikTitle.SetSelection(avvikTitle.Text.Length);

            // Setting Checked raises CheckedChange, so the handler is detached while the stored
            // state is shown; otherwise a closed report would get DateClosed set to now.
            switchClosed.CheckedChange -= SwitchClosed_CheckedChange;
            switchClosed.Checked = avvik.IsClosed;
            switchClosed.CheckedChange += SwitchClosed_CheckedChange;
        }

        /// <summary>
        /// Closes the keyboard first if a field has focus, then opens the chooser with the current
        /// project preselected.
        /// </summary>
        public void SelectProjectClick(object sender, EventArgs e)
        {
            if (ownerActivity.CurrentFocus != null)
            {
                InputMethodManager inputMethodManager = (InputMethodManager)ownerActivity.GetSystemService(Context.InputMethodService);
                inputMethodManager.HideSoftInputFromWindow(ownerActivity.CurrentFocus.WindowToken, HideSoftInputFlags.None);

            }
            SingleChoiceItemList(projectnames.ToArray(), Resource.String.vernerunde_register_menu_item_project, FindProjectIndex(), SingleChoiceItems.Project);
        }

        /// <summary>
        /// Example: with names ["A", "B"], tapping index 1 shows "B" and sets tempProjectId to
        /// projects[1].LocalProjectId. Only the temporary id changes here; standardProjectId moves
        /// on save or delete. The dialog closes on a choice, and Cancel changes nothing.
        /// </summary>
        private void SingleChoiceItemList(string[] items, int title, int itemSelectedBefore, SingleChoiceItems type)
        {

            var alertDialogBuilder = new Android.Support.V7.App.AlertDialog.Builder(ownerActivity, Resource.Style.AlertDialogTheme);

            alertDialogBuilder.SetSingleChoiceItems(items, itemSelectedBefore, (alertDialog, e) =>
            {
                switch (type)
                {
                    case SingleChoiceItems.Project:
                        projectNameTextView.Text = items[e.Which];
                        settings.tempProjectId = projects[e.Which].LocalProjectId;
                        break;
                }
                // Settings are stored on every choice, so the selection survives a rebuilt view.
                Common.Update(settings);
                ((Android.Support.V7.App.AlertDialog)alertDialog).Dismiss();

            }).SetTitle(title).SetCancelable(true).SetNegativeButton(Resource.String.cancel, (e, f) =>
            {
            });
            ownerActivity.RunOnUiThread(() => alertDialogBuilder.Show());
        }

        /// <summary>
        /// Linear search by LocalProjectId. Example: ids [4, 8, 15] with tempProjectId 8 return 1.
        /// The fallback changes settings in memory only and does not store them.
        /// </summary>
        private int FindProjectIndex()
        {
            int count = 0;
            foreach (Projects p in projects)
            {
                if (p.LocalProjectId == settings.tempProjectId)
                {
                    return count;
                }

                count++;
            }
            // When tempProjectId matches no synced project, the first project is used: it becomes
            // the report's project and the standard project. Callers must only call this with a
            // non-empty projects list, because projects[0] is read.
            settings.tempProjectId = projects[0].LocalProjectId;
            settings.standardProjectId = projects[0].LocalProjectId;
            return 0;
        }

        /// <summary>
        /// Uses a singular message for one marked image and a plural message with the count for
        /// more than one; both confirm into DeleteImages.
        /// </summary>
        private void DeleteImagesDialog()
        {
            int count = naAdapter.imageIdsToDelete.Count;

            if (count == 1)
            {
                // One image
                AlertHelper.OkCancelDialog(ownerActivity, Resource.String.red_alert_delete_title, Resource.String.red_alert_content_single,
                    DeleteImages, CancelDeleteImages);
            }
            else
            {
                // More than one
                AlertHelper.OkCancelDialog(ownerActivity, GetString(Resource.String.red_alert_delete_title), GetString(Resource.String.red_alert_content_multiple, count),
                    DeleteImages, CancelDeleteImages);
            }
        }

        /// <summary>
        /// Public so callers outside this class can remove the image last opened from the grid.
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
        /// Removes every image the adapter has marked, then restores the title and the normal menu.
        /// </summary>
        private void DeleteImages(object sender, EventArgs e)
        {
            naAdapter.RemoveItems();

            if (editAvvik)
            {
                AvvikAddActivity.SetTitle(GetString(Resource.String.endre_avvik));
            }
            else
            {
                AvvikAddActivity.SetTitle(GetString(Resource.String.new_avvik));
            }

            menuCheckNone.SetVisible(false);
            menuCheckAll.SetVisible(false);
            menuSave.SetVisible(true);
            menuFullscreen.SetVisible(true);
        }

        private void CancelDeleteImages(object sender, EventArgs e)
        {
            CancelEditmode();
        }

        /// <summary>
        /// Confirming deletes the whole report; cancelling only closes the dialog.
        /// </summary>
        private void DeleteAvvikDialog()
        {
            AlertHelper.OkCancelDialog(ownerActivity, Resource.String.avvik_delete_dialog_title, Resource.String.avvik_delete_dialog_content,
                DeleteAvvik, null);
        }

        /// <summary>
        /// The id is read before deletion so it can still be returned. With a project and a
        /// non-empty title, the fields are first stored and a temporary copy is kept before
        /// deleting, and the result is Delete. Otherwise the report is deleted with the other flag
        /// and the result is DoNothing.
        /// </summary>
        private void DeleteAvvik(object sender, EventArgs e)
        {
            int avvikId = avvik.Id;
            Intent resultIntent = new Intent();

            if (projects.Count > 0 && avvikTitle.Text != string.Empty)
            {
                avvik.Cause = avvikCause.Text;
                avvik.Comments = "";
                avvik.Description = avvikDescription.Text;
                avvik.Hentet = false;
                avvik.IsInSync = false;
                avvik.IsLockedForEditing = false;
                avvik.LocalProjectID = settings.tempProjectId;
                avvik.Measures = avvikMeasures.Text;
                avvik.Title = avvikTitle.Text;
                avvik.ServerUserID = UserData.ServerUserId();
                avvik.ServerCompanyID = UserData.ServerComapanyId();
                Common.Update(avvik);
                settings.standardProjectId = settings.tempProjectId;
                Common.Update(settings);

                resultIntent.PutExtra(ActivityResult.name, ActivityResult.Delete);

                AvvikData.SetTempAvvik(avvik);
                AvvikData.DeleteAvvik(avvik, false);

            }
            else
            {
                resultIntent.PutExtra(ActivityResult.name, ActivityResult.DoNothing);
                AvvikData.DeleteAvvik(avvik, true);
            }

            resultIntent.PutExtra("id", avvikId);
            // Passes the activity's closeAfterFinished flag back to the caller under the key "c".
            resultIntent.PutExtra("c", ownerActivity.closeAfterFinished);
            ownerActivity.SetResult(Result.Ok, resultIntent);
            ownerActivity.Finish();
            ownerActivity.OverridePendingTransition(Resource.Transition.fragment_slide_left_enter, Resource.Transition.fragment_slide_left_exit);
        }

        /// <summary>
        /// Leaves selection mode in the adapter and restores the save and fullscreen items and the
        /// title for new or edited reports.
        /// </summary>
        public void CancelEditmode()
        {
            naAdapter.CancelEditMode();

            menuCheckNone.SetVisible(false);
            menuCheckAll.SetVisible(false);
            menuSave.SetVisible(true);
            menuFullscreen.SetVisible(true);

            if (editAvvik)
            {
                AvvikAddActivity.SetTitle(GetString(Resource.String.endre_avvik));
            }
            else
            {
                AvvikAddActivity.SetTitle(GetString(Resource.String.new_avvik));
            }
        }

        /// <summary>
        /// Checks run in order: a running image load, no projects, an empty title, a title over 20
        /// characters, then cause, measures or description over 400. Example: a 21-character title
        /// shows the too-many-characters message ending in "20." and nothing is stored.
        /// </summary>
        public void SaveAvvik()
        {
            if (Task != null && !Task.IsCompleted)
            {
                ownerActivity.ShowSnackbar();
            }
            else if (projects.Count == 0)
            {
                AlertHelper.OkAlert(ownerActivity, GetString(Resource.String.avvik_has_no_project));
            }
            else if (avvikTitle.Text == string.Empty)
            {
                Snackbar.Make(ownerActivity.parentView, Resource.String.avvik_empty_title, Snackbar.LengthShort).SetAction(Resource.String.okej, ownerActivity.SnackbarClose).Show();

            }
            else if (avvikTitle.Length() > 20)
            {
                Snackbar.Make(ownerActivity.parentView, GetString(Resource.String.avvik_too_many_chars_title) + "20.", Snackbar.LengthShort).SetAction(Resource.String.okej, ownerActivity.SnackbarClose).Show();
            }
            else if (avvikCause.Length() > 400 || avvikMeasures.Length() > 400 || avvikDescription.Length() > 400)
            {
                Snackbar.Make(ownerActivity.parentView, Resource.String.common_too_many_chars, Snackbar.LengthShort).SetAction(Resource.String.okej, ownerActivity.SnackbarClose).Show();
            }
            else
            {
                avvik.Cause = avvikCause.Text;
                avvik.Comments = "";
                avvik.Description = avvikDescription.Text;
                avvik.Hentet = false;
                avvik.IsInSync = false;
                avvik.IsLockedForEditing = false;
                avvik.LocalProjectID = settings.tempProjectId;
                avvik.Measures = avvikMeasures.Text;
                avvik.Title = avvikTitle.Text;
                avvik.ServerUserID = UserData.ServerUserId();
                avvik.ServerCompanyID = UserData.ServerComapanyId();
                Common.Update(avvik);
                // The saved project becomes the standard one, so the next new report defaults to
                // it.
                settings.standardProjectId = settings.tempProjectId;
                Common.Update(settings);
                Intent resultIntent = new Intent();

                if (editAvvik)
                {
                    resultIntent.PutExtra(ActivityResult.name, ActivityResult.Update);
                }
                else
                {
                    resultIntent.PutExtra(ActivityResult.name, ActivityResult.Add);
                }

                resultIntent.PutExtra("id", avvik.Id); // Send the id of avvik so that we can iterate through again.
                resultIntent.PutExtra("c", ownerActivity.closeAfterFinished);
                ownerActivity.SetResult(Result.Ok, resultIntent);
                ownerActivity.Finish();
                ownerActivity.OverridePendingTransition(Resource.Transition.fragment_slide_left_enter, Resource.Transition.fragment_slide_left_exit);
            }
        }

        /// <summary>
        /// Delete removes marked images while the adapter is in edit mode and the whole report
        /// otherwise. The fullscreen icon follows ShowHideToolbar: true shows the off icon.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.menu_avvik_save:
                    SaveAvvik();
                    break;
                case Resource.Id.menu_avvik_delete:
                    if (naAdapter.editMode)
                    {
                        DeleteImagesDialog();
                    }
                    else
                    {
                        DeleteAvvikDialog();
                    }
                    break;
                case Resource.Id.menu_avvik_checkuncheckall_no:
                    CancelEditmode();
                    break;
                case Resource.Id.menu_avvik_checkuncheckall_yes:
                    naAdapter.CheckAll();
                    break;
                case Resource.Id.menu_avvik_fullscreen:
                    if (ownerActivity.ShowHideToolbar())
                    {
                        item.SetIcon(Resource.Drawable.eye_toggle_off);
                    }
                    else
                    {
                        item.SetIcon(Resource.Drawable.eye_toggle_on);
                    }
                    break;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// The menu item fields are assigned only here, so handlers that use them rely on the menu
        /// having been created. Selection items start hidden, and the fullscreen icon matches the
        /// current toolbar state.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.menu_checkuncheckall, menu);
            menuCheckNone = menu.FindItem(Resource.Id.menu_avvik_checkuncheckall_no);
            menuCheckAll = menu.FindItem(Resource.Id.menu_avvik_checkuncheckall_yes);
            menuFullscreen = menu.FindItem(Resource.Id.menu_avvik_fullscreen);
            if (ownerActivity.toolbarIsHidden)
            {
                menuFullscreen.SetIcon(Resource.Drawable.eye_toggle_off);
            }
            else
            {
                menuFullscreen.SetIcon(Resource.Drawable.eye_toggle_on);
            }
            menuDelete = menu.FindItem(Resource.Id.menu_avvik_delete);
            menuSave = menu.FindItem(Resource.Id.menu_avvik_save);
            menuCheckAll.SetVisible(false);
            menuCheckNone.SetVisible(false);
            base.OnCreateOptionsMenu(menu, inflater);
        }


    }
    
}
