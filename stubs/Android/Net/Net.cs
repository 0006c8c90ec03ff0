// Stand-in for Android.Net.Uri, ConnectivityManager and NetworkInfo of Mono.Android: Uris as strings (file://,
// content://, http(s)://, market://); the network is there unless the device switched it off.
using System;
using Android.App;
using Android.OS;

namespace Android.Net
{
    public class Uri : Java.Lang.Object, IParcelable
    {
        readonly string text;

        internal Uri(string text)
        {
            this.text = text;
        }

        public static Uri Parse(string s)
        {
            return new Uri(s);
        }

        public static Uri FromFile(Java.IO.File f)
        {
            return new Uri(new System.Uri(f.AbsolutePath).AbsoluteUri);
        }

        internal string Scheme => text.Contains(':') ? text.Substring(0, text.IndexOf(':')) : null;

        public string Path => System.Uri.TryCreate(text, UriKind.Absolute, out var u) ? System.Uri.UnescapeDataString(u.AbsolutePath) : text;

        public override string ToString() => text;
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        internal ConnectivityManager()
        {
        }

        public NetworkInfo ActiveNetworkInfo => Host.Online ? new NetworkInfo() : null;
    }

    public class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo()
        {
        }

        public bool IsConnected => Host.Online;
    }
}
