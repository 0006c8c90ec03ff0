// Stand-in for Android.Support.Design.Widget.NavigationView of the Android Support library (design): the drawer's
// menu (app:menu) and header (app:headerLayout, its first child); the device chooses items via SelectItem.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Views;
using Android.Widget;

namespace Android.Support.Design.Widget
{
    public class NavigationView : FrameLayout
    {
        public NavigationView(Context context) : base(context)
        {
        }

        public IMenu Menu { get; } = new Android.Views.Menu();

        public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;

        public View GetHeaderView(int index)
        {
            return GetChildAt(index);
        }

        /// <summary>Device: the user taps this drawer item; raises NavigationItemSelected. False when nobody listens.</summary>
        internal bool SelectItem(IMenuItem item)
        {
            if (NavigationItemSelected == null)
                return false;
            NavigationItemSelected(this, new NavigationItemSelectedEventArgs(item));
            return true;
        }

        internal override void Inflated(Func<string, string> attr)
        {
            if (attr("headerLayout") != null)
                LayoutInflater.From(Context).Inflate(Resources.IdOfReference(attr("headerLayout")), this, true);
            if (attr("menu") != null)
                new MenuInflater(Context).Inflate(Resources.IdOfReference(attr("menu")), Menu);
        }

        public class NavigationItemSelectedEventArgs : EventArgs
        {
            internal NavigationItemSelectedEventArgs(IMenuItem menuItem)
            {
                MenuItem = menuItem;
            }

            public IMenuItem MenuItem { get; }
        }
    }
}
