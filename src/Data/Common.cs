/*
 * Thin wrappers that hand generic table creation, inserts, updates and deletes straight to the
 * shared DbContext connection and return the library's counts. A further method empties the app's
 * tables in a fixed order.
 */
using System.Collections.Generic;
using SysaVia.Model;
using SQLite;

namespace SysaVia.Data
{
    public class Common
    {
        public int CreateTable<T>() where T : new()
        {
            // The library's table-creation result is cast to int. CreateFlags.None means that keys
            // and indexes come only from the type's attributes.
            return (int)DbContext.connection.CreateTable<T>(CreateFlags.None);
        }

        public static int Insert<T>(T item)
        {
            return DbContext.connection.Insert(item);
        }

        public static int InsertAll<T>(List<T> items)
        {
            // By default sqlite-net runs InsertAll inside one transaction, so one failing item
            // rolls back the whole list.
            return DbContext.connection.InsertAll(items);
        }

        public static int Delete<T>(T item)
        {
            return DbContext.connection.Delete(item);
        }

        public static int Update<T>(T item)
        {
            // Matches the row by its primary key. A missing row gives 0 and is not inserted.
            return DbContext.connection.Update(item);
        }

        /// <summary>
        /// Each DeleteAll is its own statement outside any transaction, and the table schemas stay
        /// in place. A table that was never created throws, and the tables earlier in the list are
        /// then already empty.
        /// </summary>
        public static void DeleteAllRecords()
        {
            DbContext.connection.DeleteAll<Activities>();
            DbContext.connection.DeleteAll<Projects>();
            DbContext.connection.DeleteAll<TimeTypes>();
            DbContext.connection.DeleteAll<Avvik>();
            DbContext.connection.DeleteAll<AvvikImages>();
            DbContext.connection.DeleteAll<NoteCombined>();
            DbContext.connection.DeleteAll<NoteEdit>();
            DbContext.connection.DeleteAll<NoteImagesEdit>();
            DbContext.connection.DeleteAll<NotesInSync>();
            DbContext.connection.DeleteAll<NoteImages>();
            DbContext.connection.DeleteAll<NoteNotSynced>();
            DbContext.connection.DeleteAll<NoteSynced>();
            DbContext.connection.DeleteAll<HoursNotSynced>();
            DbContext.connection.DeleteAll<HoursSynced>();
            DbContext.connection.DeleteAll<HoursInSync>();
            DbContext.connection.DeleteAll<Settings>();
            // Fully qualified because a bare System would resolve to the System namespace.
            DbContext.connection.DeleteAll<SysaVia.Model.System>();
            DbContext.connection.DeleteAll<Users>();
            DbContext.connection.DeleteAll<Infomessages>();
            DbContext.connection.DeleteAll<AppUpdate>();
            DbContext.connection.DeleteAll<TempAvvik>();
            DbContext.connection.DeleteAll<TempHoursNotSynced>();
            DbContext.connection.DeleteAll<TempNoteNotSynced>();

            DbContext.connection.DeleteAll<VernerundemalPunkter>();
            DbContext.connection.DeleteAll<Vernerundemal>();
            DbContext.connection.DeleteAll<Vernerunde>();
            DbContext.connection.DeleteAll<VernerundePunkter>();
            DbContext.connection.DeleteAll<ServerVernerunde>();
        }
    }
}
