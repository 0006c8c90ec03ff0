/*
 * Maps this row shape onto the HoursNotSynced table, the same table name the HoursNotSynced class
 * uses, adds IsLocked and declares no primary key attribute.
 */
using System;
using SQLite;

namespace SysaVia.Model
{
    [Table("HoursNotSynced")]
    public class HoursCombined
    {
        public int id { get; set; }
        public int LocalActivityId { get; set; }
        public int LocalProjectId { get; set; }
        public int LocalTimeTypeId { get; set; }
        public DateTime Date { get; set; }
        public double Hours { get; set; }
        public string Note { get; set; }
        public bool IsLocked { get; set; }
    }
}
