// Stand-in for Android.Support.Graphics.Drawable.VectorDrawableCompat of the Android Support library: a vector
// drawable resource (here only its id).
using Android.Content.Res;

namespace Android.Support.Graphics.Drawable
{
    public class VectorDrawableCompat : Android.Graphics.Drawables.Drawable
    {
        public static VectorDrawableCompat Create(Resources res, int resId, Resources.Theme theme)
        {
            return new VectorDrawableCompat { ResourceId = resId };
        }
    }
}
