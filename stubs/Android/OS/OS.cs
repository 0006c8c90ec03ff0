// Stand-in for Android.OS (Build, Build.VERSION, BuildVersionCodes, Bundle, Environment, IBinder, IParcelable) of
// Mono.Android: the phone runs Android 9 (API 28); shared storage is $HOME/sdcard.
using System.IO;

namespace Android.OS
{
    public class Build : Java.Lang.Object
    {
        public static string Model => "Stand-in phone";

        public class VERSION : Java.Lang.Object
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
            public static string Release => "9";
        }
    }

    public enum BuildVersionCodes
    {
        JellyBeanMr2 = 18,
        Lollipop = 21,
        M = 23,
        N = 24,
        O = 26,
        P = 28
    }

    /// <summary>Saved state (never any here: every activity starts fresh) and fragment arguments.</summary>
    public class Bundle : Java.Lang.Object
    {
        readonly System.Collections.Generic.Dictionary<string, int> ints = new System.Collections.Generic.Dictionary<string, int>();

        public void PutInt(string key, int value) => ints[key] = value;

        public int GetInt(string key) => ints.TryGetValue(key, out int value) ? value : 0;
    }

    public class Environment : Java.Lang.Object
    {
        public const string DirectoryPictures = "Pictures";

        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            return new Java.IO.File(Path.Combine(App.Host.ExternalStorage, type));
        }
    }

    public interface IBinder
    {
    }

    public interface IParcelable
    {
    }
}
