// Stand-in for Android.Support.V7.App.AppCompatActivity and ActionBarDrawerToggle of the Android Support library
// (v7 AppCompat): a toolbar set as the action bar shows the activity's title (unless the layout gave it one) and
// holds its options menu. The drawer toggle has nothing to draw; the device opens drawers itself.
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Views;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace Android.Support.V7.App
{
    public class AppCompatActivity : FragmentActivity
    {
        bool titleFromLayout;

        public AppCompatActivity()
        {
        }

        internal Toolbar Toolbar { get; private set; }

        public void SetSupportActionBar(Toolbar toolbar)
        {
            Toolbar = toolbar;
            titleFromLayout = toolbar.Title != null;
            if (!titleFromLayout)
                toolbar.Title = Title;
            InvalidateMenu();
        }

        internal override IMenu OptionsMenu => Toolbar?.Menu ?? base.OptionsMenu;

        internal override void TitleChanged(string value)
        {
            if (Toolbar != null && !titleFromLayout)
                Toolbar.Title = value;
        }
    }

    public class ActionBarDrawerToggle : Java.Lang.Object, DrawerLayout.IDrawerListener
    {
        public ActionBarDrawerToggle(Android.App.Activity activity, DrawerLayout drawerLayout, Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes)
        {
        }

        public void SyncState()
        {
        }
    }
}
