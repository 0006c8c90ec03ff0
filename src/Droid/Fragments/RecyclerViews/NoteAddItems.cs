using System;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace SysaVia.Droid.Fragments.RecyclerViews
{
    /// <summary>
    /// Grid cell for one note photo (layout image_recycler_item, shared with the deviation grid);
    /// tapping the image or the title reports the same event, and a long press on the image starts
    /// selection.
    /// </summary>
    public class NoteAddItems : RecyclerView.ViewHolder
    {
        public AppCompatImageView Image { get; private set; }

        public TextView ImageDescription { get; private set; }

        public AppCompatImageView ImageCheck { get; private set; }

        public NoteAddItems(View itemView, Action<int> listener_longclick, Action<Tuple<NoteAddItems, int>> eventHandler) : base(itemView)
        {
            Image = itemView.FindViewById<AppCompatImageView>(Resource.Id.imageview);
            ImageCheck = itemView.FindViewById<AppCompatImageView>(Resource.Id.imagecheck);
            ImageDescription = itemView.FindViewById<TextView>(Resource.Id.image_description);

            // AdapterPosition is read when the event happens, so it follows later inserts and
            // removes.
            Image.LongClick += (sender, e) => listener_longclick(AdapterPosition);
            ImageDescription.Click += (sender, e) => eventHandler(new Tuple<NoteAddItems, int>(this, AdapterPosition));
            Image.Click += (sender, e) => eventHandler(new Tuple<NoteAddItems, int>(this, AdapterPosition));
        }
    }
}
