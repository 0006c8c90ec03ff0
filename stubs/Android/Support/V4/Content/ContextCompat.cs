// Stand-in for Android.Support.V4.Content.ContextCompat and FileProvider of the Android Support library (v4):
// permissions are all granted; FileProvider shares files under the roots of Resources/xml/file_paths.xml as
// content://<authority>/<root name>/<path> Uris, which the ContentResolver maps back to the file.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Uri = Android.Net.Uri;

namespace Android.Support.V4.Content
{
    public class ContextCompat : Java.Lang.Object
    {
        public static Permission CheckSelfPermission(Context context, string permission)
        {
            return Permission.Granted;
        }
    }

    public class FileProvider : Java.Lang.Object
    {
        /// <summary>The shared roots: name and folder.</summary>
        static (string name, string dir)[] Roots()
        {
            var doc = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "xml", "file_paths.xml"));
            return doc.Root.Elements().Select(e =>
            {
                string root = e.Name.LocalName == "external-files-path" ? Host.Application.GetExternalFilesDir(null).Path : Host.ExternalStorage;
                return ((string)e.Attribute("name"), Path.GetFullPath(Path.Combine(root, (string)e.Attribute("path") ?? "")));
            }).ToArray();
        }

        public static Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            string path = file.AbsolutePath;
            var root = Roots().Where(r => path.StartsWith(r.dir.TrimEnd('/') + "/")).OrderByDescending(r => r.dir.Length).FirstOrDefault();
            if (root.name == null)
                throw new ArgumentException("Failed to find configured root that contains " + path);
            string rest = string.Join("/", path.Substring(root.dir.TrimEnd('/').Length + 1).Split('/').Select(System.Uri.EscapeDataString));
            return Uri.Parse($"content://{authority}/{root.name}/{rest}");
        }

        /// <summary>The file behind a content:// Uri this provider gave out.</summary>
        internal static string PathOf(Uri uri)
        {
            var parts = uri.Path.TrimStart('/').Split('/', 2);
            var root = Roots().First(r => r.name == parts[0]);
            return Path.Combine(root.dir, parts.Length > 1 ? parts[1] : "");
        }
    }
}
