/*
 * Lets open vernerunde rows be swiped left or right to delete them through the fragment, while
 * locked rows and the placeholder row cannot be moved at all. Drag directions are declared, but
 * OnMove returns false, so rows are never reordered.
 */
using System;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;

namespace SysaVia.Droid.Activities.Vernerunde.List
{
    public class VernerundeListItemTouchHelper : ItemTouchHelper.Callback
    {
        VernerundeListAdapter adapter;
        readonly VernerundeListFragment owner;
        public VernerundeListItemTouchHelper(VernerundeListAdapter adapter, VernerundeListFragment owner)
        {
            this.adapter = adapter;
            this.owner = owner;
        }

        public override int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
        {
            try
            {
                // On the placeholder row, or with an AdapterPosition of -1, the adapter's list
                // lookup throws ArgumentOutOfRangeException. That is caught below and gives no
                // movement.
                if (adapter.IsVernerundeLocked(viewHolder.AdapterPosition)) return 0;
                var swipeFlags = ItemTouchHelper.Start | ItemTouchHelper.End;
                var dragFlags = ItemTouchHelper.Up | ItemTouchHelper.Down;
                return MakeMovementFlags(dragFlags, swipeFlags);

            }
            catch (ArgumentOutOfRangeException)
            {
                return 0;
            }
        }

        public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target)
        {
            return false;
        }

        public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
        {
            owner.Delete(viewHolder.AdapterPosition);
        }
    }
}
