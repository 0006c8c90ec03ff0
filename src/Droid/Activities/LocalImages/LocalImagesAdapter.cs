using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using SysaVia.Data;

namespace SysaVia.Droid.Activities.LocalImages
{
    /// <summary>
    /// One row of the local images list: a thumbnail and the photo's title. A tap anywhere on
    /// the row reports the holder's current adapter position.
    /// </summary>
    public class LocalImagesItem : RecyclerView.ViewHolder
    {
        public ImageView Image { get; private set; }
        public TextView Title { get; private set; }

        public LocalImagesItem(View itemView, Action<int> listener) : base(itemView)
        {
            Image = itemView.FindViewById<ImageView>(Resource.Id.localImagesItemImage);
            Title = itemView.FindViewById<TextView>(Resource.Id.localImagesItemTitle);

            itemView.Click += (sender, e) => listener(AdapterPosition);
        }
    }

    /// <summary>
    /// The newest note or deviation photos, newest first, looked up by image id when bound.
    /// </summary>
    public class LocalImagesAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// At most this many photos are listed.
        /// </summary>
        const int numberOfImages = 50;

        /// <summary>
        /// The longer side of a thumbnail, in pixels.
        /// </summary>
        const int thumbnailSize = 300;

        public event EventHandler<int> ItemClick;
        public List<int> imageIds;
        readonly bool isAvvik;

        public LocalImagesAdapter(bool isAvvik)
        {
            this.isAvvik = isAvvik;
            imageIds = isAvvik ? AvvikImageData.GetAllAvvikImageIds(numberOfImages) : NoteImageData.GetAllNoteImageIds(numberOfImages);
        }

        public override int ItemCount
        {
            get { return imageIds.Count; }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.local_images_item, parent, false);
            return new LocalImagesItem(itemView, OnClick);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            LocalImagesItem view = holder as LocalImagesItem;
            int imageId = imageIds[position];

            byte[] image;
            string title;
            if (isAvvik)
            {
                image = AvvikImageData.GetAvvikImage(imageId).Image;
                title = AvvikImageData.GetAvvikImageTitle(imageId);
            }
            else
            {
                image = NoteImageData.GetNoteImage(imageId).Image;
                title = NoteImageData.GetNoteImageTitle(imageId);
            }

            // The thumbnail is a scaled copy, so the full decode can be recycled right after.
            Bitmap bitmap = BitmapFactory.DecodeByteArray(image, 0, image.Length);
            double scale = thumbnailSize / (double)Math.Max(bitmap.Width, bitmap.Height);
            view.Image.SetImageBitmap(Bitmap.CreateScaledBitmap(bitmap, (int)(bitmap.Width * scale), (int)(bitmap.Height * scale), false));
            bitmap.Recycle();

            view.Title.Text = string.IsNullOrEmpty(title) ? view.ItemView.Context.GetString(Resource.String.no_title) : title;
        }

        void OnClick(int position)
        {
            ItemClick?.Invoke(this, position);
        }
    }
}
