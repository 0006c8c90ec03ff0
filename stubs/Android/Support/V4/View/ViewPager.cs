// Stand-in for Android.Support.V4.View.ViewPager and PagerAdapter of the Android Support library (v4): pages come
// from the adapter. Whenever Adapter or CurrentItem is set, the pager (synchronously, possibly before it is attached
// to an activity) calls StartUpdate(this), DestroyItem for pages more than one away from the current one,
// InstantiateItem(this, position) for the current page and its neighbours, then FinishUpdate(this). A page's views
// are the pager's children for which IsViewFromObject(child, page) holds; the device sees only the current page's.
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;

namespace Android.Support.V4.View
{
    using View = Android.Views.View;

    public class ViewPager : ViewGroup
    {
        readonly Dictionary<int, Java.Lang.Object> pages = new Dictionary<int, Java.Lang.Object>();
        PagerAdapter adapter;
        int current;

        public ViewPager(Context context) : base(context)
        {
        }

        public PagerAdapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter != null)
                {
                    adapter.StartUpdate(this);
                    foreach (var p in pages)
                        adapter.DestroyItem(this, p.Key, p.Value);
                    adapter.FinishUpdate(this);
                }
                pages.Clear();
                adapter = value;
                current = 0;
                Populate();
            }
        }

        public int CurrentItem
        {
            get => current;
            set
            {
                current = value;
                Populate();
            }
        }

        void Populate()
        {
            if (adapter == null || adapter.Count == 0)
                return;
            current = System.Math.Clamp(current, 0, adapter.Count - 1);
            adapter.StartUpdate(this);
            foreach (var p in pages.Where(p => System.Math.Abs(p.Key - current) > 1).ToList())
            {
                adapter.DestroyItem(this, p.Key, p.Value);
                pages.Remove(p.Key);
            }
            for (int i = System.Math.Max(0, current - 1); i <= System.Math.Min(adapter.Count - 1, current + 1); i++)
                if (!pages.ContainsKey(i))
                    pages[i] = adapter.InstantiateItem(this, i);
            adapter.FinishUpdate(this);
        }

        /// <summary>Device: shows page <paramref name="position"/>; false when there is no such page.</summary>
        internal bool ShowPage(int position)
        {
            if (adapter == null || position < 0 || position >= adapter.Count)
                return false;
            CurrentItem = position;
            return true;
        }

        internal override IEnumerable<View> ShownChildren =>
            pages.TryGetValue(current, out var page) ? base.ShownChildren.Where(c => adapter.IsViewFromObject(c, page)) : Enumerable.Empty<View>();

        internal override string Details()
        {
            return adapter == null ? "" : $" (page {current + 1}/{adapter.Count})";
        }
    }

    public abstract class PagerAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }

        public virtual void StartUpdate(ViewGroup container)
        {
        }

        public abstract Java.Lang.Object InstantiateItem(ViewGroup container, int position);

        public abstract void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object);

        public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);

        public virtual void FinishUpdate(ViewGroup container)
        {
        }
    }
}
