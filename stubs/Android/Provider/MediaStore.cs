// Stand-in for Android.Provider.MediaStore of Mono.Android: the camera intent's action and output extra.
namespace Android.Provider
{
    public class MediaStore : Java.Lang.Object
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";
    }
}
