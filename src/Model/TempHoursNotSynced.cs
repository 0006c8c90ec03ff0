/*
 * Table TempHoursNotSynced repeats HoursNotSynced's columns, but id has no primary key or
 * auto-increment attribute, so its value is stored exactly as given.
 */
using System;
using SQLite;

namespace SysaVia.Model
{
    [Table("TempHoursNotSynced")]
    public class TempHoursNotSynced
    {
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
