/*
 * Caches the views of one vernerunde row so binding does not search the layout again, and reports
 * taps on the row to the adapter's click handler.
 */
using System;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace SysaVia.Droid.Activities.Vernerunde.List
{
    public class VernerundeListViewHolder : RecyclerView.ViewHolder
    {
        public TextView Caption1 { get; private set; }
        public TextView Caption2 { get; private set; }
        public AppCompatImageView IconLeft { get; private set; }
        public AppCompatImageView IconRight { get; private set; }
        public FrameLayout Frame { get; private set; }

        public VernerundeListViewHolder(View itemView, Action<int> listener)
            : base(itemView)
        {
            // Locate and cache view references:
            Caption1 = itemView.FindViewById<TextView>(Resource.Id.caption1);
            Caption2 = itemView.FindViewById<TextView>(Resource.Id.caption2);
            IconLeft = itemView.FindViewById<AppCompatImageView>(Resource.Id.iconLeft);
            IconRight = itemView.FindViewById<AppCompatImageView>(Resource.Id.iconRight);
            Frame = itemView.FindViewById<FrameLayout>(Resource.Id.frame);

            // AdapterPosition is read when the tap happens, not when the holder is built, so a
            // recycled or shifted holder reports the row it shows now.
            itemView.Click += (sender, e) => listener(base.AdapterPosition);
        }
    }
}
