using SQLite;

namespace SysaVia.Model
{
    /// <summary>
    /// A photo of a deviation report, the twin of NoteImages; AvvikId holds the report's local Id.
    /// </summary>
    [Table("AvvikImages")]
    public class AvvikImages
    {
        [PrimaryKey, AutoIncrement]
        public int ImageId { get; set; }
        public int AvvikId { get; set; }
        [MaxLength(50)]
        public string Imagetitle { get; set; }
        [MaxLength(500)]
        public string Imagenote { get; set; }

        /// <summary>
        /// JPEG bytes, stored as a BLOB inside the row.
        /// </summary>
        public byte[] Image { get; set; }
    }
}
