/*
 * Reads and writes notes in the local database, split into synced rows (NoteSynced),
 * not-yet-synced rows (NoteNotSynced) and a one-slot temp copy (TempNoteNotSynced). Most queries
 * are scoped to UserData.ServerUserId(), read fresh on each call; GetNote, GetNoteNotSynced and
 * the temp-table methods ignore the user. Image rows in NoteImages are keyed by the note id passed
 * as a string, so deleting or restoring a note also deletes or re-points them. SetTempNote and
 * ReverseTempNote work as a pair: snapshot a note, then reinsert it under a new row and move its
 * images.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SysaVia.Model;


namespace SysaVia.Data
{
    public static class NoteData
    {

        public static NoteSynced GetNote(int id)
        {
            return DbContext.connection.Table<NoteSynced>().Where(x => x.NoteId == id).Select(t => t).FirstOrDefault();
        }

        public static List<NoteSynced> GetNotes()
        {
            int serverUserId = UserData.ServerUserId();
            return DbContext.connection.Table<NoteSynced>().Where(x => x.ServerUserId == serverUserId).Select(t => t).ToList();
        }

        public static List<NoteNotSynced> GetNonSyncedNotes()
        {

            int serverUserId = UserData.ServerUserId();

            return DbContext.connection.Table<NoteNotSynced>().Where(h => h.ServerUserId == serverUserId).OrderBy(h => h.Created).ToList();

        }
        public static List<NoteNotSynced> GetNonSyncedNotes(DateTime fromDate, DateTime toDate)
        {
            int serverUserId = UserData.ServerUserId();

            // Both date bounds are inclusive.
            return DbContext.connection.Table<NoteNotSynced>().Where(h => h.ServerUserId == serverUserId &&
                h.Created >= fromDate && h.Created <= toDate).OrderBy(h => h.Created).ToList();

        }

        public static List<NoteSynced> GetSyncedNotes()
        {
            int serverUserId = UserData.ServerUserId();
            return DbContext.connection.Table<NoteSynced>().Where(h => h.ServerUserId == serverUserId).ToList();
        }
        public static List<NoteSynced> GetSyncedNotes(DateTime fromDate, DateTime toDate)
        {
            int serverUserId = UserData.ServerUserId();
            return DbContext.connection.Table<NoteSynced>().Where(h => h.ServerUserId == serverUserId &&
                        h.Created >= fromDate && h.Created <= toDate)
                        .OrderBy(h => h.Created).ToList();
        }

        public static int GetLastModifiedAutoNotes()
        {
            int serverUserId = UserData.ServerUserId();
            var notes = DbContext.connection.Table<NoteSynced>().Where(t => t.ServerUserId == serverUserId);

            // Max over an empty sequence would throw, so -1 marks "no synced notes for this user".
            if (notes.Count() == 0)
            {
                return -1;
            }

            return notes.Max(m => m.LastModifiedAuto);

        }

        public static NoteNotSynced GetNoteNotSynced(int id)
        {
            return DbContext.connection.Find<NoteNotSynced>(id);
        }

        public static void DeleteNote(NoteNotSynced note, bool deleteImages = true)
        {
            if (deleteImages)
            {
                // Images go first and are matched on the note's _id.
                DbContext.connection.Execute("DELETE FROM NoteImages WHERE NoteId = ?", note._id.ToString());
            }

            DbContext.connection.Delete(note);
        }

        public static void DeleteNote(int noteId, bool deleteImages = true)
        {
            if (deleteImages)
            {
                DbContext.connection.Execute("DELETE FROM NoteImages WHERE NoteId = ?", noteId.ToString());
            }

            NoteNotSynced note = GetNoteNotSynced(noteId);

            DbContext.connection.Delete(note);

        }

        public static int GetNonSyncedNotesCount()
        {
            int serverUserId = UserData.ServerUserId();

            // Starts from every unsynced note of the user and subtracts one per matching
            // NotesInSync row; notesInSync is enumerated again for each note.
            var cnt = DbContext.connection.Table<NoteNotSynced>().Count(h => h.ServerUserId == serverUserId);
            var notesInSync = DbContext.connection.Table<NotesInSync>();

            var notes = DbContext.connection.Table<NoteNotSynced>().Where(x => x.ServerUserId == serverUserId);
            
            foreach (var n in notes)
            {
                foreach (var s in notesInSync)
                {
                    if (n._id == s.NoteNotSyncedId)
                    {
                        cnt--;
                    }
                }
                
            }

            // Duplicate NotesInSync rows for one note subtract more than once: 3 notes with two
            // rows each for ids 5 and 7 give 3 - 4 = -1, which is returned as 0.
            if (cnt <= 0)
                return 0;

            return cnt;
        }

        public static int DeleteAllNotes()
        {
            int serverUserId = UserData.ServerUserId();

            // Only synced notes of the current user are removed; unsynced notes and images stay,
            // and the result is 1 whatever was deleted.
            DbContext.connection.Execute("DELETE FROM NoteSynced WHERE ServerUserId = ?", serverUserId.ToString());

            return 1;
        }

        public static void DeleteTempNotes()
        {
            // Clears temp rows of every user, not only the current one.
            DbContext.connection.Execute("DELETE FROM TempNoteNotSynced");
        }

        public static void SetTempNote(NoteNotSynced note)
        {
            // The table is emptied first, so it holds at most one temp note at a time.
            DeleteTempNotes();

            Common.Insert(new TempNoteNotSynced()
            {
                Created = note.Created,
                LocalProjectId = note.LocalProjectId,
                Modified = note.Modified,
                Notes = note.Notes,
                ServerUserId = note.ServerUserId,
                Title = note.Title,
                _id = note._id
            });
        }

        public static NoteNotSynced ReverseTempNote(int id)
        {
            var temp = DbContext.connection.Table<TempNoteNotSynced>().FirstOrDefault(x => x._id == id);

            if (temp != null)
            {
                // _id is not copied, so the restored note is a new row rather than the old id.
                var note = new NoteNotSynced();
                note.Created = temp.Created;
                note.LocalProjectId = temp.LocalProjectId;
                note.Modified = temp.Modified;
                note.Notes = temp.Notes;
                note.ServerUserId = temp.ServerUserId;
                note.Title = temp.Title;

                Common.Insert(note);

                // NoteImages rows still keyed by the old id are re-pointed to note._id as it
                // stands after Common.Insert.
                DbContext.connection.Execute("UPDATE NoteImages SET NoteId = ? WHERE NoteId = ?", note._id.ToString(), id.ToString());

                // Only after the images are moved is the temp copy dropped.
                DeleteTempNotes();

                return note;
            }

            // No temp copy with this id: nothing is inserted and images are left alone.
            return null;
        }
    }
}
