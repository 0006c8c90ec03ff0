/*
 * Table TempAvvik stores a record with paired local and server ids for company, project and user.
 * It also holds free-text fields, open or closed state, and sync and lock flags.
 */
using System;
using SQLite;
using System.ComponentModel;

namespace SysaVia.Model
{
    [Table("TempAvvik")]
    public class TempAvvik
    {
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
        /// <summary>
        /// These dates are nullable, so a record can exist with no close date or creation date.
        /// </summary>
        public DateTime? DateClosed { get; set; }
        public bool IsClosed { get; set; }
        public DateTime? DateCreated { get; set; }
        public bool Hentet { get; set; }
        public int LastModifiedAuto { get; set; }
        public bool IsLockedForEditing { get; set; }

        /// <summary>
        /// In C# a bool already starts as false, whatever this attribute says.
        /// </summary>
        [DefaultValue(false)]
        public bool IsInSync { get; set; }
    }
}
