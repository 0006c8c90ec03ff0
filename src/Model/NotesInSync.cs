/*
 * Table NotesInSync has a single int column, NoteNotSyncedId, and no declared key.
 */
using SQLite;

namespace SysaVia.Model
{
    [Table("NotesInSync")]
    public class NotesInSync
    {
        public int NoteNotSyncedId { get; set; }
    }
}
