// Stand-in for Android.Content.PM.PackageManager, PackageInfo, ResolveInfo, Permission and the flag enums of
// Mono.Android: the package's name and version come from the AndroidManifest.xml copied beside the app; the phone
// has a camera, gallery, browser, store and mail app for the intents the app sends out.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace Android.Content.PM
{
    public class PackageManager : Java.Lang.Object
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
        readonly Lazy<XElement> manifest = new Lazy<XElement>(() => XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml")).Root);

        internal PackageManager()
        {
        }

        internal string PackageName => (string)manifest.Value.Attribute("package");

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            return new PackageInfo
            {
                VersionName = (string)manifest.Value.Attribute(android + "versionName"),
                VersionCode = (int)manifest.Value.Attribute(android + "versionCode")
            };
        }

        public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags)
        {
            var list = new List<ResolveInfo>();
            if (Resolve(intent) != null)
                list.Add(new ResolveInfo());
            return list;
        }

        /// <summary>The activity that handles the intent: an activity of the app, or one of the phone's apps.</summary>
        internal ComponentName Resolve(Intent intent)
        {
            if (intent.Component != null)
                return new ComponentName(intent.Component.FullName);
            switch (intent.ActionName)
            {
                case Provider.MediaStore.ActionImageCapture: return new ComponentName("camera");
                case Intent.ActionGetContent: return new ComponentName("gallery");
                case Intent.ActionView: return new ComponentName("browser");
                case Intent.ActionSend: return new ComponentName("mail");
                default: return null;
            }
        }
    }

    public class PackageInfo : Java.Lang.Object
    {
        public int VersionCode;
        public string VersionName;
    }

    public class ResolveInfo : Java.Lang.Object
    {
    }

    public enum Permission
    {
        Granted = 0,
        Denied = -1
    }

    [Flags]
    public enum PackageInfoFlags
    {
        MatchDefaultOnly = 0x10000
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }
}
