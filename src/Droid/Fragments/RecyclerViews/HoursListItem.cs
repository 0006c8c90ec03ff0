/*
 * Holds the views of one hour-entry row, looked up once by id so binding can set them directly. It
 * forwards taps on the whole row to the given listener.
 */
using System;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace SysaVia.Droid.Fragments.RecyclerViews
{
    public class HoursListItem : RecyclerView.ViewHolder
    {
        public TextView Caption1 { get; private set; }
        public TextView Caption2 { get; private set; }
        public TextView Hours { get; private set; }

        public ImageView Icon { get; private set; }
        public FrameLayout Frame { get; private set; }

        public HoursListItem(View itemView, Action<int> listener) : base(itemView)
        {
            Caption1 = itemView.FindViewById<TextView>(Resource.Id.rv_detalist_item_text_caption_1);
            Caption2 = itemView.FindViewById<TextView>(Resource.Id.rv_detalist_item_text_caption_2);
            Hours = itemView.FindViewById<TextView>(Resource.Id.rv_detalist_text_hours);
            Icon = itemView.FindViewById<ImageView>(Resource.Id.rv_detalist_item_icon);
            Frame = itemView.FindViewById<FrameLayout>(Resource.Id.rv_detalist_frame_icon_hours);

            // The position is read at tap time, so it reflects inserts and moves made after
            // binding.
            itemView.Click += (sender, e) => listener(base.AdapterPosition);
        }
    }
}
