/*
 * Reads and syncs the locally stored Vernerundemal records and their VernerundemalPunkter rows
 * through the shared DbContext.connection. Read methods either filter by the company id from
 * UserData.ServerComapanyId() or look up by ServerVernerundemalId, and punkter lists come back
 * sorted by Position. UpdateVernerundemaler applies a server VernerundemalerCollection by running
 * deletions first, then an insert or update for each mal, where an update replaces all of that
 * mal's punkter. Punkter form two levels: a CategoryMaster of -1 marks a top-level punkt, and a
 * child carries its parent's Position in CategoryMaster.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SysaVia.Model;

namespace SysaVia.Data
{
    public static class VernerundemalData
    {
        /// <summary>
        /// Only mal rows whose ServerCompanyId equals the current user's company are returned, as
        /// an empty list if none match.
        /// </summary>
        public static List<Vernerundemal> GetMaler()
        {
            int serverComapanyId = UserData.ServerComapanyId();

            return DbContext.connection.Table<Vernerundemal>().Where(x => x.ServerCompanyId == serverComapanyId).ToList();
        }

        /// <summary>
        /// Builds two parallel lists in the order GetMaler returns, so names[i] belongs to ids[i]:
        /// for example, picking index 2 from the names gives the ServerVernerundemalId at ids[2].
        /// </summary>
        public static Tuple<List<string>, List<int>> GetMalerList()
        {
            var list = GetMaler();

            var names = new List<string>();
            var ids = new List<int>();

            foreach (var item in list)
            {
                names.Add(item.Name);
                ids.Add(item.ServerVernerundemalId);
            }

            return Tuple.Create(names, ids);
        }

        /// <summary>
        /// Looks up by server id across all companies and returns null when no row matches.
        /// </summary>
        public static Vernerundemal GetMal(int malId)
        {
            return DbContext.connection.Table<Vernerundemal>().FirstOrDefault(x => x.ServerVernerundemalId == malId);
        }

        public static List<VernerundemalPunkter> GetPunkter(int malId)
        {
            var data = DbContext.connection.Table<VernerundemalPunkter>().Where(x => x.ServerVernerundemalId == malId);

            return data.OrderBy(x => x.Position).ToList();
        }

        public static List<VernerundemalPunkter> GetMasterPunkter(int malId)
        {
            // Top-level punkter are the rows whose CategoryMaster is -1.
            var data = DbContext.connection.Table<VernerundemalPunkter>().Where(x => x.ServerVernerundemalId == malId && x.CategoryMaster == -1);

            return data.OrderBy(x => x.Position).ToList();
        }

        /// <summary>
        /// position is the Position of a master punkt, so a master at Position 3 yields the rows
        /// with CategoryMaster 3, sorted by their own Position.
        /// </summary>
        public static List<VernerundemalPunkter> GetChildPunkter(int malId, int position)
        {
            var data = DbContext.connection.Table<VernerundemalPunkter>().Where(x => x.ServerVernerundemalId == malId && x.CategoryMaster == position);

            return data.OrderBy(x => x.Position).ToList();
        }

        public static Tuple<Vernerundemal, List<VernerundemalPunkter>> GetMalAndPunkter(int malId)
        {
            // The mal is null for an unknown id, and the punkter are queried separately from it.
            var mal = GetMal(malId);
            var punkter = GetPunkter(malId);

            return Tuple.Create(mal, punkter);
        }

        public static List<LocalMal> GetLocalMaler()
        {
            var serverCompanyId = UserData.ServerComapanyId();
            var list = new List<LocalMal>();

            foreach (var mal in DbContext.connection.Table<Vernerundemal>().Where(x => x.ServerCompanyId == serverCompanyId))
            {
                LocalMal m = new LocalMal()
                {
                    MalId = mal.ServerVernerundemalId,
                    IncrementCounter = mal.IncrementCounter,
                };

                list.Add(m);
            }
            return list;
        }

        /// <summary>
        /// Deletions run before the upserts, so an id listed both in ItemsToDelete and in Maler
        /// ends up inserted again.
        /// </summary>
        public static void UpdateVernerundemaler(VernerundemalerCollection vernerundemalerServer)
        {
            foreach (var item in vernerundemalerServer.ItemsToDelete)
            {
                DeleteMal(item);
            }

            foreach (var item in vernerundemalerServer.Maler)
            {
                // The existence check uses ServerVernerundemalId only, with no company filter.
                if (DbContext.connection.Table<Vernerundemal>().Any(x => x.ServerVernerundemalId == item.ServerVernerundemalId))
                {
                    UpdateMal(item);
                }
                else
                {
                    InsertMal(item);
                }
            }
        }

        //metoder för uppdatera vernerunde
        private static void UpdateMal(VernerundemalApp mal)
        {
            // Called only after the Any check in UpdateVernerundemaler, so a row is found here.
            var m = DbContext.connection.Table<Vernerundemal>().FirstOrDefault(x => x.ServerVernerundemalId == mal.ServerVernerundemalId);
            // The id is kept before the fields are overwritten and is used to delete the stored
            // punkter of this mal.
            var tmalId = m.ServerVernerundemalId;

            m.IncrementCounter = mal.IncrementCounter;
            m.Name = mal.Name;
            m.ServerCompanyId = mal.ServerCompanyId;
            m.ServerVernerundemalId = mal.ServerVernerundemalId;

            DbContext.connection.Update(m);

            UpdatePunkter(tmalId, mal.Punkter);
        }

        private static void DeleteMal(int malId)
        {
            // Both tables are cleared for the id, so no punkter are left pointing at a deleted
            // mal.
            DbContext.connection.Table<Vernerundemal>().Delete(x => x.ServerVernerundemalId == malId);
            DbContext.connection.Table<VernerundemalPunkter>().Delete(x => x.ServerVernerundemalId == malId);
        }

        private static void InsertMal(VernerundemalApp mal)
        {
            var m = new Vernerundemal
            {
                IncrementCounter = mal.IncrementCounter,
                Name = mal.Name,
                ServerCompanyId = mal.ServerCompanyId,
                ServerVernerundemalId = mal.ServerVernerundemalId
            };

            DbContext.connection.Insert(m);

            // Each punkt keeps the ServerVernerundemalId it came with from the server rather than
            // taking the mal's.
            foreach (var item in mal.Punkter)
            {
                var p = new VernerundemalPunkter
                {
                    CategoryMaster = item.CategoryMaster,
                    Name = item.Name,
                    Position = item.Position,
                    ServerPunktId = item.ServerPunktId,
                    ServerVernerundemalId = item.ServerVernerundemalId
                };

                DbContext.connection.Insert(p);
            }
        }

        private static void UpdatePunkter(int oldId, List<VernerundemalPunkterApp> list)
        {
            // Full replacement: every stored punkt of oldId is deleted first, so punkter missing
            // from the list disappear and an empty list leaves the mal with none.
            DbContext.connection.Table<VernerundemalPunkter>().Delete(x => x.ServerVernerundemalId == oldId);

            foreach (var item in list)
            {
                var p = new VernerundemalPunkter
                {
                    CategoryMaster = item.CategoryMaster,
                    Name = item.Name,
                    Position = item.Position,
                    ServerPunktId = item.ServerPunktId,
                    ServerVernerundemalId = item.ServerVernerundemalId
                };

                DbContext.connection.Insert(p);
            }
        }

        public static string GetVernerundemalTitle(int id)
        {
            var mal = DbContext.connection.Table<Vernerundemal>().FirstOrDefault(x => x.ServerVernerundemalId == id);
            if (mal != null)
            {
                return mal.Name;
            }
            // Unknown ids yield an empty string rather than null.
            return "";
        }
    }
}
