/*
 * Table NoteSynced holds notes with company and user ids and an int LastModifiedAuto; its key
 * NoteId is auto-numbered locally, and the project column is spelled LocalProjectID.
 */
using System;
using SQLite;
namespace SysaVia.Model
{
    [Table("NoteSynced")]
    public class NoteSynced
    {
        [PrimaryKey, AutoIncrement]
        public int NoteId { get; set; }
        public int ServerCompanyId { get; set; }
        public int ServerUserId { get; set; }     
        public int LocalProjectID { get; set; }
        [MaxLength(200)]
        public string Title { get; set; }
        [MaxLength(1000)]
        public string Notes { get; set; }
        public DateTime Created { get; set; }
        public DateTime Modified { get; set; }
        public int LastModifiedAuto { get; set; }
       
    }
}
