// Stand-in for Android.Support.V4.Widget.DrawerLayout of the Android Support library (v4): the first child is the
// content, the others are drawers, seen only while the drawer is open (it starts closed).
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;

namespace Android.Support.V4.Widget
{
    using View = Android.Views.View;

    public class DrawerLayout : ViewGroup
    {
        bool open;

        public DrawerLayout(Context context) : base(context)
        {
        }

        public void AddDrawerListener(IDrawerListener listener)
        {
        }

        public bool IsDrawerOpen(int gravity)
        {
            return open;
        }

        public void CloseDrawer(int gravity)
        {
            open = false;
        }

        /// <summary>Device (or the drawer toggle): opens the drawer.</summary>
        internal void OpenDrawer(int gravity)
        {
            open = true;
        }

        internal override IEnumerable<View> ShownChildren => open ? base.ShownChildren : base.ShownChildren.Take(1);

        public interface IDrawerListener
        {
        }
    }
}
