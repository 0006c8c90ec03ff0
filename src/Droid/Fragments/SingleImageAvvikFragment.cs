/*
 * Shows one record image with an editable title and note. The user can rotate it in 90-degree
 * steps, save it or delete it, then return to the owning AvvikAddActivity, whose requestCode says
 * what happened. The image id arrives through the static avvikImageID, which must be set before
 * the view is created, because Setup loads the image from it. Rotation is always applied to the
 * original bytes using the accumulated angle, and the rotated JPEG bytes wait in rotatedImage
 * until a save writes them. Delete only sets the Delete code and goes back; the record itself is
 * not changed here.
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
    public class SingleImageAvvikFragment : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Static, so its value is shared by every instance and stays set between openings of the
        /// fragment.
        /// </summary>
        public static int avvikImageID;
        AvvikImages avvikImage;
        ImageView imageview;
        AppCompatEditText title;
        AppCompatEditText note;

        byte[] originalImage;
        byte[] rotatedImage;
        /// <summary>
        /// Accumulated degrees: each left rotation subtracts 90 and each right one adds 90. Left
        /// then right returns to 0, which save treats as unchanged; three right rotations give 270.
        /// </summary>
        float rotation;
        AvvikAddActivity ownerActivity;

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            ownerActivity = (AvvikAddActivity)context;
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
                // isAvvik is set to true here and to false in the note image fragment; the id goes
                // across through a static field as well.
                FullscreenPhotoActivity.isAvvik = true;
                FullscreenPhotoActivity.imageId = avvikImageID;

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

            avvikImage = AvvikImageData.GetAvvikImage(avvikImageID);
            originalImage = avvikImage.Image;
            Bitmap bitmap = BitmapFactory.DecodeByteArray(avvikImage.Image, 0, avvikImage.Image.Length);
            imageview.SetImageBitmap(bitmap);
            title.Text = avvikImage.Imagetitle;
            // Places the caret after the existing title text.
            title.SetSelection(title.Text.Length);
            note.Text = avvikImage.Imagenote;

            AvvikAddActivity.SetTitle(GetString(Resource.String.image));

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
                        avvikImage.Image = rotatedImage;
                        ownerActivity.requestCode = RequestCode.UpdateImage;
                    }
                    else
                    {
                        ownerActivity.requestCode = RequestCode.Update;
                    }

                    avvikImage.Imagetitle = title.Text;
                    avvikImage.Imagenote = note.Text;

                    Data.Common.Update<AvvikImages>(avvikImage);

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
        /// Decodes the original bytes every time and rotates them by the total angle, so repeated
        /// rotations never rework an already re-encoded image. Both bitmaps are disposed once the
        /// JPEG bytes are taken. At -90, a 4000x3000 image becomes 3000x4000 before being encoded
        /// at quality 100.
        /// </summary>
        void RotateImage()
        {
            Bitmap source = BitmapFactory.DecodeByteArray(originalImage, 0, originalImage.Length);

            Matrix matrix = new Matrix();
            matrix.SetRotate(rotation);
            Bitmap bmp = Bitmap.CreateBitmap(source, 0, 0, source.Width, source.Height, matrix, true);

            imageview.SetImageBitmap(bmp);

            MemoryStream stream = new MemoryStream();
            bmp.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
            rotatedImage = stream.ToArray();

            stream.Flush();
            bmp.Dispose();
            source.Dispose();
        }

        void DeleteImagesDialog()
        {
            AlertHelper.OkCancelDialog(Activity, Resource.String.ok, Resource.String.cancel, DeleteImage);
        }

        /// <summary>
        /// Hides the keyboard, sets the Delete code, then goes back; no data is changed in this
        /// method.
        /// </summary>
        void DeleteImage(Object sender, EventArgs e)
        {
            ////hide keyboard
            var v = ownerActivity.CurrentFocus;
            if (v != null)
            {
                var inputManager = (InputMethodManager)ownerActivity.GetSystemService(Context.InputMethodService);
                inputManager.HideSoftInputFromWindow(v.WindowToken, HideSoftInputFlags.None);
            }

            ownerActivity.requestCode = RequestCode.Delete;

            Activity.OnBackPressed();
        }
    }
}
