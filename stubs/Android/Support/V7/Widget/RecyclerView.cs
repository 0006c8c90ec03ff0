// Stand-in for Android.Support.V7.Widget.RecyclerView of the Android Support library (v7 RecyclerView): every row
// of the adapter is created (OnCreateViewHolder) and bound (OnBindViewHolder) at SetAdapter and again at each
// Notify...; the row views are the RecyclerView's children, in order. A holder is reused for the same row when its
// view type is unchanged; AdapterPosition is the row while the holder is shown, -1 after. No scrolling here.
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Support.V7.Widget.Helper;
using Android.Views;

namespace Android.Support.V7.Widget
{
    using View = Android.Views.View;

    public class RecyclerView : ViewGroup
    {
        readonly List<ViewHolder> holders = new List<ViewHolder>();
        Adapter adapter;

        public RecyclerView(Context context) : base(context)
        {
        }

        internal ItemTouchHelper TouchHelper { get; set; }

        public void SetAdapter(Adapter adapter)
        {
            this.adapter?.Views.Remove(this);
            this.adapter = adapter;
            adapter?.Views.Add(this);
            Bind();
        }

        public void SetLayoutManager(LayoutManager layout)
        {
        }

        public void AddOnScrollListener(OnScrollListener listener)
        {
        }

        internal void Bind()
        {
            var old = holders.ToList();
            holders.Clear();
            RemoveAllViews();
            int count = adapter?.ItemCount ?? 0;
            for (int i = 0; i < count; i++)
            {
                int type = adapter.GetItemViewType(i);
                var holder = i < old.Count && old[i].ViewType == type ? old[i] : adapter.OnCreateViewHolder(this, type);
                holder.ViewType = type;
                holder.Owner = this;
                holder.Position = i;
                holders.Add(holder);
                AddView(holder.ItemView);
                adapter.OnBindViewHolder(holder, i);
            }
            foreach (var h in old.Except(holders))
                h.Owner = null;
        }

        /// <summary>Device: the user swipes row <paramref name="row"/> to the left or right; false when the row
        /// does not exist, no ItemTouchHelper is attached or its callback does not allow that direction.</summary>
        internal bool Swipe(int row, bool left)
        {
            return TouchHelper != null && row >= 0 && row < holders.Count && TouchHelper.Swipe(this, holders[row], left);
        }

        internal override string Details()
        {
            return $" ({holders.Count} rows)";
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal readonly List<RecyclerView> Views = new List<RecyclerView>();

            public abstract int ItemCount { get; }

            public virtual int GetItemViewType(int position)
            {
                return 0;
            }

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public void NotifyDataSetChanged()
            {
                Changed();
            }

            public void NotifyItemChanged(int position)
            {
                Changed();
            }

            public void NotifyItemInserted(int position)
            {
                Changed();
            }

            public void NotifyItemRemoved(int position)
            {
                Changed();
            }

            public void NotifyItemMoved(int fromPosition, int toPosition)
            {
                Changed();
            }

            void Changed()
            {
                foreach (var v in Views.ToList())
                    v.Bind();
            }
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            public ViewHolder(View itemView)
            {
                ItemView = itemView;
            }

            public View ItemView { get; }

            public int AdapterPosition => Owner != null ? Position : -1;

            internal RecyclerView Owner { get; set; }
            internal int Position { get; set; }
            internal int ViewType { get; set; }
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            public virtual bool SupportsPredictiveItemAnimations()
            {
                return false;
            }
        }

        public abstract class OnScrollListener : Java.Lang.Object
        {
            public virtual void OnScrollStateChanged(RecyclerView recyclerView, int newState)
            {
            }
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public LinearLayoutManager(Context context)
        {
        }
    }

    public class StaggeredGridLayoutManager : RecyclerView.LayoutManager
    {
        public const int Vertical = 1;

        public StaggeredGridLayoutManager(int spanCount, int orientation)
        {
        }
    }
}
