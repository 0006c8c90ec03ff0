// Stand-in for Android.Content.Intent, ClipData, ComponentName, ActivityFlags, ActivityNotFoundException and
// DialogClickEventArgs of Mono.Android: what to start (an activity or service of the app by type, or an action for
// an app outside the project) with its extras.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content.PM;
using Android.OS;
using Uri = Android.Net.Uri;

namespace Android.Content
{
    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionMediaScannerScanFile = "android.intent.action.MEDIA_SCANNER_SCAN_FILE";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ExtraAllowMultiple = "android.intent.extra.ALLOW_MULTIPLE";
        public const string ExtraBcc = "android.intent.extra.BCC";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        internal const string ActionChooser = "android.intent.action.CHOOSER";

        internal readonly Dictionary<string, object> Extras = new Dictionary<string, object>();
        internal Type Component;
        internal string ActionName, MimeType;
        internal ActivityFlags Flags;
        internal Intent ChooserTarget;

        public Intent()
        {
        }

        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public Intent(string action)
        {
            ActionName = action;
        }

        public Intent(string action, Uri uri)
        {
            ActionName = action;
            Data = uri;
        }

        public ClipData ClipData { get; internal set; }

        public Uri Data { get; private set; }

        /// <summary>
        /// The title is dropped here, unlike Android, whose chooser shows it as its heading.
        /// </summary>
        public static Intent CreateChooser(Intent target, string title)
        {
            return new Intent(ActionChooser) { ChooserTarget = target };
        }

        public ComponentName ResolveActivity(PackageManager pm)
        {
            return pm.Resolve(this);
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent SetAction(string action)
        {
            ActionName = action;
            return this;
        }

        /// <summary>
        /// This sets the data and keeps any MIME type set earlier, unlike Android, whose setData
        /// clears that type.
        /// </summary>
        public Intent SetData(Uri data)
        {
            Data = data;
            return this;
        }

        /// <summary>
        /// This keeps any data set earlier, unlike Android, whose setType clears the data.
        /// </summary>
        public Intent SetType(string type)
        {
            MimeType = type;
            return this;
        }

        public Intent PutExtra(string name, IParcelable value) => Put(name, value);

        public Intent PutExtra(string name, bool value) => Put(name, value);

        public Intent PutExtra(string name, int value) => Put(name, value);

        public Intent PutExtra(string name, string value) => Put(name, value);

        public Intent PutExtra(string name, string[] value) => Put(name, value);

        internal Intent Put(string name, object value)
        {
            Extras[name] = value;
            return this;
        }

        public bool GetBooleanExtra(string name, bool defaultValue)
        {
            return Extras.TryGetValue(name, out var v) && v is bool b ? b : defaultValue;
        }

        public int GetIntExtra(string name, int defaultValue)
        {
            return Extras.TryGetValue(name, out var v) && v is int i ? i : defaultValue;
        }

        /// <summary>Device: one line about the intent (action, data, type, extras).</summary>
        internal string Describe()
        {
            var parts = new List<string>();
            if (Component != null)
                parts.Add(Component.Name);
            if (ActionName != null)
                parts.Add(ActionName);
            if (Data != null)
                parts.Add(Data.ToString());
            if (MimeType != null)
                parts.Add("type " + MimeType);
            foreach (var e in Extras)
                parts.Add(e.Key + "=" + (e.Value is string[] a ? string.Join(",", a) : e.Value?.ToString()?.Replace("\n", " | ")));
            return string.Join(" ", parts);
        }
    }

    public class ClipData : Java.Lang.Object
    {
        readonly List<Item> items;

        internal ClipData(IEnumerable<Uri> uris)
        {
            items = uris.Select(u => new Item(u)).ToList();
        }

        public int ItemCount => items.Count;

        public Item GetItemAt(int index)
        {
            return items[index];
        }

        public class Item : Java.Lang.Object
        {
            internal Item(Uri uri)
            {
                Uri = uri;
            }

            public Uri Uri { get; }
        }
    }

    public class ComponentName : Java.Lang.Object
    {
        internal ComponentName(string className)
        {
            ClassName = className;
        }

        internal string ClassName { get; }
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 1,
        GrantWriteUriPermission = 2,
        ClearTask = 0x8000,
        ClearTop = 0x04000000,
        NewTask = 0x10000000
    }

    public class ActivityNotFoundException : Exception
    {
    }

    public class DialogClickEventArgs : EventArgs
    {
        internal DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }
}
