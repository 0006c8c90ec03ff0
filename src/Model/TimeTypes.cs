/*
 * Table TimeTypes holds time types by local auto id, with a company id, a LocalTimeTypeId, a name,
 * a sync flag and LastModifiedAuto.
 */
using SQLite;
namespace SysaVia.Model
{
    [Table("TimeTypes")]

    public class TimeTypes
    {

        [PrimaryKey, AutoIncrement]

        public int id { get; set; }

        public int ServerCompanyId { get; set; }

        public int LocalTimeTypeId { get; set; }

        [MaxLength(100)]

        public string Name { get; set; }

        public bool IsSynced { get; set; }
        public int LastModifiedAuto { get; set; }
    }
}
