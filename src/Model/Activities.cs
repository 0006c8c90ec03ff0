using SQLite;
namespace SysaVia.Model
{
    /// <summary>
    /// Work activities of a company, the twin of TimeTypes. Inside SysaVia.Droid the bare name
    /// Activities means the namespace SysaVia.Droid.Activities, so callers there write
    /// Model.Activities.
    /// </summary>
    [Table("Activities")]
    public class Activities
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }

        public int ServerCompanyId { get; set; }

        public int LocalActivityId { get; set; }

        [MaxLength(100)]
        public string Name { get; set; }

        public bool IsSynced { get; set; }
        public int LastModifiedAuto { get; set; }
    }
}
