using System;
using System.Collections.Generic;
using System.Linq;
using Android.Support.V7.Widget;
using Android.Views;
using SysaVia.Data;
using SysaVia.Model;

namespace SysaVia.Droid.Fragments.RecyclerViews
{
    /// <summary>
    /// Adapter for note entries; like the hours and deviation lists, an empty list shows one
    /// placeholder row and ItemCount is never zero. Locked (synced) notes and notes in an upload
    /// are shown with a check mark and report no click.
    /// </summary>
    public class NoteListAdapter : RecyclerView.Adapter
    {
        public event EventHandler<int> ItemClick;
        private Android.Content.Context owner;
        public List<NoteCombined> notes = new List<NoteCombined>();
        private const int ITEMS = 1;
        private const int ITEM_NOT_FOUND = 0;

        public NoteListAdapter(Android.Content.Context o)
        {
            owner = o;
        }

        /// <summary>
        /// Replaces the notes list with a new list ordered by Created, the order the data layer
        /// uses.
        /// </summary>
        public void SortList()
        {
            if (notes.Count > 0)
                notes = notes.OrderBy(n => n.Created).ToList();
        }

        public override int GetItemViewType(int position)
        {
            if (notes.Count == 0)
                return ITEM_NOT_FOUND;

            return ITEMS;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == ITEM_NOT_FOUND)
            {
                var itemNotFoundView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.rv_item_not_found, parent, false);
                return new NoteListItemNotFound(itemNotFoundView);
            }
            else
            {
                var itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.rv_note_list_item, parent, false);
                return new NoteListItem(itemView, OnClick);
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // As in the twins, the holder is cast by list state, so the list and the notify calls
            // must stay in step.
            if (notes.Count > 0)
            {
                var note = notes[position];
                var item = holder as NoteListItem;

                var project_name = ProjectData.GetProjectName(note.LocalProjectId);

                if (project_name == null)
                    project_name = owner.Resources.GetString(Resource.String.not_found);

                item.Caption1.Text = note.Created.ToString("dddd") + " " + note.Created.ToString(TimePeriods.shortDate);
                item.Caption2.Text = note.Title + " (" + project_name + ")";

                if (IsLocked(note))
                    item.Icon.SetImageResource(Resource.Drawable.check_circle);
                else
                    item.Icon.SetImageResource(Resource.Drawable.NumberOneInBlackCircle);
            }
            else
            {
                (holder as NoteListItemNotFound).NotFound.Text = owner.Resources.GetString(Resource.String.notes_not_found);
            }
        }

        /// <summary>
        /// Adds the note at its sorted position. ReverseTempNote gives null when the note can no
        /// longer be restored; then nothing is added.
        /// </summary>
        public void InsertItem(NoteNotSynced note)
        {
            if (note == null)
                return;

            notes.Add(new NoteCombined
            {
                id = note._id,
                Created = note.Created,
                Modified = note.Modified,
                LocalProjectId = note.LocalProjectId,
                Title = note.Title,
                IsLocked = false
            });

            SortList();

            // A first entry replaces the placeholder row, so the whole list is redrawn.
            if (notes.Count == 1)
                NotifyDataSetChanged();
            else
                NotifyItemInserted(notes.FindIndex(n => n.id == note._id));
        }

        /// <summary>
        /// Copies what the editor can change; the sort key Created stays, so the row keeps its
        /// position. An unknown id is ignored.
        /// </summary>
        public void UpdateItem(NoteNotSynced note)
        {
            int position = notes.FindIndex(n => n.id == note._id);

            if (position != -1)
            {
                notes[position].Title = note.Title;
                notes[position].LocalProjectId = note.LocalProjectId;
                notes[position].Modified = note.Modified;
                NotifyItemChanged(position);
            }
        }

        /// <summary>
        /// Removes the first entry with a matching id; an unknown id is ignored.
        /// </summary>
        public void RemoveItem(int id)
        {
            int position = notes.FindIndex(n => n.id == id);

            if (position != -1)
                RemoveItemAt(position);
        }

        public void RemoveItemAt(int position)
        {
            notes.RemoveAt(position);

            // The last entry gives way to the placeholder row, so the count stays 1.
            if (notes.Count == 0)
                NotifyDataSetChanged();
            else
                NotifyItemRemoved(position);
        }

        private bool IsLocked(NoteCombined note)
        {
            return note.IsLocked || NotesInSyncData.IsInSync(note.id);
        }

        void OnClick(int position)
        {
            // Locked notes have id -1 and no local row to edit, and notes in an upload must not
            // change, so neither opens the editor.
            if (IsLocked(notes[position]))
                return;

            ItemClick?.Invoke(this, position);
        }

        public override int ItemCount
        {
            get
            {
                // With no entries the count is 1, the placeholder row.
                if (notes.Count == 0)
                    return ITEM_NOT_FOUND + 1;
                else
                    return notes.Count;
            }
        }
    }
}
