// Stand-in for Android.Support.V4.App.Fragment of the Android Support library (v4): a part of an activity's screen
// with its lifecycle (OnAttach, OnCreate, OnCreateView, OnViewCreated, OnCreateOptionsMenu; OnDestroy, OnDetach
// when removed), driven by its FragmentManager on the UI thread.
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace Android.Support.V4.App
{
    public class Fragment : Java.Lang.Object
    {
        bool hasOptionsMenu;
        FragmentManager child;

        public Fragment()
        {
        }

        public FragmentActivity Activity { get; internal set; }

        /// <summary>The arguments given by whoever made the fragment.</summary>
        public Bundle Arguments { get; set; }

        public Context Context => Activity;

        public Resources Resources => Host.Resources;

        /// <summary>The manager this fragment was added to.</summary>
        public FragmentManager FragmentManager { get; internal set; }

        /// <summary>Manages the fragments inside this one (e.g. the pages of a ViewPager).</summary>
        public FragmentManager ChildFragmentManager => child ??= new FragmentManager(Activity, this);

        public Java.Lang.Object EnterTransition { internal get; set; }
        public Java.Lang.Object ExitTransition { internal get; set; }
        public Java.Lang.Object SharedElementEnterTransition { internal get; set; }
        public Java.Lang.Object SharedElementReturnTransition { internal get; set; }

        public bool HasOptionsMenu
        {
            internal get => hasOptionsMenu;
            set
            {
                if (hasOptionsMenu == value)
                    return;
                hasOptionsMenu = value;
                if (IsAdded)
                    Activity.InvalidateMenu();
            }
        }

        /// <summary>Added, with its view shown.</summary>
        public bool IsVisible => IsAdded && View != null && View.Visibility == ViewStates.Visible;

        public string GetString(int resId) => Resources.GetString(resId);

        public string GetString(int resId, params object[] formatArgs) => Resources.GetString(resId, formatArgs);

        public virtual Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return null;
        }

        public virtual void OnAttach(Context context)
        {
        }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual void OnViewCreated(Android.Views.View view, Bundle savedInstanceState)
        {
        }

        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item)
        {
            return false;
        }

        public virtual void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Runtime.GeneratedEnum] Permission[] grantResults)
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void OnDetach()
        {
        }

        /// <summary>Every permission is granted; the answer comes at the next turn of the UI thread.</summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            Host.Post(() => OnRequestPermissionsResult(requestCode, permissions, System.Array.ConvertAll(permissions, p => Permission.Granted)));
        }

        public void StartActivity(Intent intent)
        {
            Activity.StartActivity(intent);
        }

        /// <summary>The result comes to this fragment's OnActivityResult (through its activity's).</summary>
        public void StartActivityForResult(Intent intent, int requestCode)
        {
            Host.StartActivity(Activity, intent, requestCode, this);
        }

        // ---- run by the FragmentManager ----

        internal Android.Views.View View;
        internal int ContainerId;
        internal string Tag;
        internal bool Attached;

        internal bool IsAdded => FragmentManager != null && FragmentManager.Added.Contains(this);

        internal FragmentManager Children => child;
    }
}
