// Stand-in for Android.Support.V4.App.FragmentPagerAdapter of the Android Support library (v4): the pages of a
// ViewPager are fragments of the given (child) manager, tagged by position; a page out of reach is detached.
using Android.Views;

namespace Android.Support.V4.App
{
    public abstract class FragmentPagerAdapter : V4.View.PagerAdapter
    {
        readonly FragmentManager manager;
        FragmentTransaction current;

        protected FragmentPagerAdapter(FragmentManager fm)
        {
            manager = fm;
        }

        public abstract Fragment GetItem(int position);

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            current ??= manager.BeginTransaction();
            string tag = "android:switcher:" + container.Id + ":" + position;
            var fragment = manager.FindFragmentByTag(tag);
            if (fragment != null)
                current.Add(container.Id, fragment, tag);
            else
                current.Add(container.Id, fragment = GetItem(position), tag);
            return fragment;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            current ??= manager.BeginTransaction();
            current.Detach((Fragment)@object);
        }

        public override bool IsViewFromObject(Android.Views.View view, Java.Lang.Object @object)
        {
            return ((Fragment)@object).View == view;
        }

        public override void FinishUpdate(ViewGroup container)
        {
            current?.CommitNow();
            current = null;
        }
    }
}
