// Stand-in for Android.Content.ContentResolver of Mono.Android: opens the files behind file:// Uris and behind the
// app's FileProvider content:// Uris.
using System.IO;
using Android.Support.V4.Content;
using Uri = Android.Net.Uri;

namespace Android.Content
{
    public class ContentResolver : Java.Lang.Object
    {
        internal ContentResolver()
        {
        }

        public Stream OpenInputStream(Uri uri)
        {
            string path = uri.Scheme == "content" ? FileProvider.PathOf(uri) : uri.Path;
            return File.OpenRead(path);
        }
    }
}
