/*
 * Table Projects keeps projects under a local auto id, next to a separate LocalProjectId int, a
 * company id, a name, number and status, a sync flag and LastModifiedAuto.
 */
using SQLite;
namespace SysaVia.Model
{
    [Table("Projects")]

    public class Projects
    {

        [PrimaryKey, AutoIncrement]

        public int id { get; set; }

        public int ServerCompanyId { get; set; }

        public int LocalProjectId { get; set; }

        [MaxLength(200)]

        public string Name { get; set; }

        [MaxLength(50)]
        public string Number { get; set; }
        [MaxLength(50)]
        public string Status { get; set; }

        public bool IsSynced { get; set; }
        public int LastModifiedAuto { get; set; }
    }
}
