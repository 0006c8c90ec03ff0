/*
 * Holds one process-wide SQLite connection to a file in the personal folder, created on the first
 * call and reused after that.
 */
using System;
using System.IO;
using SQLite;

namespace SysaVia.Data
{
    public static class DbContext
    {
        public static SQLiteConnection connection;

        public static void SetSQLiteConnection()
        {
            if (connection == null)
            {
                var filename = "BSPDA.db3";
                string path = System.IO.Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.Personal), filename);
                // FullMutex serializes use from several threads, and true stores DateTime values
                // as ticks.
                connection = new SQLiteConnection(path, (SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex), true);
            }
        }
    }
}
