/*
 * Backs the vernerunde RecyclerView with a list loaded from VernerundeData for one time period, or
 * with all open rounds. An empty list still yields one row of the placeholder view type, so the
 * user sees a "no items" message instead of a blank list. Single inserts, updates and removals
 * from the fragment are applied by Id, and each change gets the narrowest RecyclerView
 * notification that keeps the rows correct. Row taps come back from the view holders as positions
 * and are passed on through ItemClick. The Context kept by OnCreateViewHolder is what
 * OnBindViewHolder uses to read the placeholder text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using SysaVia.Data;
using SysaVia.Model;

namespace SysaVia.Droid.Activities.Vernerunde.List
{
    public class VernerundeListAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Kept sorted by Date ascending after every insert into a non-empty list, because the
        /// insert positions reported to RecyclerView are looked up after sorting.
        /// </summary>
        List<VernerundeCombined> vernerunder = new List<VernerundeCombined>();
        Context context;
        /// <summary>
        /// Keeps the range of the last known period; the default branch of SetDateToAndFrom leaves
        /// both values as they were.
        /// </summary>
        DateTime dateFrom;
        DateTime dateTo;

        /// <summary>
        /// View type codes; both depend only on whether the list is empty, never on the position.
        /// </summary>
        const int ITEMS = 1;
        const int ITEM_NOT_FOUND = 0;

        //Notify activity of item click in vernerunder list
        public event EventHandler<int> ItemClick;

        public VernerundeListAdapter(int selectedPeriod)
        {
            InitList(selectedPeriod);
        }

        /// <summary>
        /// TimePeriods.ALL loads all open rounds; the others are date ranges matching the spinner
        /// order in period_array.
        /// </summary>
        public void InitList(int selectedPeriod)
        {
            if (selectedPeriod == TimePeriods.ALL)
            {
                vernerunder = VernerundeData.GetAllOpenVernerunderCombined();
                return;
            }
            // The range must be set before the query, because GetCombinedVernerunder reads the
            // fields and not the period.
            SetDateToAndFrom(selectedPeriod);
            vernerunder = VernerundeData.GetCombinedVernerunder(dateFrom, dateTo);
        }

        /// <summary>
        /// Maps a period constant to a start and end date from TimePeriods. An unknown value
        /// changes nothing, so the previous range is used again, or the default DateTime values if
        /// no range was ever set.
        /// </summary>
        void SetDateToAndFrom(int selectedPeriod)
        {
            switch (selectedPeriod)
            {
                case TimePeriods.CURRENTWEEK:
                    //Denne uken
                    dateFrom = TimePeriods.getFirstDayOfWeek();
                    dateTo = TimePeriods.getLastDayOfWeek();
                    break;
                case TimePeriods.LASTWEEK:
                    //Forrige uke
                    dateFrom = TimePeriods.getFirstDayOfLastWeek();
                    dateTo = TimePeriods.getLastDayOfLastfWeek();
                    break;

                case TimePeriods.CURRENTMONTH:
                    //Denne måneden
                    dateFrom = TimePeriods.getFirstDayOfMonth();
                    dateTo = TimePeriods.getLastDayOfMonth();
                    break;

                case TimePeriods.LASTMONTH:
                    //Forrige måned
                    dateFrom = TimePeriods.getFirstDayOfLastMonth();
                    dateTo = TimePeriods.getLastDayOfLastMonth();
                    break;

                case TimePeriods.NEXTMONTH:
                    //Neste måned
                    dateFrom = TimePeriods.getFirstDayOfNextMonth();
                    dateTo = TimePeriods.getLastDayOfNextMonth();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// An empty list gives the placeholder type, which is also the single row ItemCount reports
        /// in that case.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            if (vernerunder.Count == 0) return ITEM_NOT_FOUND;
            return ITEMS;
        }

        /// <summary>
        /// For example, 0 rounds give 1 row (the placeholder) and 3 rounds give 3 rows.
        /// </summary>
        public override int ItemCount
        {
            get
            {
                if (vernerunder.Count == 0) return 1;
                return vernerunder.Count;
            }
        }

        /// <summary>
        /// The cast relies on OnCreateViewHolder having made the holder type that matches the
        /// current emptiness of the list.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (vernerunder.Count > 0)
            {
                var typedHolder = holder as VernerundeListViewHolder;
                var vernerunde = vernerunder[position];

                // The "dddd" format gives the day name in the current culture, followed by the
                // short date format from TimePeriods.
                typedHolder.Caption1.Text = vernerunde.Date.ToString("dddd") + " " + vernerunde.Date.ToString(TimePeriods.shortDate);
                typedHolder.Caption2.Text = vernerunde.Number + " (" + vernerunde.ProjectName + ")";

                // Holders are recycled, so both branches set the icon, Clickable and Focusable.
                // Otherwise a locked row's state would carry over to an open round that reuses its
                // holder.
                if (vernerunde.IsLocked)
                {
                    typedHolder.IconLeft.SetImageResource(Resource.Drawable.closed_lock_item);
                    typedHolder.Frame.Clickable = false;
                    typedHolder.Frame.Focusable = false;
                }
                else
                {
                    typedHolder.IconLeft.SetImageResource(Resource.Drawable.empty_item);
                    typedHolder.Frame.Clickable = true;
                    typedHolder.Frame.Focusable = true;
                }

                // Both branches set the right icon for the same recycling reason.
                if (vernerunde.HasAvvik)
                {
                    typedHolder.IconRight.SetImageResource(Resource.Drawable.deviation_small);
                }
                else
                {
                    typedHolder.IconRight.SetImageResource(Resource.Drawable.no_deviation_small);
                }
            }
            else
            {
                (holder as VernerundeListNotFoundViewHolder).NotFound.Text = context.Resources.GetString(Resource.String.No_items_to_show);
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Kept for OnBindViewHolder, which has no parent view from which to get resources.
            context = parent.Context;
            if (viewType == ITEM_NOT_FOUND)
            {
                return new VernerundeListNotFoundViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_notfound, parent, false));
            }
            else
            {
                return new VernerundeListViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_vernerunde, parent, false), OnClick);
            }
        }

        /// <summary>
        /// A null value is ignored. When the list was empty, the placeholder row becomes the first
        /// real row, so the count stays at 1 and a full refresh is needed. Otherwise the list is
        /// re-sorted and the new row's position is reported. For example, inserting a Tuesday round
        /// into [Monday, Wednesday] gives index 1.
        /// </summary>
        public void InsertItem(VernerundeCombined _vernerunder)
        {
            if (_vernerunder != null)
            {
                vernerunder.Add(_vernerunder);
                if (vernerunder.Count == 1)
                {
                    NotifyDataSetChanged();
                }
                else
                {
                    SortList();
                    var index = vernerunder.FindIndex(x => x.Id == _vernerunder.Id);
                    NotifyItemInserted(index);
                }
            }
        }

        /// <summary>
        /// Only Number, ProjectName and HasAvvik are copied, so Date and the sort position stay the
        /// same and no re-sort is needed. The Id must already be in the list: FindIndex returns -1
        /// otherwise, and the indexer throws.
        /// </summary>
        public void UpdateItem(VernerundeCombined _vernerunde)
        {
            if (_vernerunde != null)
            {
                var index = vernerunder.FindIndex(x => x.Id == _vernerunde.Id);
                vernerunder[index].Number = _vernerunde.Number;
                vernerunder[index].ProjectName = _vernerunde.ProjectName;
                vernerunder[index].HasAvvik = _vernerunde.HasAvvik;
                NotifyItemChanged(index);
            }
        }

        /// <summary>
        /// -1 stands for no round and is ignored. Any other Id must be present, for the same reason
        /// as in UpdateItem.
        /// </summary>
        public void RemoveItem(int id)
        {
            if (id != -1)
            {
                var index = vernerunder.FindIndex(x => x.Id == id);
                vernerunder.RemoveAt(index);
                // Removing the last item brings back the placeholder row, so the count stays one
                // and a full refresh is needed rather than a remove.
                if (vernerunder.Count == 0)
                    NotifyDataSetChanged();
                else
                    NotifyItemRemoved(index);
            }
        }

        /// <summary>
        /// Adds each item the same way InsertItem does, including a sort per item, so every
        /// notification matches the list as it is at that moment. An empty list argument changes
        /// nothing.
        /// </summary>
        public void InsertItems(List<VernerundeCombined> _vernerunder)
        {
            foreach (var item in _vernerunder)
            {
                vernerunder.Add(item);
                if (vernerunder.Count == 1)
                {
                    NotifyDataSetChanged();
                }
                else
                {
                    SortList();
                    var index = vernerunder.FindIndex(x => x.Id == item.Id);
                    NotifyItemInserted(index);
                }
            }
        }

        /// <summary>
        /// OrderBy keeps the relative order of rounds that share a Date, and it replaces the list
        /// with a new sorted instance.
        /// </summary>
        public void SortList()
        {
            if (vernerunder.Count > 0)
            {
                vernerunder = vernerunder.OrderBy(h => h.Date).ToList();
            }
        }

        /// <summary>
        /// Handed to each row holder, which calls it with the holder's current adapter position.
        /// </summary>
        void OnClick(int position)
        {
            ItemClick?.Invoke(this, position);
        }

        /// <summary>
        /// These position lookups index the list directly. On the placeholder row the list is
        /// empty, so they throw ArgumentOutOfRangeException.
        /// </summary>
        public int GetId(int position)
        {
            return vernerunder[position].Id;
        }

        public bool IsVernerundeLocked(int position)
        {
            return vernerunder[position].IsLocked;
        }

        public VernerundeCombined GetItem(int position)
        {
            return vernerunder[position];
        }
    }
}
