using System;
using SQLite;

namespace SysaVia.Model
{
    /// <summary>
    /// A deviation report. Has the same columns as TempAvvik, because AvvikData copies every one of
    /// them both ways; Id is the local key, ServerAvvikId the server's.
    /// </summary>
    [Table("Avvik")]
    public class Avvik
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int ServerAvvikId { get; set; }

        public int LocalCompanyID { get; set; }
        public int ServerCompanyID { get; set; }
        public int LocalProjectID { get; set; }
        public int ServerProjectID { get; set; }
        public int LocalUserID { get; set; }
        public int ServerUserID { get; set; }
        public string Title { get; set; }
        public string Cause { get; set; }
        public string Description { get; set; }
        public string Measures { get; set; }
        public string Comments { get; set; }
        public DateTime? DateClosed { get; set; }
        public bool IsClosed { get; set; }
        public DateTime? DateCreated { get; set; }
        public bool Hentet { get; set; }
        public int LastModifiedAuto { get; set; }
        public bool IsLockedForEditing { get; set; }

        /// <summary>
        /// Set while the report is marked for upload; see AvvikData.PrepareForUpload.
        /// </summary>
        public bool IsInSync { get; set; }
    }
}
