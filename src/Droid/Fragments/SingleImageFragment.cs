/*
 * Shows one note image with an editable title and note. The user can rotate it in 90-degree steps,
 * save it or delete it, then return to the owning NoteAddActivity, whose requestCode says what
 * happened. The image id arrives through the static noteImageID, which must be set before the view
 * is created, because Setup loads the image from it. Rotation is always applied to the original
 * bytes using the accumulated angle, and the rotated JPEG bytes wait in rotatedImage until a save
 * writes them through NoteImageData's record type. Delete only sets the Delete code and goes back.
 */
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Views.InputMethods;
using SysaVia.Droid.Activities.Avvik;
using System;
using Android.Graphics;
using SysaVia.Data;
using Android.Widget;
using Android.Support.V7.Widget;
using SysaVia.Droid.Activities.Note;
using SysaVia.Model;
using SysaVia.Droid.Activities.Photo;
using Android.Content;
using System.IO;

namespace SysaVia.Droid.Fragments
{
    public class SingleImageFragment : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Static, so its value is shared by every instance and stays set between openings of the
        /// fragment.
        /// </summary>
        public static int noteImageID;
        NoteImages noteImage;
        ImageView imageview;
        AppCompatEditText title;
        AppCompatEditText note;

        byte[] originalImage;
        byte[] rotatedImage;
        /// <summary>
        /// Accumulated degrees: each left rotation subtracts 90 and each right one adds 90. Left
        /// then right returns to 0, which save treats as unchanged.
        /// </summary>
        float rotation;
        NoteAddActivity ownerActivity;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            ownerActivity = (NoteAddActivity)context;
            // Reset on each attach, so leaving without saving or deleting reports DoNothing.
            ownerActivity.requestCode = RequestCode.DoNothing;
        }

        public override void OnDetach()
        {
            base.OnDetach();

            imageview.Dispose();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var v = inflater.Inflate(Resource.Layout.single_image_fragment, container, false);
            HasOptionsMenu = true;

            imageview = v.FindViewById<ImageView>(Resource.Id.imageview);
            title = v.FindViewById<AppCompatEditText>(Resource.Id.image_title);
            note = v.FindViewById<AppCompatEditText>(Resource.Id.image_note);

            imageview.Clickable = true;

            imageview.Click += (sender, e) =>
            {
                // isAvvik is false here, unlike the record image fragment; the id goes across
                // through a static field.
                FullscreenPhotoActivity.isAvvik = false;
                FullscreenPhotoActivity.imageId = noteImageID;

                StartActivity(new Intent(ownerActivity, typeof(FullscreenPhotoActivity)));
            };

            return v;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            Setup();
        }

        void Setup()
        {
            // Keeps the soft keyboard closed while the title and note fields are shown.
            ownerActivity.Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);

            rotation = 0;

            noteImage = NoteImageData.GetNoteImage(noteImageID);
            originalImage = noteImage.Image;
            Bitmap bitmap = BitmapFactory.DecodeByteArray(noteImage.Image, 0, noteImage.Image.Length);
            imageview.SetImageBitmap(bitmap);
            title.Text = noteImage.Imagetitle;
            // Places the caret after the existing title text.
            title.SetSelection(title.Text.Length);
            note.Text = noteImage.Imagenote;

            NoteAddActivity.SetTitle(GetString(Resource.String.image));

            bitmap.Dispose();

            AlertHelper.ShowInfomessage(ownerActivity, Resource.String.info_head_bildekommentar, Resource.String.info_content_bildekommentar, Messagecodes.FirstViewSingleImage);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.singleavvikimage_menu, menu);
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;

            switch (id)
            {
                case Resource.Id.save:

                    // Any nonzero angle, including a full turn such as 360, stores rotatedImage
                    // and reports UpdateImage. Zero keeps the stored bytes and reports Update.
                    if (rotation > 0 || rotation < 0)
                    {
                        noteImage.Image = rotatedImage;
                        ownerActivity.requestCode = RequestCode.UpdateImage;
                    }
                    else
                    {
                        ownerActivity.requestCode = RequestCode.Update;
                    }

                    noteImage.Imagetitle = title.Text;
                    noteImage.Imagenote = note.Text;

                    // Title and note are written on every save, whether or not the image was
                    // rotated.
                    Data.Common.Update<NoteImages>(noteImage);

                    ////hide keyboard
                    var v = ownerActivity.CurrentFocus;
                    if (v != null)
                    {
                        var inputManager = (InputMethodManager)ownerActivity.GetSystemService(Context.InputMethodService);
                        inputManager.HideSoftInputFromWindow(v.WindowToken, HideSoftInputFlags.None);
                    }

                    ownerActivity.OnBackPressed();

                    break;

                case Resource.Id.delete_image:

                    DeleteImagesDialog();
                    break;

                case Resource.Id.rotateLeft:

                    rotation -= 90;
                    RotateImage();

                    break;

                case Resource.Id.rotateRight:

                    rotation += 90;
                    RotateImage();

                    break;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Decodes the original bytes every time and rotates them by the total angle, encoding the
        /// result as JPEG at quality 100. At 90 degrees, a 4000x3000 image becomes 3000x4000.
        /// </summary>
        void RotateImage()
        {
            Bitmap bmp = BitmapFactory.DecodeByteArray(originalImage, 0, originalImage.Length);

            Matrix matrix = new Matrix();
            matrix.SetRotate(rotation);
            // bmp now refers to the rotated bitmap, so the Dispose below applies to that one.
            bmp = Bitmap.CreateBitmap(bmp, 0, 0, bmp.Width, bmp.Height, matrix, true);

            imageview.SetImageBitmap(bmp);

            MemoryStream stream = new MemoryStream();
            bmp.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
            rotatedImage = stream.ToArray();

            stream.Flush();
            bmp.Dispose();
        }

        void DeleteImagesDialog()
        {
            AlertHelper.OkCancelDialog(ownerActivity, Resource.String.ok, Resource.String.cancel, DeleteImage);
        }

        /// <summary>
        /// Hides the keyboard, sets the Delete code, then goes back; no data is changed in this
        /// method.
        /// </summary>
        void DeleteImage(Object sender, EventArgs e)
        {
            /////hide keyboard
            var v = ownerActivity.CurrentFocus;
            if (v != null)
            {
                var inputManager = (InputMethodManager)ownerActivity.GetSystemService(Context.InputMethodService);
                inputManager.HideSoftInputFromWindow(v.WindowToken, HideSoftInputFlags.None);
            }

            ownerActivity.requestCode = RequestCode.Delete;
            ownerActivity.OnBackPressed();
        }
    }
}
