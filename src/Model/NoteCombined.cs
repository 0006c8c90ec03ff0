/*
 * Table NoteCombined has a project id, a lock flag, created and modified times and a title; id
 * carries no primary key attribute.
 */
using System;
using SQLite;

namespace SysaVia.Model
{
    [Table("NoteCombined")]
    public class NoteCombined
    {
        public int id { get; set; }
        public int LocalProjectId { get; set; }
        public bool IsLocked { get; set; }
        public DateTime Created { get; set; }
        public DateTime Modified { get; set; }
        [MaxLength(200)]
        public string Title { get; set; }
    }
}
