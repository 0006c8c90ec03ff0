/*
 * Table TempNoteNotSynced repeats NoteNotSynced's columns and length limits, but _id is a plain
 * int, so sqlite-net generates no key for it.
 */
using System;
using SQLite;
using SysaVia.Model;

namespace SysaVia.Model
{
    [Table("TempNoteNotSynced")]
    public class TempNoteNotSynced
    {
        public int _id { get; set; }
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
