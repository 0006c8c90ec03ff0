/*
 * Table NoteEdit repeats NoteNotSynced's columns but replaces the auto key with a plain
 * NoteNotSynchedID int, so no key is generated on insert.
 */
using System;
using SQLite;

namespace SysaVia.Model
{
    [Table("NoteEdit")]
    public class NoteEdit
    {
        public int NoteNotSynchedID { get; set; }
        public int ServerUserId { get; set; }
        public int LocalProjectId { get; set; }
        [MaxLength(200)]
        public string Title { get; set; }
        [MaxLength(1000)]
        public string Notes { get; set; }
        public DateTime Created { get; set; }
        public DateTime Modified { get; set; }
    }
}
