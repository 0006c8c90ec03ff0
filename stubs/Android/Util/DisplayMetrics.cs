// Stand-in for Android.Util.DisplayMetrics of Mono.Android: the screen density of the device (one pixel per dp).
namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 1f;
    }
}
