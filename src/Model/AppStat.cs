/*
 * AppStat holds a user id, a platform flag, OS and app versions and a device model; AppStatTable
 * stores only an auto-numbered id and a timestamp.
 */
using System;
using SQLite;

namespace SysaVia.Model
{
    public class AppStat
    {
        public int UserId { get; set; }
        public bool IsAndroid { get; set; }
        public string OSVersion { get; set; }
        public string APPVersion { get; set; }
        public string Model { get; set; }
    }

    [Table("AppStatTable")]
    public class AppStatTable
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public DateTime LastUpdated { get; set; }
    }
}
