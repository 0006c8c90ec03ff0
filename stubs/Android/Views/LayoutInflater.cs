// Stand-in for Android.Views.LayoutInflater of Mono.Android: builds a view tree from Resources/layout/<name>.xml.
// Element names map to the stand-in's view classes by their last segment (TextView, android.support.v7.widget.Toolbar,
// android.support.v4.view.ViewPager...); unknown names become a plain ViewGroup (with children) or View.
// Read here: android:id, android:visibility, android:enabled, android:transitionName, <include layout> and <merge>;
// each widget reads its own attributes (text, hint, checked, entries, src, app:menu, app:headerLayout...).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;

namespace Android.Views
{
    public class LayoutInflater : Java.Lang.Object
    {
        static readonly Dictionary<string, Type> kinds = typeof(View).Assembly.GetTypes()
            .Where(t => t.IsPublic && !t.IsAbstract && typeof(View).IsAssignableFrom(t))
            .ToDictionary(t => t.Name);

        readonly Context context;

        LayoutInflater(Context context)
        {
            this.context = context;
        }

        public static LayoutInflater From(Context context)
        {
            return new LayoutInflater(context);
        }

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var el = XDocument.Load(Resources.FileOf("layout", resource)).Root;
            // A merge root is added to root even when attachToRoot is false, and a null root
            // throws NullReferenceException; Android throws InflateException in both cases.
            if (el.Name.LocalName == "merge")
            {
                foreach (var c in el.Elements())
                    root.AddView(Build(c));
                return root;
            }
            var view = Build(el);
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        View Build(XElement el)
        {
            string Attr(string name) => (string)el.Attributes().FirstOrDefault(a => a.Name.LocalName == name);
            View view;
            if (el.Name.LocalName == "include")
                view = Inflate(Resources.IdOfReference(Attr("layout")), null, false);
            else
            {
                string name = el.Name.LocalName.Substring(el.Name.LocalName.LastIndexOf('.') + 1);
                // An unknown element name gives a plain ViewGroup or View here, whereas Android
                // fails with an InflateException.
                view = kinds.TryGetValue(name, out var t) ? (View)Activator.CreateInstance(t, context)
                    : el.HasElements ? new ViewGroup(context) : new View(context);
            }
            if (Attr("id") != null)
                view.Id = Resources.IdOfReference(Attr("id"));
            switch (Attr("visibility"))
            {
                case "invisible": view.Visibility = ViewStates.Invisible; break;
                case "gone": view.Visibility = ViewStates.Gone; break;
                case "visible": view.Visibility = ViewStates.Visible; break;
            }
            if (Attr("enabled") == "false")
                view.Enabled = false;
            view.TransitionName = Attr("transitionName") ?? view.TransitionName;
            if (el.Name.LocalName == "include")
                return view;
            view.Inflated(Attr);
            if (view is ViewGroup group)
                foreach (var c in el.Elements())
                {
                    if (c.Name.LocalName == "include" && XDocument.Load(Resources.FileOf("layout", Resources.IdOfReference((string)c.Attribute("layout")))).Root.Name.LocalName == "merge")
                        Inflate(Resources.IdOfReference((string)c.Attribute("layout")), group, true);
                    else
                        group.AddView(Build(c));
                }
            return view;
        }
    }
}
