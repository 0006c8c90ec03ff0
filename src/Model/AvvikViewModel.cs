/*
 * Holds one deviation report as a plain property bag with no logic: company, project and user each
 * appear as a local and server id pair, alongside free-text fields, open and closed state, flags
 * and image entries.
 */
using System;
using System.Collections.Generic;

namespace SysaVia.Model
{
    /// <summary>
    /// Not a table: a deviation report shaped for transfer. Uploads of images carry only
    /// ServerAvvikId and Images.
    /// </summary>
    public class AvvikViewModel
    {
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
        /// Images has no initializer, so it stays null on a new instance until a caller assigns a
        /// list.
        /// </summary>
        public List<AvvikImagesViewModel> Images { get; set; }
    }
}
