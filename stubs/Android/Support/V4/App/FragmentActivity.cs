// Stand-in for Android.Support.V4.App.FragmentActivity and ActivityCompat of the Android Support library (v4): an
// activity hosting support fragments: their views are made once it is started, Back pops their back stack first,
// their options menus fill its menu, and results of requests a fragment started go to that fragment.
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;

namespace Android.Support.V4.App
{
    public class FragmentActivity : Activity
    {
        FragmentManager fragments;
        readonly List<Fragment> requesters = new List<Fragment>();

        public FragmentManager SupportFragmentManager => fragments ??= new FragmentManager(this, null);

        internal bool IsStarted { get; private set; }

        public override void OnBackPressed()
        {
            if (!SupportFragmentManager.PopNow())
                base.OnBackPressed();
        }

        protected override void OnActivityResult(int requestCode, [Runtime.GeneratedEnum] Result resultCode, Intent data)
        {
            int index = (requestCode >> 16) - 1;
            if (index < 0 || index >= requesters.Count)
                return;
            var fragment = requesters[index];
            if (fragment.Activity == this)
                fragment.OnActivityResult(requestCode & 0xffff, (int)resultCode, data);
        }

        internal override int EncodeRequest(int requestCode, Fragment fragment)
        {
            if (fragment == null)
                return requestCode;
            requesters.Add(fragment);
            return (requesters.Count << 16) | (requestCode & 0xffff);
        }

        internal override void Started()
        {
            IsStarted = true;
            SupportFragmentManager.CreateViews();
            base.Started();
        }

        internal override void Destroy()
        {
            base.Destroy();
            fragments?.DestroyAll();
        }

        /// <summary>The fragments on screen, in order, children after their parent.</summary>
        internal IEnumerable<Fragment> ShownFragments => fragments?.Shown() ?? Enumerable.Empty<Fragment>();

        internal override void BuildMenu()
        {
            base.BuildMenu();
            var inflater = new MenuInflater(this);
            foreach (var f in ShownFragments.Where(f => f.HasOptionsMenu).ToList())
                f.OnCreateOptionsMenu(OptionsMenu, inflater);
        }

        internal override bool MenuItemSelected(IMenuItem item)
        {
            return ShownFragments.Where(f => f.HasOptionsMenu).ToList().Any(f => f.OnOptionsItemSelected(item));
        }
    }

    public class ActivityCompat : Content.ContextCompat
    {
        /// <summary>Every permission is granted; the answer comes at the next turn of the UI thread.</summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            Android.App.Host.Post(() => activity.RequestPermissionsResult(requestCode, permissions));
        }
    }
}
