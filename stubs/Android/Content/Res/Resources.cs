// Stand-in for Android.Content.Res.Resources of Mono.Android: the app's strings, string arrays and drawables. Values
// are read from Resources/values/*.xml beside the app (AppContext.BaseDirectory); ids come from the app's Resource
// class, found through its [assembly: ResourceDesigner] attribute. Strings are formatted Java-style (%1$d, %s, %.2f).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        static readonly Lazy<Resources> app = new Lazy<Resources>(() => new Resources());

        /// <summary>The one set of resources of the app; every Context hands this out.</summary>
        internal static Resources App => app.Value;

        readonly Dictionary<string, string> strings = new Dictionary<string, string>();
        readonly Dictionary<string, string[]> arrays = new Dictionary<string, string[]>();

        internal Resources()
        {
            string dir = Path.Combine(ResourceDir, "values");
            if (!Directory.Exists(dir))
                return;
            foreach (var file in Directory.GetFiles(dir, "*.xml").OrderBy(f => f, StringComparer.Ordinal))
                foreach (var el in XDocument.Load(file).Root.Elements())
                {
                    string name = (string)el.Attribute("name");
                    if (el.Name.LocalName == "string")
                        strings[name] = Unescape(el.Value);
                    else if (el.Name.LocalName == "string-array")
                        arrays[name] = el.Elements("item").Select(i => i.Value.Trim()).ToArray();
                }
            foreach (var a in arrays.Values)
                for (int i = 0; i < a.Length; i++)
                    a[i] = a[i].StartsWith("@string/") ? strings[a[i].Substring(8)] : Unescape(a[i]);
        }

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

        public string GetString(int id)
        {
            return strings.TryGetValue(NameOf(id), out var s) ? s : throw new KeyNotFoundException($"No string resource 0x{id:x8}");
        }

        public string GetString(int id, params object[] formatArgs)
        {
            return Format(GetString(id), formatArgs);
        }

        public Drawable GetDrawable(int id, Theme theme)
        {
            return new ResourceDrawable(id);
        }

        internal string[] GetStringArray(int id)
        {
            return arrays.TryGetValue(NameOf(id), out var a) ? a : throw new KeyNotFoundException($"No array resource 0x{id:x8}");
        }

        /// <summary>Resolves a layout attribute value: "@string/x" to its text, anything else as written.</summary>
        internal string Text(string value)
        {
            return value != null && value.StartsWith("@string/") ? strings[value.Substring(8)] : value;
        }

        public class Theme : Java.Lang.Object
        {
            internal Theme() { }
        }

        sealed class ResourceDrawable : Drawable
        {
            internal ResourceDrawable(int id) { ResourceId = id; }
        }

        // ---- resource files and ids ----

        internal static string ResourceDir => Path.Combine(AppContext.BaseDirectory, "Resources");

        static Dictionary<int, string> names;
        static Dictionary<string, int> ids;

        /// <summary>Id of a resource by kind as written in XML references (id, string, layout, drawable, anim, menu, array...).</summary>
        internal static int IdOf(string kind, string name)
        {
            Load();
            return ids.TryGetValue(kind + "/" + name, out var id) ? id : throw new KeyNotFoundException($"No resource @{kind}/{name}");
        }

        /// <summary>Name of a resource id of the app (e.g. "loginButton"), or null.</summary>
        internal static string NameOf(int id)
        {
            Load();
            return names.TryGetValue(id, out var n) ? n : null;
        }

        /// <summary>Id for an XML reference such as "@+id/x", "@layout/x" or "@string/x"; 0 for anything else.</summary>
        internal static int IdOfReference(string reference)
        {
            if (reference == null || !reference.StartsWith("@") || reference.StartsWith("@android:"))
                return 0;
            var parts = reference.TrimStart('@', '+').Split('/');
            return IdOf(parts[0], parts[1]);
        }

        /// <summary>Path of the XML file of a layout, menu, ... resource id.</summary>
        internal static string FileOf(string folder, int id)
        {
            return Path.Combine(ResourceDir, folder, NameOf(id) + ".xml");
        }

        static void Load()
        {
            if (names != null)
                return;
            lock (app)
            {
                if (names != null)
                    return;
                Type resource = null;
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    var attr = asm.GetCustomAttribute<Runtime.ResourceDesignerAttribute>();
                    if (attr != null && attr.IsApplication)
                        resource = asm.GetType(attr.FullName);
                }
                if (resource == null)
                    throw new InvalidOperationException("No loaded assembly carries [assembly: ResourceDesigner(..., IsApplication = true)]");
                var n = new Dictionary<int, string>();
                var i = new Dictionary<string, int>();
                foreach (var kind in resource.GetNestedTypes())
                {
                    string k = kind.Name == "Animation" ? "anim" : kind.Name.ToLowerInvariant();
                    foreach (var f in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.IsLiteral && f.FieldType == typeof(int)))
                    {
                        int v = (int)f.GetRawConstantValue();
                        n[v] = f.Name;
                        i[k + "/" + f.Name] = v;
                    }
                }
                ids = i;
                names = n;
            }
        }

        // ---- string values ----

        /// <summary>Android's rules for string values: backslash escapes, double quotes keep spaces, other runs of white space become one space.</summary>
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            bool quoted = false, space = false;
            s = s.Trim();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    char e = s[++i];
                    if (e == 'u' && i + 4 < s.Length)
                    {
                        sb.Append((char)Convert.ToInt32(s.Substring(i + 1, 4), 16));
                        i += 4;
                    }
                    else
                        sb.Append(e == 'n' ? '\n' : e == 't' ? '\t' : e);
                    space = false;
                }
                else if (c == '"')
                    quoted = !quoted;
                else if (!quoted && char.IsWhiteSpace(c))
                {
                    if (!space)
                        sb.Append(' ');
                    space = true;
                }
                else
                {
                    sb.Append(c);
                    space = false;
                }
            }
            return sb.ToString();
        }

        static readonly Regex spec = new Regex(@"%(\d+\$)?([-0,]*)(\d+)?(\.\d+)?([sdf%n])");

        /// <summary>Java's String.format for the conversions resource strings use: %s, %d, %f, %%, %n, with argument index, width and precision.</summary>
        internal static string Format(string format, object[] args)
        {
            int next = 0;
            return spec.Replace(format, m =>
            {
                char conv = m.Groups[5].Value[0];
                if (conv == '%')
                    return "%";
                if (conv == 'n')
                    return "\n";
                object a = args[m.Groups[1].Success ? int.Parse(m.Groups[1].Value.TrimEnd('$')) - 1 : next++];
                string flags = m.Groups[2].Value;
                string r = conv == 'd' ? Convert.ToInt64(a).ToString(flags.Contains(',') ? "N0" : "D", CultureInfo.CurrentCulture)
                    : conv == 'f' ? Convert.ToDouble(a).ToString("F" + (m.Groups[4].Success ? m.Groups[4].Value.Substring(1) : "6"), CultureInfo.CurrentCulture)
                    : a?.ToString() ?? "null";
                int width = m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : 0;
                return flags.Contains('-') ? r.PadRight(width) : r.PadLeft(width, flags.Contains('0') ? '0' : ' ');
            });
        }
    }
}
