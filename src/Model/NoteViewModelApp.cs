/*
 * NoteViewModelApp bundles a note with a list of images whose content is held as a string.
 * NoteImages stores images as raw bytes in a table keyed by ImageId and tied to a note by NoteId,
 * and NoteImagesEdit repeats those columns without a generated key.
 */
using System;
using System.Collections.Generic;
using SQLite;
namespace SysaVia.Model
{
    public class NoteViewModelApp
    {
        public int ServerCompanyId { get; set; }
        public int ServerUserId { get; set; }
        public int LocalProjectID { get; set; }
        public string Title { get; set; }
        public string Notes { get; set; }

        public DateTime Created { get; set; }
        public DateTime Modified { get; set; }

        public List<NoteImagesViewModel> images { get; set; }
    }
    [Table("NoteImages")]
    public class NoteImages
    {
        [PrimaryKey, AutoIncrement]
        public int ImageId { get; set; }
        public int NoteId { get; set; }
        [MaxLength(50)]
        public string Imagetitle { get; set; }
        [MaxLength(500)]
        public string Imagenote { get; set; }

        /// <summary>
        /// sqlite-net maps byte[] to a BLOB column.
        /// </summary>
        public byte[] Image { get; set; }
    }

    public class NoteImagesViewModel
    {
        public string imagetitle { get; set; }
        public string imagebinary { get; set; }
        public string imagenote { get; set; }
    }

    /// <summary>
    /// It is declared without public, so the class is internal to its assembly.
    /// </summary>
    [Table("NoteImagesEdit")]
    class NoteImagesEdit
    {
        public int ImageId { get; set; }
        public int NoteId { get; set; }
        [MaxLength(50)]
        public string Imagetitle { get; set; }
        [MaxLength(500)]
        public string Imagenote { get; set; }

        public byte[] Image { get; set; }
    }
}
