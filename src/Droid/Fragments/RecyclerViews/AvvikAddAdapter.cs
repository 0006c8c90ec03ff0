/*
 * Shows the images attached to one record in a RecyclerView grid and runs a selection mode for
 * deleting several of them at once. The view holder forwards taps on the image or its caption, and
 * long presses on the image, to the adapter, which either raises ItemClick or toggles a selection.
 * avvikImageID holds the image ids in display order. imageCheck and titles hold the check and
 * caption views of bound cells, found again by the image id written into each view's Id during
 * binding. A long press starts edit mode; RemoveItems deletes every selected image from storage
 * and the list, while CancelEditMode only clears the selection.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using SysaVia.Data;
using SysaVia.Droid.Activities.Avvik;
using SysaVia.Model;

namespace SysaVia.Droid.Fragments.RecyclerViews
{
    public class AvvikAddItems : RecyclerView.ViewHolder
    {
        public AppCompatImageView Image { get; private set; }

        public TextView ImageDescription { get; private set; }

        public AppCompatImageView ImageCheck { get; private set; }

        /// <summary>
        /// A long press on the image passes only the position, while a tap on either the image or
        /// the caption passes the holder together with its position. AdapterPosition is read when
        /// the event fires, so it reflects the row the cell currently shows.
        /// </summary>
        public AvvikAddItems(View itemView, System.Action<int> listener_longclick, Action<Tuple<AvvikAddItems, int>> eventHandler) : base(itemView)
        {
            //image
            Image = itemView.FindViewById<AppCompatImageView>(Resource.Id.imageview);
            //checkmark
            ImageCheck = itemView.FindViewById<AppCompatImageView>(Resource.Id.imagecheck);
            //title
            ImageDescription = itemView.FindViewById<TextView>(Resource.Id.image_description);

            Image.LongClick += (sender, e) =>
            {
                listener_longclick(AdapterPosition);
            };

            ImageDescription.Click += (sender, e) =>
            {
                eventHandler(new Tuple<AvvikAddItems, int>(this, AdapterPosition));
            };

            Image.Click += (sender, e) =>
            {
                eventHandler(new Tuple<AvvikAddItems, int>(this, AdapterPosition));
            };
        }
    }

    public class AvvikAddAdapter : RecyclerView.Adapter
    {
        public event EventHandler<Tuple<AvvikAddItems, int>> ItemClick;
        public event EventHandler<int> ItemLongClick;
        AvvikAddActivity owner;
        /// <summary>
        /// True while images are being selected; OnBindViewHolder reads it to decide whether a
        /// newly bound cell shows its check.
        /// </summary>
        public bool editMode = false;

        View itemView;
        /// <summary>
        /// Image ids in display order. A row's position is its index in this list, and ItemCount is
        /// the list's length.
        /// </summary>
        public List<int> avvikImageID = new List<int>();
        /// <summary>
        /// Ids of the images selected for deletion.
        /// </summary>
        public List<int> imageIdsToDelete = new List<int>();

        /// <summary>
        /// Check views of bound cells. Each entry's Id is the image id of the cell it was last
        /// bound to, which is how the methods below find the check of a given image.
        /// </summary>
        public List<AppCompatImageView> imageCheck = new List<AppCompatImageView>();
        public List<TextView> titles = new List<TextView>();

        public int Position { get; set; }

        public AvvikAddAdapter(Context o, int avvikID)
        {
            owner = (AvvikAddActivity)o;

            // Only ids are kept here; each image's bytes and title are loaded from storage when
            // its cell is bound.
            avvikImageID = AvvikImageData.GetAvvikImageIds(avvikID);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.image_recycler_item, parent, false);

            return new AvvikAddItems(itemView, OnLongClick, OnClick);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (avvikImageID.Count > 0)
            {
                AvvikImages avvikImage = AvvikImageData.GetAvvikImage(avvikImageID[position]);

                AvvikAddItems view = holder as AvvikAddItems;

                // A cell bound while selecting shows its check, marked if its image is selected.
                view.ImageCheck.SetImageResource(imageIdsToDelete.Contains(avvikImageID[position]) ? Resource.Drawable.ic_checkmark : Resource.Drawable.ic_circle);
                view.ImageCheck.Visibility = editMode ? ViewStates.Visible : ViewStates.Gone;

                // The target box is a third of the screen height by half its width, computed in
                // integer division before widening to double. For example, a 1080x1920 screen
                // gives 640 by 540.
                Point size = new Point();
                owner.WindowManager.DefaultDisplay.GetSize(size);

                double viewHeight = size.Y / 3;
                double viewWidth = size.X / 2;

                //decode
                BitmapFactory.Options options = new BitmapFactory.Options();
                // This first pass fills only OutWidth and OutHeight, without decoding any pixels.
                options.InJustDecodeBounds = true;

                BitmapFactory.DecodeByteArray(avvikImage.Image, 0, avvikImage.Image.Length, options);

                //original values
                var height = options.OutHeight;
                var width = options.OutWidth;
                double scale = 1;

                // Portrait images are fitted to the box height, landscape and square ones to its
                // width. On the 640 by 540 box, a 3000x4000 image gets scale 0.16 and becomes
                // 480x640, while a 4000x3000 one gets 0.135 and becomes 540x405.
                if (height > width)
                {
                    scale = viewHeight / height;
                }
                else
                {
                    scale = viewWidth / width;
                }

                int newWidth = (int)(width * scale);
                int newHeight = (int)(height * scale);

                options.OutHeight = newHeight;
                options.OutWidth = newWidth;

                options.InJustDecodeBounds = false;

                // This pass decodes the full pixel data; the reduction to newWidth by newHeight is
                // done by CreateScaledBitmap below.
                Bitmap finalBitmap = BitmapFactory.DecodeByteArray(avvikImage.Image, 0, avvikImage.Image.Length, options);

                // The scaled copy is a separate bitmap, so the full decode can be recycled right
                // after; at an unchanged size the full decode itself comes back and is kept.
                Bitmap scaledBitmap = Bitmap.CreateScaledBitmap(finalBitmap, newWidth, newHeight, false);
                view.Image.SetImageBitmap(scaledBitmap);

                view.Image.Clickable = true;
                view.Image.LongClickable = true;

                //set unique id to check and title --> by image id bec every image has its own check and title
                view.ImageCheck.Id = avvikImage.ImageId;
                view.ImageDescription.Id = avvikImage.ImageId;

                //add to list to check editmode; the entries of this image, and of these views bound
                //before to another image (their Id is now this image id), are dropped first
                imageCheck.RemoveAll(x => x.Id == avvikImage.ImageId);
                titles.RemoveAll(x => x.Id == avvikImage.ImageId);
                imageCheck.Add(view.ImageCheck);
                titles.Add(view.ImageDescription);

                if (scaledBitmap != finalBitmap)
                    finalBitmap.Recycle();
                finalBitmap = null;

                // SetImageTitle looks up the caption by image id, so it has to run after the
                // caption was added to titles above.
                SetImageTitle(avvikImage.Imagetitle, position);

                // Gives each row its own transition name, for example "2_image" for row 2.
                Android.Support.V4.View.ViewCompat.SetTransitionName(view.Image, position + "_image");
            }
        }

        /// <summary>
        /// Appends the id at the end, so its row is the old count: with 3 ids, the new one lands at
        /// row 3.
        /// </summary>
        public void InsertItem(int id)
        {
            avvikImageID.Add(id);
            NotifyItemInserted(avvikImageID.Count - 1);
        }

        /// <summary>
        /// Reloads the image from storage and writes its title, or the no_title string when the
        /// title is empty, into the caption of the bound cell found by image id.
        /// </summary>
        public void UpdateTitle(int position)
        {
            int avvikImageId = avvikImageID[position];

            int index = titles.FindIndex(x => x.Id == avvikImageId);

            // A cell that is not bound gets its title when it is bound.
            if (index == -1)
                return;

            string title = AvvikImageData.GetAvvikImage(avvikImageId).Imagetitle;

            //set default title if empty
            if (string.IsNullOrEmpty(title))
            {
                titles[index].Text = owner.GetString(Resource.String.no_title);
            }
            else
            {
                titles[index].Text = title;
            }
        }

        /// <summary>
        /// Drops the cell's check and caption entries, then asks for a rebind, and OnBindViewHolder
        /// adds them back. The cell must be bound: for an unbound one FindIndex gives -1, and
        /// RemoveAt(-1) throws.
        /// </summary>
        public void UpdateItem(int position)
        {
            int avvikImageId = avvikImageID[position];

            int index = imageCheck.FindIndex(x => x.Id == avvikImageId); ;
            imageCheck.RemoveAt(index);

            index = titles.FindIndex(x => x.Id == avvikImageId);
            titles.RemoveAt(index);

            NotifyItemChanged(position);
        }

        /// <summary>
        /// Only called from OnBindViewHolder, right after the caption entry for this image was
        /// added, so the lookup finds it.
        /// </summary>
        void SetImageTitle(string title, int position)
        {
            int avvikImageId = avvikImageID[position];

            int index = titles.FindIndex(x => x.Id == avvikImageId);

            if (string.IsNullOrEmpty(title))
            {
                titles[index].Text = owner.GetString(Resource.String.no_title);
            }
            else
            {
                titles[index].Text = title;
            }
        }

        /// <summary>
        /// The id is read before the row is removed, because storage deletion needs it. The row and
        /// its view entries go next, and NotifyItemRemoved shifts the rows that follow up by one.
        /// </summary>
        public void RemoveItemAt(int position)
        {
            int avvikImageId = avvikImageID[position];

            AvvikImageData.Delete(AvvikImageData.GetAvvikImage(avvikImageId));

            avvikImageID.RemoveAt(position);

            // A cell that is not bound has no entries, so nothing is removed for it.
            imageCheck.RemoveAll(x => x.Id == avvikImageId);
            titles.RemoveAll(x => x.Id == avvikImageId);

            NotifyItemRemoved(position);
        }

        public void RemoveItems()
        {
            imageIdsToDelete.Sort();
            editMode = false;

            // Each id's row is looked up with IndexOf just before its removal, so the shifts
            // caused by earlier removals are already counted. For example, with ids [5,8,9] and
            // selection [9,5], sorting gives [5,9]; id 9 is removed at row 2, then id 5 at row 0.
            for (int i = imageIdsToDelete.Count - 1; i >= 0; i--)
            {
                int index = avvikImageID.IndexOf(imageIdsToDelete[i]);
                RemoveItemAt(index);
            }

            imageIdsToDelete.Clear();

            // Bound checks are hidden with Invisible and reset to the empty circle. Cells bound
            // later use Gone, because editMode is now false.
            foreach (AppCompatImageView check in imageCheck)
            {
                check.Visibility = ViewStates.Invisible;
                check.SetImageResource(Resource.Drawable.ic_circle);
            }
        }

        /// <summary>
        /// Leaves every image in place; only the selection and the check marks are cleared.
        /// </summary>
        public void CancelEditMode()
        {
            editMode = false;

            foreach (AppCompatImageView check in imageCheck)
            {
                check.Visibility = ViewStates.Invisible;
                check.SetImageResource(Resource.Drawable.ic_circle);
            }

            imageIdsToDelete.Clear();
        }

        /// <summary>
        /// Selects every image, bound or not; unbound cells show their mark once bound, since
        /// binding consults imageIdsToDelete. This method does not change editMode.
        /// </summary>
        public void CheckAll()
        {
            imageIdsToDelete.Clear();

            foreach (var id in avvikImageID)
            {
                imageIdsToDelete.Add(id);
            }

            foreach (AppCompatImageView check in imageCheck)
            {
                check.Visibility = ViewStates.Visible;
                check.SetImageResource(Resource.Drawable.ic_checkmark);
            }
        }

        public override int ItemCount
        {
            get { return avvikImageID.Count; }
        }

        /// <summary>
        /// In edit mode, tapping the only selected image raises ItemClick rather than deselecting
        /// it, so taps never empty the selection. Tapping another selected image deselects it, and
        /// tapping an unselected one selects it. Outside edit mode, every tap raises ItemClick.
        /// </summary>
        void OnClick(Tuple<AvvikAddItems, int> tuple)
        {
            if (editMode)
            {
                int avvikImageId = avvikImageID[tuple.Item2];

                //deselect
                int index = imageIdsToDelete.IndexOf(avvikImageId);

                //If one was selected for deletion then cancel delete mode and view image
                if (imageIdsToDelete.Count == 1 && index != -1)
                {
                    ItemClick?.Invoke(this, tuple);
                }
                else if (index != -1)
                {
                    imageIdsToDelete.RemoveAt(index);
                    // The tapped cell is bound, so its check is present in imageCheck.
                    index = imageCheck.FindIndex(x => x.Id == avvikImageId);
                    imageCheck[index].SetImageResource(Resource.Drawable.ic_circle);
                }
                //select
                else
                {
                    imageIdsToDelete.Add(avvikImageId);
                    index = imageCheck.FindIndex(x => x.Id == avvikImageId);

                    imageCheck[index].SetImageResource(Resource.Drawable.ic_checkmark);
                }
            }
            else
            {
                ItemClick?.Invoke(this, tuple);
            }
        }

        /// <summary>
        /// Acts only outside edit mode. It starts the selection with the pressed image, shows the
        /// checks of all bound cells, marks this one and raises ItemLongClick; long presses during
        /// edit mode are ignored.
        /// </summary>
        void OnLongClick(int position)
        {
            if (!editMode)
            {
                editMode = true;
                imageIdsToDelete.Add(avvikImageID[position]);

                foreach (AppCompatImageView check in imageCheck)
                {
                    check.Visibility = ViewStates.Visible;
                }

                int avvikImageId = avvikImageID[position];

                int index = imageCheck.FindIndex(x => x.Id == avvikImageId);
                imageCheck[index].SetImageResource(Resource.Drawable.ic_checkmark);

                ItemLongClick?.Invoke(this, position);
            }
        }
    }
}
