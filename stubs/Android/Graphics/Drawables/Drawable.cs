// Stand-in for Android.Graphics.Drawables.Drawable of Mono.Android: an image; here only the resource it came from.
namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        /// <summary>The drawable resource id, 0 when not from a resource.</summary>
        internal int ResourceId { get; set; }
    }
}
