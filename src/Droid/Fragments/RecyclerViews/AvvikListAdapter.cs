/*
 * Lists records sorted by creation date in a RecyclerView and shows a single placeholder row with
 * a not-found message when the list is empty. For an empty list ItemCount returns 1 and
 * GetItemViewType returns the placeholder type. Because of this, inserts and removes that move
 * between empty and non-empty report a change of row 0 rather than an insert or removal. Each row
 * shows the date, title and project name, plus either a check icon or an image counter depending
 * on the record's lock and sync state. Taps reach ItemClick through the view holder as a row
 * position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using SysaVia.Data;
using SysaVia.Model;

namespace SysaVia.Droid.Fragments.RecyclerViews
{
    public class AvvikListAdapter : RecyclerView.Adapter
    {
        public event EventHandler<int> ItemClick;
        private Android.Content.Context owner;
        public List<Avvik> avvik_list = new List<Avvik>();
        /// <summary>
        /// View types; ITEM_NOT_FOUND + 1 also serves as the row count of 1 for the placeholder.
        /// </summary>
        private const int ITEMS = 1;
        private const int ITEM_NOT_FOUND = 0;

        public AvvikListAdapter(Android.Content.Context o)
        {
            owner = o;
        }

        public override int GetItemViewType(int position)
        {
            if (avvik_list.Count == 0)
                return ITEM_NOT_FOUND;

            return ITEMS;
        }

        /// <summary>
        /// Replaces avvik_list with a new list ordered by DateCreated. OrderBy is stable, so
        /// records with equal dates keep their order, and a reference taken before the call keeps
        /// the old order.
        /// </summary>
        public void SortList()
        {
            if (avvik_list.Count > 0)
                avvik_list = avvik_list.OrderBy(h => h.DateCreated).ToList();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {

            if (viewType == ITEM_NOT_FOUND)
            {
                var ItemNotFoundView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.rv_item_not_found, parent, false);
                return new AvvikListItemNotFound(ItemNotFoundView);
            }
            else
            {
                var itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.rv_icon_frame_detalist_item, parent, false);
                var counter = itemView.FindViewById<AppCompatTextView>(Resource.Id.rv_detalist_item_image_counter);

                // Before Lollipop the vector background is built through VectorDrawableCompat;
                // from Lollipop on the resource is loaded directly.
                if (Build.VERSION.SdkInt < BuildVersionCodes.Lollipop)
                    counter.Background = Android.Support.Graphics.Drawable.VectorDrawableCompat.Create(owner.Resources, Resource.Drawable.counter_background, owner.ApplicationContext.Theme);
                else
                    counter.Background = owner.Resources.GetDrawable(Resource.Drawable.counter_background, owner.ApplicationContext.Theme);

                return new AvvikListItem(itemView, OnClick);
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (avvik_list.Count > 0)
            {
                var avvik = avvik_list[position];
                var item = holder as AvvikListItem;

                var project_name = ProjectData.GetProjectName(avvik.LocalProjectID);

                if (project_name == null)
                    project_name = owner.Resources.GetString(Resource.String.not_found);

                // DateCreated must have a value. "dddd" gives the full weekday name in the current
                // culture, followed by the date in TimePeriods.shortDate format.
                item.Caption1.Text = avvik.DateCreated.Value.ToString("dddd") + " " + avvik.DateCreated.Value.ToString(TimePeriods.shortDate);
                item.Caption2.Text = avvik.Title + " (" + project_name + ")";


                // Locked or in-sync records get the check icon, a non-clickable frame and no
                // counter. All others get the number icon and their image count.
                if (avvik.IsLockedForEditing || AvvikData.IsInSync(avvik.Id)){
                    item.Icon.SetImageResource(Resource.Drawable.check_circle);
                    item.Frame.Clickable = false;
                    item.ImageCounter.Visibility = ViewStates.Gone;
                }else{
                    item.Icon.SetImageResource(Resource.Drawable.NumberOneInBlackCircle);
                    item.Frame.Clickable = true;
                    item.ImageCounter.Visibility = ViewStates.Visible;
                    item.ImageCounter.Text = AvvikImageData.ImageCount(avvik.Id).ToString();
                }
            }
            else
            {
                (holder as AvvikListItemNotFound).NotFound.Text = owner.Resources.GetString(Resource.String.avvik_not_feound);
            }
        }

        /// <summary>
        /// After sorting, the new record's row is found by Id and reported as inserted there. With
        /// dates [Jan, Mar], inserting Feb gives row 1.
        /// </summary>
        public void InsertItem(Avvik avvik)
        {
            avvik_list.Add(avvik);
            this.SortList();

            // A first entry replaces the single placeholder row, so the count stays 1 and row 0
            // is reported as changed.
            if (avvik_list.Count == 1)
            {
                NotifyItemChanged(0);
            }
            else
            {
                for (int i = 0; i < avvik_list.Count; i++)
                {
                    if (avvik_list[i].Id == avvik.Id)
                    {
                        NotifyItemInserted(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Only the project and title are copied onto the stored record. Sorting uses DateCreated,
        /// so the row normally keeps its place, but a move is still reported if the position
        /// changes. An unknown Id does nothing.
        /// </summary>
        public void UpdateItem(Avvik avvik)
        {
            for (int i = 0; i < avvik_list.Count; i++)
            {
                if (avvik_list[i].Id == avvik.Id)
                {
                    int fromPosition = i;
                    int toPosition = 0;

                    avvik_list[i].LocalProjectID = avvik.LocalProjectID;
                    avvik_list[i].Title = avvik.Title;

                    this.SortList();

                    for (int j = 0; j < avvik_list.Count; j++)
                    {
                        if (avvik_list[j].Id == avvik.Id)
                        {
                            toPosition = j;
                            break;
                        }
                    }

                    NotifyItemChanged(fromPosition);
                    if (fromPosition != toPosition)
                    {
                        NotifyItemMoved(fromPosition, toPosition);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Removes the first record with this Id; an unknown Id does nothing.
        /// </summary>
        public void RemoveItem(int id)
        {
            for (int i = 0; i < avvik_list.Count; i++)
            {
                if (avvik_list[i].Id == id)
                {
                    avvik_list.RemoveAt(i);
                    // The last entry gives way to the placeholder row, so the count stays 1.
                    if (avvik_list.Count == 0)
                        NotifyItemChanged(0);
                    else
                        NotifyItemRemoved(i);
                    break;
                }
            }
        }

        /// <summary>
        /// The position must be within avvik_list; the same placeholder rule applies when the last
        /// record goes.
        /// </summary>
        public void RemoveItemAt(int position)
        {
            avvik_list.RemoveAt(position);
            if (avvik_list.Count == 0)
                NotifyItemChanged(0);
            else
                NotifyItemRemoved(position);
        }

        void OnClick(int position)
        {
            ItemClick?.Invoke(this, position);
        }

        public override int ItemCount
        {
            get { if (avvik_list.Count == 0)
                    return ITEM_NOT_FOUND + 1;
                else
                    return avvik_list.Count; }
        }
    }
}
