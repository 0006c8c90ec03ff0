// Stand-in for Android.Widget.ImageView and ImageButton of Mono.Android: remembers which drawable resource
// (android:src, app:srcCompat, SetImageResource) or bitmap it shows.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Views;

namespace Android.Widget
{
    public class ImageView : View
    {
        int resource;
        Bitmap bitmap;

        public ImageView(Context context) : base(context)
        {
        }

        public void SetImageResource(int resId)
        {
            resource = resId;
            bitmap = null;
        }

        public void SetImageBitmap(Bitmap bm)
        {
            bitmap = bm;
            resource = 0;
        }

        internal override void Inflated(Func<string, string> attr)
        {
            // Only srcCompat (preferred) and src are read here; Android's ImageView also applies
            // attributes such as scaleType and tint.
            resource = Resources.IdOfReference(attr("srcCompat") ?? attr("src"));
        }

        internal override string Details()
        {
            return bitmap != null ? $" (photo {bitmap.Width}x{bitmap.Height})" : resource != 0 ? " " + Resources.NameOf(resource) : "";
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
        }
    }
}
