// Stand-in for Android.Widget.Toast of Mono.Android: shown toasts are recorded for the device to print.
using System.Collections.Generic;
using Android.Content;

namespace Android.Widget
{
    public class Toast : Java.Lang.Object
    {
        static readonly List<string> shown = new List<string>();
        readonly string text;

        Toast(string text)
        {
            this.text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast(text);
        }

        public void Show()
        {
            lock (shown)
                shown.Add(text);
        }

        /// <summary>Device: the texts of the toasts shown since the last call.</summary>
        internal static List<string> Drain()
        {
            lock (shown)
            {
                var list = new List<string>(shown);
                shown.Clear();
                return list;
            }
        }
    }

    public enum ToastLength
    {
        Short = 0
    }
}
