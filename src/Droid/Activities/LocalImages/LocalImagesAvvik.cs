using Android.App;

namespace SysaVia.Droid.Activities.LocalImages
{
    /// <summary>
    /// LocalImagesActivity for the deviation (avvik) photos stored on the phone.
    /// </summary>
    [Activity(Label = "@string/local_images_avvik", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class LocalImagesAvvik : LocalImagesActivity
    {
        protected override bool IsAvvik => true;
    }
}
