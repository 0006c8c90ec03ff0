/*
 * Stores, queries and deletes Avvik records in the local SQLite database through the shared
 * DbContext.connection, and most queries are limited to the current UserData.ServerUserId().
 * Records move from open (unlocked) to locked, and are marked in sync, through PrepareForUpload.
 * SetTempAvvik and ReverseTempAvvik keep a single scratch copy in the TempAvvik table and later
 * turn it back into a new Avvik. When they do, image rows in AvvikImages are re-pointed to the new
 * record's Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SysaVia.Model;
using SQLite;

namespace SysaVia.Data
{
    public static class AvvikData
    {
        public static List<Avvik> Get()
        {
            var serverUserId = UserData.ServerUserId();
            // The user id is read once into a local so the query compares against a plain value.
            return DbContext.connection.Table<Avvik>().Where(x => x.ServerUserID == serverUserId).ToList();
        }

        public static List<Avvik> GetOpen()
        {
            var serverUserId = UserData.ServerUserId();
            // Open means not locked for editing; records locked by PrepareForUpload drop out of
            // this list.
            return DbContext.connection.Table<Avvik>().Where(x => x.ServerUserID == serverUserId && x.IsLockedForEditing == false).ToList();
        }

        public static List<Avvik> GetAll()
        {
            // Unlike the other list queries, this one ignores the current user and returns every
            // row.
            return DbContext.connection.Table<Avvik>().ToList();
        }

        public static Avvik Get(int id)
        {
            return DbContext.connection.Find<Avvik>(id);
        }

        public static List<Avvik> Get(DateTime dateFrom, DateTime dateTo)
        {
            var serverUserId = UserData.ServerUserId();
            // Both bounds are inclusive, so a record created exactly at dateTo is included.
            return DbContext.connection.Table<Avvik>().Where(h => h.ServerUserID == serverUserId && h.DateCreated >= dateFrom && h.DateCreated <= dateTo).ToList();
        }


        public static int GetLastModifiedAuto()
        {
            var serverUserId = UserData.ServerUserId();
            var data = DbContext.connection.Table<Avvik>().Where(x => x.ServerUserID == serverUserId);

            // The empty check returns -1 instead of calling Max on an empty sequence, which would
            // throw. For example, stored values 3 and 7 give 7, and no rows for the user give -1.
            return data.Count() == 0 ? -1 : data.Max(x => x.LastModifiedAuto);
        }

        public static void DeleteAvvik(Avvik avvik, bool deleteImages = true)
        {
            // Image rows are removed by raw SQL on AvvikId before the record itself. With
            // deleteImages false the images stay in the table.
            if (deleteImages) {
                DbContext.connection.Execute("DELETE FROM AvvikImages WHERE AvvikId = ?", avvik.Id);
            }

            DbContext.connection.Delete(avvik);
        }

        public static int DeleteAllAvvik()
        {
            var serverUserId = UserData.ServerUserId();
            // Only locked records of the current user are deleted; open records are kept, and
            // their AvvikImages rows are not touched.
            var list = DbContext.connection.Table<Avvik>().Where(x => x.ServerUserID == serverUserId && x.IsLockedForEditing == true);
            // The transaction groups all deletes into one commit.
            DbContext.connection.BeginTransaction();
            foreach (var g in list)
            {
                DbContext.connection.Delete(g);
            }
            DbContext.connection.Commit();
            // The result is 1 whatever the number of rows deleted, including none.
            return 1;
        }

        public static void InsertAll(List<AvvikViewModel> avvik_list)
        {
            var avvik_list_new = new List<Avvik>();
            foreach (var avvikModel in avvik_list)
            {
                // Each view model is copied field by field into a new Avvik. Id and IsInSync are
                // not copied, so they keep the Avvik defaults.
                Avvik newAvvik = new Avvik();
                newAvvik.Cause = avvikModel.Cause;
                newAvvik.Comments = avvikModel.Comments;
                newAvvik.DateClosed = avvikModel.DateClosed;
                newAvvik.DateCreated = avvikModel.DateCreated;
                newAvvik.Description = avvikModel.Description;
                newAvvik.Hentet = avvikModel.Hentet;
                newAvvik.IsClosed = avvikModel.IsClosed;
                newAvvik.IsLockedForEditing = avvikModel.IsLockedForEditing;
                newAvvik.LastModifiedAuto = avvikModel.LastModifiedAuto;
                newAvvik.LocalCompanyID = avvikModel.LocalCompanyID;
                newAvvik.LocalProjectID = avvikModel.LocalProjectID;
                newAvvik.LocalUserID = avvikModel.LocalUserID;
                newAvvik.Measures = avvikModel.Measures;
                newAvvik.ServerAvvikId = avvikModel.ServerAvvikId;
                newAvvik.ServerCompanyID = avvikModel.ServerCompanyID;
                newAvvik.ServerProjectID = avvikModel.ServerProjectID;
                newAvvik.ServerUserID = avvikModel.ServerUserID;
                newAvvik.Title = avvikModel.Title;
                avvik_list_new.Add(newAvvik);
            }

            // The second argument makes sqlite-net run the whole insert inside one transaction.
            DbContext.connection.InsertAll(avvik_list_new, true);
        }

        public static bool IsInSync(int id)
        {
            // The result is false both when the record is missing and when its IsInSync is false.
            return DbContext.connection.Table<Avvik>().Any(x => x.Id == id && x.IsInSync);
        }

        public static int GetNonSyncedAvvikCount()
        {
            var serverUserId = UserData.ServerUserId();
            // Counts the current user's records that are open and have IsInSync false.
            return DbContext.connection.Table<Avvik>().Count(h => h.ServerUserID == serverUserId && h.IsLockedForEditing == false && h.IsInSync == false);
        }

        public static List<Avvik> GetNonSyncedAvvik()
        {
            var serverUserId = UserData.ServerUserId();
            // Selects the current user's records whose IsInSync is true, which includes every
            // record that PrepareForUpload has marked.
            return DbContext.connection.Table<Avvik>().Where(x => x.ServerUserID == serverUserId && x.IsInSync == true).ToList();
        }

        public static void PrepareForUpload()
        {
            var serverUserId = UserData.ServerUserId();
            // Selects all open records of the current user. Each one is set to IsInSync true and
            // locked, so afterwards GetOpen and GetNonSyncedAvvikCount return none for that user.
            var list = DbContext.connection.Table<Avvik>().Where(x => x.ServerUserID == serverUserId && x.IsLockedForEditing == false);
            DbContext.connection.BeginTransaction();
            foreach (var g in list)
            {
                g.IsInSync = true;
                g.IsLockedForEditing = true;
                Common.Update(g);
            }
            DbContext.connection.Commit();
        }

        public static void SetTempAvvik(Avvik avvik)
        {
            // The TempAvvik table is cleared first, so only the copy made here remains in it.
            DeleteTempAvvik();
            var tempAvvik = new TempAvvik
            {
                Cause = avvik.Cause,
                Comments = avvik.Comments,
                DateClosed = avvik.DateClosed,
                DateCreated = avvik.DateCreated,
                Description = avvik.Description,
                Hentet = avvik.Hentet,
                Id = avvik.Id,
                IsClosed = avvik.IsClosed,
                IsInSync = avvik.IsInSync,
                IsLockedForEditing = avvik.IsLockedForEditing,
                LastModifiedAuto = avvik.LastModifiedAuto,
                LocalCompanyID = avvik.LocalCompanyID,
                LocalProjectID = avvik.LocalProjectID,
                LocalUserID = avvik.LocalUserID,
                Measures = avvik.Measures,
                ServerAvvikId = avvik.ServerAvvikId,
                ServerCompanyID = avvik.ServerCompanyID,
                ServerProjectID = avvik.ServerProjectID,
                ServerUserID = avvik.ServerUserID,
                Title = avvik.Title
            };
            Common.Insert(tempAvvik);
        }
        public static void DeleteTempAvvik()
        {
            DbContext.connection.DeleteAll<TempAvvik>();
        }
        public static Avvik ReverseTempAvvik(int id)
        {
            // The TempAvvik row is left in place after it is read, and null is returned when no
            // copy has the given id.
            var avvik = DbContext.connection.Table<TempAvvik>().FirstOrDefault(x => x.Id == id);

            if (avvik != null)
            {
                // Id is not copied here, so the record is inserted as a new row rather than
                // overwriting one.
                var newAvvik = new Avvik
                {
                    Cause = avvik.Cause,
                    Comments = avvik.Comments,
                    DateClosed = avvik.DateClosed,
                    DateCreated = avvik.DateCreated,
                    Description = avvik.Description,
                    Hentet = avvik.Hentet,
                    IsClosed = avvik.IsClosed,
                    IsInSync = avvik.IsInSync,
                    IsLockedForEditing = avvik.IsLockedForEditing,
                    LastModifiedAuto = avvik.LastModifiedAuto,
                    LocalCompanyID = avvik.LocalCompanyID,
                    LocalProjectID = avvik.LocalProjectID,
                    LocalUserID = avvik.LocalUserID,
                    Measures = avvik.Measures,
                    ServerAvvikId = avvik.ServerAvvikId,
                    ServerCompanyID = avvik.ServerCompanyID,
                    ServerProjectID = avvik.ServerProjectID,
                    ServerUserID = avvik.ServerUserID,
                    Title = avvik.Title,
                };
                Common.Insert(newAvvik);
                // Images attached to the old id are moved to the Id that newAvvik carries after
                // Common.Insert.
                DbContext.connection.Execute("UPDATE AvvikImages SET AvvikId = ? WHERE AvvikId = ?", newAvvik.Id.ToString(), id.ToString());
                return newAvvik;
            }
            return null;
        }
    }
}
