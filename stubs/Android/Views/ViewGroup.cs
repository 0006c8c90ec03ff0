// Stand-in for Android.Views.ViewGroup of Mono.Android: a view holding child views in order.
using System.Collections.Generic;
using Android.Content;

namespace Android.Views
{
    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public int ChildCount => children.Count;

        public View GetChildAt(int index)
        {
            return index >= 0 && index < children.Count ? children[index] : null;
        }

        public void AddView(View child)
        {
            child.Parent?.RemoveView(child);
            children.Add(child);
            child.Parent = this;
        }

        public void RemoveView(View view)
        {
            if (children.Remove(view))
                view.Parent = null;
        }

        public void RemoveAllViews()
        {
            foreach (var c in children)
                c.Parent = null;
            children.Clear();
        }

        /// <summary>Device: the children a user can see now (a pager shows one page, a closed drawer hides its drawer).</summary>
        internal virtual IEnumerable<View> ShownChildren => children;

        internal override View Find(int id)
        {
            if (Id == id)
                return this;
            foreach (var c in children)
            {
                var v = c.Find(id);
                if (v != null)
                    return v;
            }
            return null;
        }
    }
}
