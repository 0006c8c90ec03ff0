/*
 * Table HoursNotSynced stores hour entries under an auto-incremented id that sqlite-net assigns on
 * insert, with user, activity, project and time type ids.
 */
using System;
using SQLite;

namespace SysaVia.Model
{
    [Table("HoursNotSynced")]
    public class HoursNotSynced
    {
        [PrimaryKey,AutoIncrement]
        public int id { get; set; }
        public int ServerUserId { get; set; }
        public int LocalActivityId { get; set; }
        public int LocalProjectId { get; set; }
        public int LocalTimeTypeId { get; set; }
        public DateTime Date { get; set; }
        public double Hours { get; set; }
        public string Note { get; set; }
    }
}
