using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Support.V7.App;
using Android.Widget;
using SysaVia.Data;

namespace SysaVia.Droid.Activities.Photo
{
    /// <summary>
    /// Shows one stored photo over the whole screen; Back returns to the screen that opened it.
    /// </summary>
    [Activity(Label = "@string/image", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class FullscreenPhotoActivity : AppCompatActivity
    {
        /// <summary>
        /// Both must be set by the caller before starting this activity: isAvvik chooses the
        /// deviation image table (true) or the note image table (false), imageId is the ImageId.
        /// </summary>
        public static bool isAvvik;
        public static int imageId;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_fullscreen_photo);

            byte[] image = isAvvik ? AvvikImageData.GetAvvikImage(imageId)?.Image : NoteImageData.GetNoteImage(imageId)?.Image;

            // A photo deleted meanwhile leaves nothing to show.
            if (image == null)
            {
                Finish();
                return;
            }

            Bitmap bitmap = BitmapFactory.DecodeByteArray(image, 0, image.Length);
            FindViewById<ImageView>(Resource.Id.fullscreenPhotoImage).SetImageBitmap(bitmap);
        }
    }
}
