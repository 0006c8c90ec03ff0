using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using SysaVia.Droid.Fragments.RecyclerViews;
using System;

namespace SysaVia.Droid.Fragments
{
    /// <summary>
    /// Class for handling swipe and drag events on the listview
    /// </summary>
    public class NoteItemTouchHelper : ItemTouchHelper.Callback
    {
        NoteListAdapter adapter;
        readonly NoteListFragment owner;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="adapter">The adapter containing the data</param>
        /// <param name="owner">The fragment that holds the list</param>
        public NoteItemTouchHelper(NoteListAdapter adapter, 
            NoteListFragment owner)
        {
            this.adapter = adapter;
            this.owner = owner;
        }

        /// <summary>
        /// Method that defines if an item can be moved and/or "swiped away"
        /// Locked notes can neither be moved nor swiped away
        /// </summary>
        /// <param name="recyclerView">The recycler that trigged this method</param>
        /// <param name="viewHolder">The viewholder of the item interacted with</param>
        /// <returns>The movement flags for the item</returns>
        public override int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
        {

            try
            {
                // AdapterPosition can be stale or -1 while rows are being removed. The catch below
                // treats that case as "no movement".
                var note = adapter.notes[viewHolder.AdapterPosition];
                // Locked (synced) notes can be neither dragged nor swiped.
                if (note == null || note.IsLocked)
                {
                    return 0;
                }

                // Drag flags are set, but OnMove always returns false, so items never get
                // reordered.
                int dragFlags = ItemTouchHelper.Up | ItemTouchHelper.Down;
                int swipeFlags = ItemTouchHelper.Start | ItemTouchHelper.End;
                return MakeMovementFlags(dragFlags, swipeFlags);
            }
            catch (ArgumentOutOfRangeException)
            {
                return 0;
            }
        }

        /// <summary>
        /// Moving items is not supported, always returns false
        /// </summary>
        public override bool OnMove(Android.Support.V7.Widget.RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, 
            RecyclerView.ViewHolder target)
        {
            return false;
        }

        /// <summary>
        /// Triggered when an item is swiped at least 50%
        /// Deletes the item
        /// </summary>
        /// <param name="viewHolder">The viewholder of the item interacted with</param>
        /// <param name="direction">ItemTouchHelper.START or .END</param>
        public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
        {
            // Removal from the adapter happens in DeleteNote.
            owner.DeleteNote(viewHolder.AdapterPosition);
        }
    }
}
