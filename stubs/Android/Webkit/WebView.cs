// Stand-in for Android.Webkit.WebView and WebSettings of Mono.Android: keeps the loaded URL; a page under
// file:///android_asset/ is read from Assets/ beside the app and shown to the device as plain text.
using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Views;

namespace Android.Webkit
{
    public class WebView : ViewGroup
    {
        const string assetPrefix = "file:///android_asset/";
        string url;

        public WebView(Context context) : base(context)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();

        public void LoadUrl(string url)
        {
            this.url = url;
        }

        internal override string Details()
        {
            if (url == null || !url.StartsWith(assetPrefix))
                return url == null ? "" : " " + url;
            string html = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Assets", url.Substring(assetPrefix.Length)));
            html = Regex.Replace(html, @"<(script|style)[^>]*>.*?</\1>|<[^>]+>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            return " " + url + ": " + Regex.Replace(WebUtility.HtmlDecode(html), @"\s+", " ").Trim();
        }
    }

    public class WebSettings : Java.Lang.Object
    {
        internal WebSettings()
        {
        }

        public bool JavaScriptEnabled { get; set; }
    }
}
