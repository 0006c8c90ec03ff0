/*
 * Table Rating stores a counter, an ask-again flag and a date in each auto-numbered row.
 */
using System;
using SQLite;

namespace SysaVia.Model
{
    [Table("Rating")]
   public class Rating
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int Counter { get; set; }
        public bool AskAgain { get; set; }
        public DateTime Date { get; set; }
    }
}
