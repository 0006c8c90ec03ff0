/*
 * Holds one RecyclerView row: it finds the row's image, caption, counter and divider views once
 * and forwards row clicks to the supplied listener with the adapter position.
 */
using System;

namespace SysaVia.Droid.Activities.MainMenu
{
    using Android.Support.V7.Widget;
    using Android.Views;
    using Android.Widget;

    public class MainMenuItem : RecyclerView.ViewHolder
    {
        public AppCompatImageView Image { get; private set; }
        public TextView Caption { get; private set; }
        public TextView Counter { get; set; }
        public View Divider { get; set; }

        public MainMenuItem(View itemView, Action<int> listener) : base(itemView)
        {
            Image = itemView.FindViewById<AppCompatImageView>(Resource.Id.SidemeyItemImage);
            Caption = itemView.FindViewById<TextView>(Resource.Id.SidemeyItemText);
            Counter = itemView.FindViewById<TextView>(Resource.Id.SidemeyItemCounter);
            Divider = itemView.FindViewById<View>(Resource.Id.SidemeyItemDivider);
            // AdapterPosition is read at click time, so it reflects where the row currently sits
            // in the adapter.
            itemView.Click += (sender, e) => listener(base.AdapterPosition);
        }
    }
}
