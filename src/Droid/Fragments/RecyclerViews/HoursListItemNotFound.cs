/*
 * Holds the text view of the placeholder row shown when there are no hour entries; the adapter
 * sets its text on bind.
 */
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace SysaVia.Droid.Fragments.RecyclerViews
{
    public class HoursListItemNotFound : RecyclerView.ViewHolder
    {
        public TextView NotFound { get; private set; }

        public HoursListItemNotFound(View itemView) : base(itemView)
        {
            NotFound = base.ItemView.FindViewById<TextView>(
                Resource.Id.rv_text_missing_item);
        }
    }
}
