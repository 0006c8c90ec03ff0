/*
 * Table HoursInSync has a single int column, HourNotSyncedId, and no declared key.
 */
using SQLite;

namespace SysaVia.Model
{
    [Table("HoursInSync")]
    public class HoursInSync
    {
        public int HourNotSyncedId { get; set; }
    }
}
