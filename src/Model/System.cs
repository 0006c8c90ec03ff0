using SQLite;
namespace SysaVia.Model
{
    /// <summary>
    /// The type is named System inside SysaVia.Model, which hides the System namespace in this
    /// namespace, so framework types there need global::System.
    /// </summary>
    [Table("System")]

    public class System
    {

        [PrimaryKey, AutoIncrement]

        public int id { get; set; }
        public string description { get; set; }
        public int version { get; set; }


    }
}
