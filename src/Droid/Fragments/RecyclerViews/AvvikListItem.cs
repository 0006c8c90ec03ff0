/*
 * Holds the views of one list row for AvvikListAdapter: two captions, an icon with its frame,
 * another image view and an image counter. It also holds the view holder for the placeholder row
 * shown when the list is empty. A tap anywhere on a row passes the row's current adapter position
 * to the listener supplied by the adapter.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using SysaVia.Data;
using SysaVia.Model;
using Java.IO;
using Java.Lang;
using Android.App;
using SysaVia.Droid.Activities;

namespace SysaVia.Droid.Fragments.RecyclerViews
{
    public class AvvikListItem : RecyclerView.ViewHolder
    {
        public TextView Caption1 { get; private set; }

        public TextView Caption2 { get; private set; }

        public ImageView Hours { get; private set; }

        public ImageView Icon { get; private set; }

        public FrameLayout Frame { get; private set; }

        public TextView ImageCounter { get; private set; }

        public AvvikListItem(Android.Views.View itemView, System.Action<int> listener) : base(itemView)
        {
            Caption1 = itemView.FindViewById<TextView>(Resource.Id.label1);
            Caption2 = itemView.FindViewById<TextView>(Resource.Id.label2);

            Icon = itemView.FindViewById<ImageView>(Resource.Id.icon);
            Hours = itemView.FindViewById<ImageView>(Resource.Id.hours);
            Frame = itemView.FindViewById<FrameLayout>(Resource.Id.icon_frame);

            ImageCounter = itemView.FindViewById<TextView>(Resource.Id.imageCounter);

            // AdapterPosition is read at tap time, so it reflects moves and removals made since
            // the holder was created.
            itemView.Click += (sender, e) => listener(base.AdapterPosition);
        }
    }

    public class AvvikListItemNotFound : RecyclerView.ViewHolder
    {
        public TextView NotFound { get; private set; }

        public AvvikListItemNotFound(Android.Views.View itemView) : base(itemView)
        {
            // Looked up in the placeholder layout, which holds only this text view.
            NotFound = base.ItemView.FindViewById<TextView>(Resource.Id.notFound);
        }
    }
}
