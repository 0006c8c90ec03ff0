/*
 * Keeps a table listing which non-synced notes belong to the current upload; PrepareForUpload
 * rebuilds it, and IsInSync and HasItems then query it.
 */
using System.Collections.Generic;
using System.Linq;
using SysaVia.Model;
using static SysaVia.Data.DbContext;

namespace SysaVia.Data
{
    public class NotesInSyncData
    {

        public static bool IsInSync(int id)
        {
            return connection.Table<NotesInSync>().Any(x => x.NoteNotSyncedId == id);
        }
        public static bool HasItems()
        {
            return connection.Table<NotesInSync>().Any();
        }
        /// <summary>
        /// Old rows are cleared first so that a note from an earlier run is not still reported by
        /// IsInSync; each NoteNotSynced then gets one NotesInSync row holding its _id.
        /// </summary>
        public static void PrepareForUpload()
        {
            //Delete all.
            connection.DeleteAll<NotesInSync>();
            //Get all non syncednotes.
            List<NoteNotSynced> nnsList = NoteData.GetNonSyncedNotes();
            //Create a list of notes in sync;
            List<NotesInSync> niss = new List<NotesInSync>();

            //Loop through every non synced note.
            foreach (NoteNotSynced nns in nnsList)
            {
                NotesInSync nis = new NotesInSync();
                nis.NoteNotSyncedId = nns._id;
                niss.Add(nis);
            }
            Common.InsertAll(niss);
        }
    }
}
