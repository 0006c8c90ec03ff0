/*
 * Holds the message text view of the placeholder row that the adapter shows when the list is
 * empty; the adapter sets its text when binding.
 */
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace SysaVia.Droid.Activities.Vernerunde.List
{
    public class VernerundeListNotFoundViewHolder : RecyclerView.ViewHolder
    {
        public TextView NotFound { get; private set; }

        public VernerundeListNotFoundViewHolder(View itemView)
            : base(itemView)
        {
            NotFound = base.ItemView.FindViewById<TextView>(Resource.Id.list_no_items);
        }
    }
}
