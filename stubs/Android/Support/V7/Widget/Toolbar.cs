// Stand-in for Android.Support.V7.Widget.Toolbar of the Android Support library (v7 AppCompat): a title
// (app:title or set by code) and the menu shown in it (the activity's options menu after SetSupportActionBar).
using System;
using Android.Content;
using Android.Content.Res;
using Android.Views;

namespace Android.Support.V7.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context)
        {
        }

        public IMenu Menu { get; } = new Android.Views.Menu();

        public string Title { internal get; set; }

        public void SetTitleTextColor(int color)
        {
        }

        internal override void Inflated(Func<string, string> attr)
        {
            Title = Resources.App.Text(attr("title"));
        }

        internal override string Details()
        {
            return Title != null ? $" \"{Title}\"" : "";
        }
    }
}
