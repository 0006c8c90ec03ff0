// Stand-in for Android.Support.V4.Widget.SwipeRefreshLayout of the Android Support library (v4): pull-to-refresh,
// raised by the device through PullToRefresh().
using System;
using Android.Content;
using Android.Views;

namespace Android.Support.V4.Widget
{
    public class SwipeRefreshLayout : ViewGroup
    {
        public SwipeRefreshLayout(Context context) : base(context)
        {
        }

        public event EventHandler Refresh;

        public bool Refreshing { get; set; }

        public void SetColorSchemeResources(params int[] colorResIds)
        {
        }

        /// <summary>Device: the user pulls down; shows the spinner and raises Refresh. False when disabled or nobody listens.</summary>
        internal bool PullToRefresh()
        {
            if (!Enabled || Refresh == null)
                return false;
            Refreshing = true;
            Refresh(this, EventArgs.Empty);
            return true;
        }

        internal override string Details()
        {
            return Refreshing ? " (refreshing)" : "";
        }
    }
}
