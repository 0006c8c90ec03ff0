/*
 * Table NoteNotSynced stores notes under an auto-numbered _id that is assigned on insert.
 */
using System;
using SQLite;
namespace SysaVia.Model
{
    [Table("NoteNotSynced")]
    public class NoteNotSynced
    {
        [PrimaryKey, AutoIncrement]
        public int _id { get; set; }
        public int ServerUserId { get; set; }     
        public int LocalProjectId { get; set; }
        /// <summary>
        /// sqlite-net declares the column with this length, but SQLite itself does not enforce it.
        /// </summary>
        [MaxLength(200)]
        public string Title { get; set; }
        [MaxLength(1000)]
        public string Notes { get; set; }
        public DateTime Created { get; set; }
        public DateTime Modified { get; set; }
    }
}
