using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using SysaVia.Data;
using SysaVia.Droid.Activities.Note;
using SysaVia.Model;

namespace SysaVia.Droid.Fragments.RecyclerViews
{
    /// <summary>
    /// Grid of one note's photos, twin of the deviation photo grid. The owner sets noteImageID
    /// after construction. The bound check and title views are kept, found by image id, so
    /// selection and titles can be changed without binding again.
    /// </summary>
    public class NoteAddAdapter : RecyclerView.Adapter
    {
        public event EventHandler<Tuple<NoteAddItems, int>> ItemClick;
        public event EventHandler<int> ItemLongClick;
        NoteAddActivity owner;
        public bool editMode = false;

        /// <summary>
        /// Image ids in the order they appear; a position is an index into this list.
        /// </summary>
        public List<int> noteImageID = new List<int>();
        /// <summary>
        /// Ids of the images selected for deletion.
        /// </summary>
        public List<int> imageIdsToDelete = new List<int>();

        /// <summary>
        /// Bound views, tracked by their view Id, which binding sets to the image id. Each image
        /// has at most one entry: binding replaces the entry of the same view or image.
        /// </summary>
        List<AppCompatImageView> imageCheck = new List<AppCompatImageView>();
        List<TextView> titles = new List<TextView>();

        public NoteAddAdapter(Context o)
        {
            owner = (NoteAddActivity)o;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.image_recycler_item, parent, false);

            return new NoteAddItems(itemView, OnLongClick, OnClick);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            NoteImages noteImage = NoteImageData.GetNoteImage(noteImageID[position]);

            NoteAddItems view = holder as NoteAddItems;

            // A cell shows its check only in selection mode, and then as selected or not.
            view.ImageCheck.Visibility = editMode ? ViewStates.Visible : ViewStates.Gone;
            view.ImageCheck.SetImageResource(imageIdsToDelete.Contains(noteImage.ImageId) ? Resource.Drawable.ic_checkmark : Resource.Drawable.ic_circle);

            Point size = new Point();
            owner.WindowManager.DefaultDisplay.GetSize(size);

            // The target cell is half the screen wide and a third of it high.
            double viewHeight = size.Y / 3;
            double viewWidth = size.X / 2;

            // This first pass only reads the image size, so no pixels are loaded.
            BitmapFactory.Options options = new BitmapFactory.Options();
            options.InJustDecodeBounds = true;
            BitmapFactory.DecodeByteArray(noteImage.Image, 0, noteImage.Image.Length, options);

            var height = options.OutHeight;
            var width = options.OutWidth;

            // The longer side is scaled to fit the cell.
            double scale = (height > width) ? viewHeight / height : viewWidth / width;

            int newWidth = (int)(width * scale);
            int newHeight = (int)(height * scale);

            options.InJustDecodeBounds = false;
            Bitmap finalBitmap = BitmapFactory.DecodeByteArray(noteImage.Image, 0, noteImage.Image.Length, options);

            // The scaled copy is a separate bitmap, so the full decode can be recycled right after.
            view.Image.SetImageBitmap(Bitmap.CreateScaledBitmap(finalBitmap, newWidth, newHeight, false));
            finalBitmap.Recycle();

            view.Image.Clickable = true;
            view.Image.LongClickable = true;

            // Every image has its own check and title, found later by image id.
            imageCheck.RemoveAll(x => x == view.ImageCheck || x.Id == noteImage.ImageId);
            titles.RemoveAll(x => x == view.ImageDescription || x.Id == noteImage.ImageId);
            view.ImageCheck.Id = noteImage.ImageId;
            view.ImageDescription.Id = noteImage.ImageId;
            imageCheck.Add(view.ImageCheck);
            titles.Add(view.ImageDescription);

            SetTitle(view.ImageDescription, noteImage.Imagetitle);

            Android.Support.V4.View.ViewCompat.SetTransitionName(view.Image, position + "_image");
        }

        /// <summary>
        /// Appends at the end, matching the order in which new photos are added.
        /// </summary>
        public void InsertItem(int id)
        {
            noteImageID.Add(id);
            NotifyItemInserted(noteImageID.Count - 1);
        }

        public void UpdateTitle(int position)
        {
            int noteImageId = noteImageID[position];
            var title = titles.Find(x => x.Id == noteImageId);

            if (title != null)
                SetTitle(title, NoteImageData.GetNoteImage(noteImageId).Imagetitle);
        }

        /// <summary>
        /// Binds the cell again, e.g. after the image was rotated.
        /// </summary>
        public void UpdateItem(int position)
        {
            NotifyItemChanged(position);
        }

        void SetTitle(TextView view, string title)
        {
            if (string.IsNullOrEmpty(title))
                view.Text = owner.GetString(Resource.String.no_title);
            else
                view.Text = title;
        }

        /// <summary>
        /// The database row is deleted first, then the id and the image's views, and only then is
        /// the RecyclerView told.
        /// </summary>
        public void RemoveItemAt(int position)
        {
            int noteImageId = noteImageID[position];

            NoteImageData.Delete(NoteImageData.GetNoteImage(noteImageId));

            noteImageID.RemoveAt(position);
            imageCheck.RemoveAll(x => x.Id == noteImageId);
            titles.RemoveAll(x => x.Id == noteImageId);

            NotifyItemRemoved(position);
        }

        /// <summary>
        /// Deletes every selected image and leaves selection mode.
        /// </summary>
        public void RemoveItems()
        {
            editMode = false;

            // Each id is looked up again by IndexOf, so earlier removals do not shift later
            // targets.
            foreach (int id in imageIdsToDelete)
            {
                RemoveItemAt(noteImageID.IndexOf(id));
            }

            imageIdsToDelete.Clear();
            HideChecks();
        }

        public void CancelEditMode()
        {
            editMode = false;
            HideChecks();
            imageIdsToDelete.Clear();
        }

        void HideChecks()
        {
            foreach (AppCompatImageView check in imageCheck)
            {
                check.Visibility = ViewStates.Invisible;
                check.SetImageResource(Resource.Drawable.ic_circle);
            }
        }

        /// <summary>
        /// Selects every image id, including cells that are not bound.
        /// </summary>
        public void CheckAll()
        {
            imageIdsToDelete.Clear();
            imageIdsToDelete.AddRange(noteImageID);

            foreach (AppCompatImageView check in imageCheck)
            {
                check.Visibility = ViewStates.Visible;
                check.SetImageResource(Resource.Drawable.ic_checkmark);
            }
        }

        public override int ItemCount
        {
            get { return noteImageID.Count; }
        }

        /// <summary>
        /// Outside selection mode a tap opens the image. In selection mode it toggles the image,
        /// except a tap on the only selected image, which is reported so the owner leaves
        /// selection mode.
        /// </summary>
        void OnClick(Tuple<NoteAddItems, int> tuple)
        {
            if (editMode)
            {
                int noteImageId = noteImageID[tuple.Item2];
                int index = imageIdsToDelete.IndexOf(noteImageId);

                if (imageIdsToDelete.Count == 1 && index != -1)
                {
                    ItemClick?.Invoke(this, tuple);
                }
                else if (index != -1)
                {
                    imageIdsToDelete.RemoveAt(index);
                    tuple.Item1.ImageCheck.SetImageResource(Resource.Drawable.ic_circle);
                }
                else
                {
                    imageIdsToDelete.Add(noteImageId);
                    tuple.Item1.ImageCheck.SetImageResource(Resource.Drawable.ic_checkmark);
                }
            }
            else
            {
                ItemClick?.Invoke(this, tuple);
            }
        }

        void OnLongClick(int position)
        {
            // A long press while already selecting is ignored, so it cannot add the same id twice.
            if (!editMode)
            {
                editMode = true;
                imageIdsToDelete.Add(noteImageID[position]);

                foreach (AppCompatImageView check in imageCheck)
                {
                    check.Visibility = ViewStates.Visible;
                }

                imageCheck.Find(x => x.Id == noteImageID[position]).SetImageResource(Resource.Drawable.ic_checkmark);

                ItemLongClick?.Invoke(this, position);
            }
        }
    }
}
