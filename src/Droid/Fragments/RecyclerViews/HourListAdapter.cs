/*
 * Feeds a RecyclerView with a date-sorted list of hour entries or, when that list is empty, a
 * single placeholder row saying none were found. ItemCount, GetItemViewType and OnBindViewHolder
 * all branch on whether hours is empty, so entries and the placeholder never appear together.
 * InsertItem and UpdateItem re-sort by date after each change. The insert, update and remove
 * methods report each change to the view, and they use a change of row 0 when switching between
 * empty and non-empty, since the row count stays 1. Row taps pass from HoursListItem through
 * OnClick to ItemClick as an adapter position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;
using SysaVia.Data;
using SysaVia.Model;
using Android.OS;

namespace SysaVia.Droid.Fragments.RecyclerViews
{
    public class HourListAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Raised with the tapped row's adapter position, not the entry id.
        /// </summary>
        public event EventHandler<int> ItemClick;
        private Android.Content.Context owner;
        /// <summary>
        /// SortList replaces this list with a new one rather than reordering it, so a reference
        /// taken before a sort no longer tracks the adapter.
        /// </summary>
        public List<HoursCombined> hours = new List<HoursCombined>();
        /// <summary>
        /// View types; since ITEM_NOT_FOUND is 0, ItemCount reports ITEM_NOT_FOUND + 1 = 1 row for
        /// the placeholder.
        /// </summary>
        private const int ITEMS = 1;
        private const int ITEM_NOT_FOUND = 0;

        public HourListAdapter(Android.Content.Context o)
        {
            owner = o;
        }

        public void SortList()
        {
            // OrderBy is a stable sort, so entries with the same Date keep their current relative
            // order.
            if (hours.Count > 0)
                hours = hours.OrderBy(h => h.Date).ToList();
        }

        public override int GetItemViewType(int position)
        {
            // Every row gets the same type, chosen by whether the list is empty rather than by
            // position.
            if (hours.Count == 0)
                return ITEM_NOT_FOUND;

            return ITEMS;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == ITEM_NOT_FOUND)
            {
                var ItemNotFoundView = LayoutInflater.From(parent.Context)
                        .Inflate(Resource.Layout.rv_item_not_found,
                                 parent, false);

                return new HoursListItemNotFound(ItemNotFoundView);
            }
            else
            {
                var itemView = LayoutInflater.From(parent.Context)
                        .Inflate(Resource.Layout.rv_detalist_icon_hours_item,
                                 parent, false);
                // OnClick is handed to the holder so that its taps reach ItemClick.
                return new HoursListItem(itemView, OnClick);
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Matches GetItemViewType: an empty list means the holder was created as the
            // placeholder.
            if (hours.Count > 0)
            {
                var hour = hours[position];
                // The cast relies on a non-empty list having produced ITEMS holders.
                var item = holder as HoursListItem;

                var project_name = ProjectData.GetProjectName(hour.LocalProjectId);

                // A failed name lookup falls back to the not_found string, so the caption still
                // shows text.
                if (project_name == null) { project_name = owner.Resources.GetString(Resource.String.not_found); }

                var activity_name = ActivityData.GetActivityName(hour.LocalActivityId);

                if (activity_name == null) { activity_name = owner.Resources.GetString(Resource.String.not_found); }

                // Weekday name followed by the date in TimePeriods.shortDate format.
                item.Caption1.Text = hour.Date.ToString("dddd") + " " + hour.Date.ToString(TimePeriods.shortDate);
                item.Caption2.Text = activity_name + " - " + project_name;
                item.Hours.Text = hour.Hours.ToString();

                // Locked or already synced entries get the check icon and a non-clickable frame;
                // all others get the other icon and a clickable frame.
                if (hour.IsLocked || HoursInSyncData.IsInSync(hour.id)){
                    item.Icon.SetImageResource(Resource.Drawable.check_circle);
                    item.Frame.Clickable = false;
                }
                else{
                    item.Icon.SetImageResource(Resource.Drawable.NumberOneInBlackCircle);
                    item.Frame.Clickable = true;
                }      
            }
            else
            {
                (holder as HoursListItemNotFound).NotFound.Text = owner.Resources.GetString(Resource.String.hours_not_found);
            }
        }

        /// <summary>
        /// Adds the entry only if its date is inside dateFrom..dateTo, both ends included, and
        /// returns the running total, which grows by its hours. Example: total 7.5 plus a 2-hour entry in
        /// range gives 9.5.
        /// </summary>
        public double InsertItem(int id, double numberOfHoursTotal, HoursNotSynced hourDB, DateTime dateFrom, DateTime dateTo)
        {
            // Built from a not-yet-synced record, so IsLocked starts false.
            HoursCombined newItem = new HoursCombined();

            newItem.Date = hourDB.Date;
            newItem.Hours = hourDB.Hours;
            newItem.id = hourDB.id;
            newItem.IsLocked = false;
            newItem.LocalActivityId = hourDB.LocalActivityId;
            newItem.LocalProjectId = hourDB.LocalProjectId;
            newItem.LocalTimeTypeId = hourDB.LocalTimeTypeId;
            newItem.Note = hourDB.Note;

            if (newItem.Date >= dateFrom && newItem.Date <= dateTo)
            {
                hours.Add(newItem);

                SortList();

                numberOfHoursTotal += hourDB.Hours;

                if (hours.Count == 1)
                {
                    // A first entry replaces the single placeholder row, so the count stays 1 and
                    // row 0 is reported as changed.
                    NotifyItemChanged(0);
                }
                else
                {
                    // After sorting, the row is located by the id argument to report where the new
                    // entry landed.
                    for (int i = 0; i < hours.Count; i++)
                    {
                        if (hours[i].id == id)
                        {
                            NotifyItemInserted(i);
                            break;
                        }
                    }
                }
            }

            return numberOfHoursTotal;
        }

        /// <summary>
        /// Edits the matching entry in place and returns the new total of all hours, or 0 when no
        /// entry has that id.
        /// </summary>
        public double UpdateItem(int id, HoursNotSynced hourDB, DateTime dateFrom, DateTime dateTo)
        {
            for (int i = 0; i < hours.Count; i++)
            {
                if (hours[i].id == id)
                {
                    int fromPosition = i;
                    int toPosition = 0;

                    // The same object is edited in place, so its id and IsLocked stay unchanged.
                    hours[i].Date = hourDB.Date;
                    hours[i].Hours = hourDB.Hours;
                    hours[i].LocalActivityId = hourDB.LocalActivityId;
                    hours[i].LocalProjectId = hourDB.LocalProjectId;
                    hours[i].LocalTimeTypeId = hourDB.LocalTimeTypeId;
                    hours[i].Note = hourDB.Note;

                    SortList();

                    // An entry moved outside the range is removed from the list.
                    if (hourDB.Date >= dateFrom && hourDB.Date <= dateTo)
                    {
                        // Finds the entry's row after the sort.
                        for (int j = 0; j < hours.Count; j++)
                        {
                            if (hours[j].id == id)
                            {
                                toPosition = j;
                                break;
                            }
                        }

                        // Reports the change at the old row, then the move; e.g. an entry at row 3
                        // that becomes the earliest is reported as changed at 3, then moved from 3
                        // to 0.
                        NotifyItemChanged(fromPosition);
                        if (fromPosition != toPosition)
                        {
                            NotifyItemMoved(fromPosition, toPosition);
                        }
                    }
                    else
                    {
                        // Found by id, as the sort may have moved it, and reported at the row it
                        // was shown in.
                        hours.RemoveAt(hours.FindIndex(h => h.id == id));
                        if (hours.Count == 0)
                            NotifyItemChanged(0);
                        else
                            NotifyItemRemoved(fromPosition);
                    }

                    // Recomputed over the whole list rather than adjusted by the difference in
                    // hours.
                    return NumberOfTotalHours();
                }

            }

            return 0;
        }

        /// <summary>
        /// Sums Hours over every entry; an empty list gives 0.
        /// </summary>
        public double NumberOfTotalHours()
        {
            var totalHours = 0.0;

            foreach (var hour in hours)
            {
                totalHours += hour.Hours;
            }

            return totalHours;
        }

        /// <summary>
        /// Removes only the first entry with that id and does nothing when none matches.
        /// </summary>
        public void RemoveItem(int id)
        {
            for (int i = 0; i < hours.Count; i++)
            {
                if (hours[i].id == id)
                {
                    hours.RemoveAt(i);
                    // The last entry gives way to the placeholder row, so the count stays 1.
                    if (hours.Count == 0)
                        NotifyItemChanged(0);
                    else
                        NotifyItemRemoved(i);
                    break;
                }
            }
        }

        public void RemoveItemAt(int position)
        {
            // A position outside the list makes RemoveAt throw ArgumentOutOfRangeException.
            hours.RemoveAt(position);
            if (hours.Count == 0)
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
            get
            {
                // An empty list still shows the one placeholder row.
                if (hours.Count == 0)
                    return ITEM_NOT_FOUND + 1;
                else
                    return hours.Count;
            }
        }
    }
}
