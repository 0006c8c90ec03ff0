// Stand-in for Android.Views.IMenu, IMenuItem and MenuInflater of Mono.Android: menus read from
// Resources/menu/<name>.xml (<item>, <group android:checkableBehavior="single">, sub-<menu>, app:actionLayout).
// Items are plain objects: FindItem returns the same instance each time.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;

namespace Android.Views
{
    public interface IMenu
    {
        IMenuItem FindItem(int id);
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        View ActionView { get; }
        IMenuItem SetVisible(bool visible);
        IMenuItem SetIcon(int iconRes);
        IMenuItem SetChecked(bool @checked);
    }

    /// <summary>The menu of a toolbar, an activity's options or a navigation view.</summary>
    internal sealed class Menu : Java.Lang.Object, IMenu
    {
        internal readonly List<MenuItem> Items = new List<MenuItem>();

        public IMenuItem FindItem(int id)
        {
            return All.FirstOrDefault(i => i.ItemId == id);
        }

        /// <summary>Every item, sub-menu items right after their parent item.</summary>
        internal IEnumerable<MenuItem> All => Items.SelectMany(i => new[] { i }.Concat(i.SubMenu?.All ?? Enumerable.Empty<MenuItem>()));

        internal void Clear()
        {
            Items.Clear();
        }
    }

    internal sealed class MenuItem : Java.Lang.Object, IMenuItem
    {
        internal Menu Owner;
        internal int GroupId;
        internal bool Exclusive;
        internal string Title;
        internal bool Visible = true, Enabled = true, Checked;
        internal int Icon;
        internal Menu SubMenu;

        public int ItemId { get; internal set; }
        public View ActionView { get; internal set; }

        public IMenuItem SetVisible(bool visible)
        {
            Visible = visible;
            return this;
        }

        public IMenuItem SetIcon(int iconRes)
        {
            Icon = iconRes;
            return this;
        }

        /// <summary>In a group with android:checkableBehavior="single", checking one item unchecks the others.</summary>
        public IMenuItem SetChecked(bool @checked)
        {
            if (@checked && Exclusive)
                foreach (var i in Owner.Items.Where(i => i.Exclusive && i.GroupId == GroupId))
                    i.Checked = false;
            Checked = @checked;
            return this;
        }
    }

    public class MenuInflater : Java.Lang.Object
    {
        readonly Context context;

        public MenuInflater(Context context)
        {
            this.context = context;
        }

        public void Inflate(int menuRes, IMenu menu)
        {
            Fill((Menu)menu, XDocument.Load(Resources.FileOf("menu", menuRes)).Root, 0, false);
        }

        void Fill(Menu menu, XElement parent, int group, bool exclusive)
        {
            foreach (var el in parent.Elements())
            {
                string Attr(string name) => (string)el.Attributes().FirstOrDefault(a => a.Name.LocalName == name);
                if (el.Name.LocalName == "group")
                {
                    Fill(menu, el, Resources.IdOfReference(Attr("id")), Attr("checkableBehavior") == "single");
                    continue;
                }
                // orderInCategory, showAsAction and similar attributes are not read, so items stay
                // in document order, whereas Android sorts them by their order.
                var item = new MenuItem
                {
                    Owner = menu,
                    GroupId = group,
                    Exclusive = exclusive,
                    ItemId = Resources.IdOfReference(Attr("id")),
                    Title = Resources.App.Text(Attr("title")),
                    Visible = Attr("visible") != "false",
                    Enabled = Attr("enabled") != "false",
                    Checked = Attr("checked") == "true",
                    Icon = Resources.IdOfReference(Attr("icon")),
                };
                if (Attr("actionLayout") != null)
                    item.ActionView = LayoutInflater.From(context).Inflate(Resources.IdOfReference(Attr("actionLayout")), null, false);
                var sub = el.Element(el.Name.Namespace + "menu");
                if (sub != null)
                {
                    item.SubMenu = new Menu();
                    Fill(item.SubMenu, sub, 0, false);
                }
                menu.Items.Add(item);
            }
        }
    }
}
