using SQLite;

namespace SysaVia.Model
{
    /// <summary>
    /// The store version the user was last asked about, one row per platform.
    /// </summary>
    [Table("AppUpdate")]
    public class AppUpdate
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int AppVersion { get; set; }
        public bool IsAndroid { get; set; }
    }
}
