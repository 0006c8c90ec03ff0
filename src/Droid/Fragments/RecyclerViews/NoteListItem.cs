using System;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace SysaVia.Droid.Fragments.RecyclerViews
{
    /// <summary>
    /// Row in the note list; a tap reports the row's current adapter position.
    /// </summary>
    public class NoteListItem : RecyclerView.ViewHolder
    {
        public TextView Caption1 { get; private set; }
        public TextView Caption2 { get; private set; }
        public ImageView Icon { get; private set; }

        public NoteListItem(View itemView, Action<int> listener) : base(itemView)
        {
            Caption1 = itemView.FindViewById<TextView>(Resource.Id.rv_note_item_text_caption_1);
            Caption2 = itemView.FindViewById<TextView>(Resource.Id.rv_note_item_text_caption_2);
            Icon = itemView.FindViewById<ImageView>(Resource.Id.rv_note_item_icon);

            // AdapterPosition is read at click time, so it follows later inserts, moves and
            // removals.
            itemView.Click += (sender, e) => listener(base.AdapterPosition);
        }
    }

    /// <summary>
    /// Row used when there are no notes to show; it shares rv_item_not_found with the hours list.
    /// </summary>
    public class NoteListItemNotFound : RecyclerView.ViewHolder
    {
        public TextView NotFound { get; private set; }

        public NoteListItemNotFound(View itemView) : base(itemView)
        {
            NotFound = base.ItemView.FindViewById<TextView>(Resource.Id.rv_text_missing_item);
        }
    }
}
