// Stand-in for Android.Widget.AdapterView, Spinner, ISpinnerAdapter, BaseAdapter and ArrayAdapter of Mono.Android:
// a spinner over a list of texts (ArrayAdapter.CreateFromResource or android:entries). Changing the selection
// raises ItemSelected at once (Android does so at the next layout); selecting the current item raises nothing.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Views;

namespace Android.Widget
{
    public class AdapterView : ViewGroup
    {
        public AdapterView(Context context) : base(context)
        {
        }

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        internal void RaiseItemSelected(int position)
        {
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(position));
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            internal ItemSelectedEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }
    }

    public class Spinner : AdapterView
    {
        int selection;

        public Spinner(Context context) : base(context)
        {
        }

        /// <summary>
        /// Setting an adapter raises nothing here, while Android's Spinner reports its first item
        /// through ItemSelected after the next layout.
        /// </summary>
        public ISpinnerAdapter Adapter { get; set; }

        public void SetSelection(int position)
        {
            if (position == selection || Adapter == null || position < 0 || position >= Adapter.Count)
                return;
            selection = position;
            RaiseItemSelected(position);
        }

        /// <summary>Device: the user picks item <paramref name="index"/>; false when disabled or out of range.</summary>
        internal bool Select(int index)
        {
            if (!Enabled || Adapter == null || index < 0 || index >= Adapter.Count)
                return false;
            SetSelection(index);
            return true;
        }

        internal override void Inflated(Func<string, string> attr)
        {
            if (attr("entries") != null)
                Adapter = new ArrayAdapter(Resources.App.GetStringArray(Resources.IdOfReference(attr("entries"))));
        }

        internal override string Details()
        {
            return Adapter is ArrayAdapter a && selection < a.Count ? $" \"{a.Items[selection]}\" ({selection + 1}/{a.Count})" : "";
        }
    }

    public interface ISpinnerAdapter
    {
        int Count { get; }
    }

    public abstract class BaseAdapter : Java.Lang.Object, ISpinnerAdapter
    {
        public abstract int Count { get; }

        /// <summary>
        /// Does nothing here; Android's BaseAdapter tells its registered observers, so views
        /// showing it refresh.
        /// </summary>
        public void NotifyDataSetChanged()
        {
        }
    }

    public class ArrayAdapter : BaseAdapter
    {
        internal ArrayAdapter(IList<string> items)
        {
            Items = items;
        }

        internal IList<string> Items { get; }

        public override int Count => Items.Count;

        public static ArrayAdapter CreateFromResource(Context context, int textArrayResId, int textViewResId)
        {
            return new ArrayAdapter(Resources.App.GetStringArray(textArrayResId));
        }

        /// <summary>
        /// Ignored here; Android uses this layout for the rows of the open drop-down.
        /// </summary>
        public void SetDropDownViewResource(int resource)
        {
        }
    }
}
