/*
 * Table HoursSynced holds hour entries with both server ids and local activity, project and time
 * type ids, plus an IsSynced flag and an int LastModifiedAuto.
 */
using System;
using SQLite;

namespace SysaVia.Model
{
    [Table("HoursSynced")]
    public class HoursSynced
    {
        /// <summary>
        /// This auto-incremented local key is separate from ServerTimeId.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public int ServerTimeId { get; set; }
        public int ServerCompanyId { get; set; }
        public int ServerUserId { get; set; }
        public int LocalActivityId { get; set; }
        public int LocalProjectId { get; set; }
        public int LocalTimeTypeId { get; set; }
        public DateTime Date { get; set; }
        public double Hours { get; set; }
        public string Note { get; set; }
        public bool IsSynced { get; set; }
        public int LastModifiedAuto { get; set; }
    }
}
