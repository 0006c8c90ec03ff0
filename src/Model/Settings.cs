/*
 * Table Settings holds a server user id, default hours, standard and temp activity, time type and
 * project ids, an edit flag, a chosen date and KeepImages.
 */
using System;
using System.Net.NetworkInformation;
using SQLite;
namespace SysaVia.Model
{
    [Table("Settings")]

    public class Settings
    {

        [PrimaryKey, AutoIncrement]

        public int id { get; set; }

        public int serverUserID { get; set; }

        public double defaultHours { get; set; }
        public int standardActivityID { get; set; }

        /// <summary>
        /// Each standard id has a temp counterpart of the same int type.
        /// </summary>
        public int tempActivityID { get; set; }
        public int standardTimeTypeID { get; set; }
        public int tempTimeTypeID { get; set; }

        public int standardProjectId { get; set; }
        public int tempProjectId { get; set; }
        public bool editHour { get; set; }

        public DateTime chosenDate { get; set; }
        public bool KeepImages { get; set; }
    }
}
