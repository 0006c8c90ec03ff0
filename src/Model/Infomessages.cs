/*
 * Table Infomessages stores one int message code per auto-numbered row.
 */
using SQLite;

namespace SysaVia.Model
{
    [Table("Infomessages")]

    public class Infomessages
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public int Messagecode { get; set; }
    }
}
