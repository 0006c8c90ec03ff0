using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using SysaVia.Droid.Activities.Photo;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace SysaVia.Droid.Activities.LocalImages
{
    /// <summary>
    /// Lists the newest note photos stored on the phone, each with its title; a tap opens the
    /// photo full screen. LocalImagesAvvik is the same screen for deviation photos.
    /// </summary>
    [Activity(Label = "@string/local_images_notes", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class LocalImagesActivity : AppCompatActivity
    {
        private LocalImagesAdapter adapter;

        /// <summary>
        /// True for the deviation photos of LocalImagesAvvik.
        /// </summary>
        protected virtual bool IsAvvik => false;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_local_images);

            Toolbar toolbar = FindViewById<Toolbar>(Resource.Id.localImagesToolbar);
            SetSupportActionBar(toolbar);
            toolbar.SetTitleTextColor((int)Color.White);
            Title = GetString(IsAvvik ? Resource.String.local_images_avvik : Resource.String.local_images_notes);

            RecyclerView recyclerView = FindViewById<RecyclerView>(Resource.Id.localImagesRecyclerView);
            recyclerView.SetLayoutManager(new LinearLayoutManager(this));
            adapter = new LocalImagesAdapter(IsAvvik);
            adapter.ItemClick += OnItemClick;
            recyclerView.SetAdapter(adapter);

            FindViewById<TextView>(Resource.Id.localImagesEmpty).Visibility = adapter.ItemCount == 0 ? ViewStates.Visible : ViewStates.Gone;
        }

        private void OnItemClick(object sender, int position)
        {
            FullscreenPhotoActivity.isAvvik = IsAvvik;
            FullscreenPhotoActivity.imageId = adapter.imageIds[position];

            StartActivity(new Intent(this, typeof(FullscreenPhotoActivity)));
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
            // Settings opened this screen sliding in from the right, so it leaves the same way.
            OverridePendingTransition(Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
        }
    }
}
