// Stand-in for Android.Content.Context of Mono.Android: the app's access to resources, services and other screens.
using Android.App;
using Android.Content.PM;
using Android.Content.Res;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";
        public const string InputMethodService = "input_method";
        public const string NotificationService = "notification";

        public Resources Resources => Host.Resources;
        public Resources.Theme Theme => Host.Theme;
        public string GetString(int resId) => Resources.GetString(resId);
        public virtual Context ApplicationContext => Host.Application;
        public string PackageName => Host.Package.PackageName;
        public PackageManager PackageManager => Host.Package;
        public ContentResolver ContentResolver => Host.ContentResolver;
        public Java.Lang.Object GetSystemService(string name) => Host.GetSystemService(name);

        /// <summary>The app's external files folder (under the user's home, as the app's database).</summary>
        public Java.IO.File GetExternalFilesDir(string type)
        {
            var dir = new Java.IO.File(System.IO.Path.Combine(Host.ExternalStorage, "Android", "data", PackageName, "files", type ?? ""));
            dir.Mkdirs();
            return dir;
        }

        public void SendBroadcast(Intent intent) => Host.Record("broadcast", intent);
        public virtual void StartActivity(Intent intent) => Host.StartActivity(this, intent, -1, null);
        public ComponentName StartService(Intent service) => Host.StartService(this, service);
    }

    /// <summary>Stand-in for Android.Content.ContextWrapper: base of activities and services.</summary>
    public abstract class ContextWrapper : Context { }
}
