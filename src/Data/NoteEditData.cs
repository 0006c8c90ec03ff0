/*
 * Returns the current user's NoteEdit rows from the local database, oldest first by Created,
 * scoped by UserData.ServerUserId().
 */
using System.Collections.Generic;
using System.Linq;
using SysaVia.Model;

namespace SysaVia.Data
{
    public static class NoteEditData
    {
        public static List<NoteEdit> GetNonSyncedNotes()
        {
            int serverUserId = UserData.ServerUserId();
            return DbContext.connection.Table<NoteEdit>().Where(h => h.ServerUserId == serverUserId).OrderBy(h => h.Created).ToList();
        }
    }
}
