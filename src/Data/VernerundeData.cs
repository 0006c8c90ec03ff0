/*
 * Reads and maintains inspection rounds (Vernerunde) and their points (VernerundePunkter) in the
 * local SQLite database through the shared DbContext.connection, scoped to the user returned by
 * UserData.ServerUserId(). Local rounds and server-side ServerVernerunde rows are merged into
 * VernerundeCombined lists for display. PrepareForUpload sets IsInSync on the user's local rounds,
 * and Get packages only rounds with that flag set, together with their points, as upload objects.
 * A round thus appears in Get only after its flag has been set. Deleting a round removes the round
 * row first and then its points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SysaVia.Data;
using SysaVia.Model;
using SQLite;

namespace SysaVia.Data
{
	public static class VernerundeData
	{
		public static List<UploadVernerunde> Get()
		{
			var ret = new List<UploadVernerunde>();
			var serverUserId = UserData.ServerUserId();
			// Only the current user's rounds with IsInSync set are taken; if there are none, the
			// result is an empty list.
			foreach (var db_vernerunde in from x in DbContext.connection.Table<Vernerunde>() where x.ServerUserId == serverUserId && x.IsInSync select x)
			{
				var upload_vernerunde = new UploadVernerunde
				{
					LocalVernerundeId = db_vernerunde.VernerundeId,
					Absents = db_vernerunde.Absents,
					Area = db_vernerunde.Area,
					Created = db_vernerunde.Created,
					Edited = db_vernerunde.Edited,
					MeetingLeader = db_vernerunde.MeetingLeader,
					Number = db_vernerunde.Number,
					Participants = db_vernerunde.Participants,
					ResponsibleForControl = db_vernerunde.ResponsibleForControl,
					ServerCompanyId = db_vernerunde.ServerCompanyId,
					LocalProjectId = db_vernerunde.LocalProjectId,
					ServerUserId = db_vernerunde.ServerUserId,
					Title = db_vernerunde.Title,
                    HasAvvik = db_vernerunde.HasAvvik
				};

				// Points are matched by the local VernerundeId. The upload point objects carry no
				// round id, so the link to their round exists only through nesting in Punkter.
				var db_punkter = DbContext.connection.Table<VernerundePunkter>().Where(x => x.VernerundeId == db_vernerunde.VernerundeId);
				var list_punkter = new List<UploadVernerundePunkter>();
				foreach (var db_punkt in db_punkter)
				{
					var upload_punkter = new UploadVernerundePunkter
					{
						CategoryMaster = db_punkt.CategoryMaster,
						Comment = db_punkt.Comment,
						NonConf = db_punkt.NonConf,
						NotRelevant = db_punkt.NotRelevant,
						Ok = db_punkt.Ok,
						Position = db_punkt.Position,
						Title = db_punkt.Title
					};
					list_punkter.Add(upload_punkter);
				}
				upload_vernerunde.Punkter = list_punkter;

				ret.Add(upload_vernerunde);
			}

			return ret;
		}

		public static void DeletePunkterInVernerunde(int id)
		{
			var vernerundePunkter = GetVernerundePunkter(id);
			// The points query runs lazily inside the transaction, and all deletes commit
			// together.
			DbContext.connection.BeginTransaction();
			foreach (var vernerundePunkt in vernerundePunkter)
			{
				DbContext.connection.Delete(vernerundePunkt);
			}
			DbContext.connection.Commit();
		}

		public static List<VernerundePunkter> GetMasterPunkter(int id)
		{
			// Master points are those with CategoryMaster set to -1. Rows are loaded first and
			// then sorted by Position in memory.
			return (from x in DbContext.connection.Table<VernerundePunkter>() where x.VernerundeId == id && x.CategoryMaster == -1 select x).ToList().OrderBy(x => x.Position).ToList();
		}

		public static List<VernerundePunkter> GetChildPunkter(int id, int position)
		{
			// Children point to their master by its Position value, not by an id. For example, a
			// master at Position 3 has children whose CategoryMaster is 3.
			return (from x in DbContext.connection.Table<VernerundePunkter>() where x.VernerundeId == id && x.CategoryMaster == position select x).ToList().OrderBy(x => x.Position).ToList();
		}

		public static Vernerunde GetVernerunde(int id)
		{
			// Yields null when no round has this id.
			return (from x in DbContext.connection.Table<Vernerunde>() where x.VernerundeId == id select x).FirstOrDefault();
		}

		/// <summary>
		/// Returns a deferred query that hits the database each time it is enumerated.
		/// </summary>
		public static TableQuery<VernerundePunkter> GetVernerundePunkter(int id)
		{
			return from x in DbContext.connection.Table<VernerundePunkter>() where x.VernerundeId == id select x;
		}

		private static TableQuery<Vernerunde> GetAllOpenVernerunder(DateTime dateFrom, DateTime dateTo)
		{
			var userId = UserData.ServerUserId();
			// Both date bounds are inclusive.
			return from x in DbContext.connection.Table<Vernerunde>() where x.ServerUserId == userId && x.Created >= dateFrom && x.Created <= dateTo select x;
		}

		private static TableQuery<Vernerunde> GetAllOpenVernerunder()
		{
			var userId = UserData.ServerUserId();
			// Returns every local round of the user, whatever its IsInSync state.
			return (from x in DbContext.connection.Table<Vernerunde>() where x.ServerUserId == userId select x);
		}

		public static TableQuery<ServerVernerunde> GetAllLockedVernerunder(DateTime dateFrom, DateTime dateTo)
		{
			var userId = UserData.ServerUserId();
			return (from x in DbContext.connection.Table<ServerVernerunde>() where x.ServerUserId == userId && x.Date >= dateFrom && x.Date <= dateTo select x);
		}

		public static List<int> GetAllLockedVernerunderId()
		{
			var ids = new List<int>();
			var userId = UserData.ServerUserId();
			var query = (from x in DbContext.connection.Table<ServerVernerunde>() where x.ServerUserId == userId select x);
			foreach (var vernerunde in query)
			{
				ids.Add(vernerunde.ServerVernerundeId);
			}
			return ids;
		}

		public static List<VernerundeCombined> GetCombinedVernerunder(DateTime dateFrom, DateTime dateTo)
		{
			var combined = new List<VernerundeCombined>();
			var queryLocal = GetAllOpenVernerunder(dateFrom, dateTo);
			var queryServer = GetAllLockedVernerunder(dateFrom, dateTo);
			foreach (var x in queryLocal)
			{
                // IsLocked mirrors IsInSync, so rounds already flagged for upload show as locked.
                var item = new VernerundeCombined
				{
					Date = x.Created,
					Id = x.VernerundeId,
					IsLocked = x.IsInSync,
					Number = x.Number,
					ProjectName = ProjectData.GetProjectName(x.LocalProjectId),
                    HasAvvik = x.HasAvvik
				};
				combined.Add(item);
			}
			foreach (var x in queryServer)
			{
				// Server rounds are always locked. Their Id is the server id, so Ids in the
				// combined list come from two separate id sources.
				var item = new VernerundeCombined
				{
					Date = x.Date,
					Id = x.ServerVernerundeId,
					IsLocked = true,
					Number = x.Number,
					ProjectName = x.ProjectName,
				    HasAvvik = x.HasAvvik
				};
				combined.Add(item);
			}
			if (combined.Count > 0)
			{
				// Local and server items are interleaved in ascending Date order.
				combined = combined.OrderBy(x => x.Date).ToList();
			}
			return combined;
		}

		/// <summary>
		/// Unlike GetCombinedVernerunder, this list has no date filter, no server rounds and no
		/// sorting.
		/// </summary>
		public static List<VernerundeCombined> GetAllOpenVernerunderCombined()
		{
			var combined = new List<VernerundeCombined>();
			foreach (var x in GetAllOpenVernerunder())
			{
                var item = new VernerundeCombined
				{
					Date = x.Created,
					Id = x.VernerundeId,
					IsLocked = x.IsInSync,
					Number = x.Number,
					ProjectName = ProjectData.GetProjectName(x.LocalProjectId),
                    HasAvvik = x.HasAvvik
				};
				combined.Add(item);
			}
			return combined;
		}

		public static VernerundeCombined GetCombinedVernerundeLocal(int id)
		{
			var vernerunde = (from x in DbContext.connection.Table<Vernerunde>() where x.VernerundeId == id select x).FirstOrDefault();
			if (vernerunde != null)
			{
				// IsLocked is always false here, even when the round's IsInSync flag is set.
				return new VernerundeCombined
				{
					Date = vernerunde.Created,
					Id = vernerunde.VernerundeId,
					IsLocked = false,
					Number = vernerunde.Number,
					ProjectName = ProjectData.GetProjectName(vernerunde.LocalProjectId),
                    HasAvvik = vernerunde.HasAvvik
				};
			}
			return null;
		}

		public static void DeleteVernerunde(int vernerundeId)
		{
			var vernerunde = GetVernerunde(vernerundeId);
			// The round is deleted before its points, and the points are deleted in their own
			// transaction.
			Common.Delete(vernerunde);
			DeletePunkterInVernerunde(vernerundeId);
		}

		public static int GetNonSyncedVernerunderCount()
		{
			var userId = UserData.ServerUserId();
			var list = (from x in DbContext.connection.Table<Vernerunde>() where x.ServerUserId == userId && x.IsInSync == false select x);
			// Counts the user's rounds that have not yet been flagged by PrepareForUpload.
			return list?.Count() ?? 0;
		}

		public static void PrepareForUpload()
		{
			var query = GetAllOpenVernerunder();
			// Every flag update commits in one transaction, so Get sees either all of the rounds
			// flagged or none of them.
			DbContext.connection.BeginTransaction();
			foreach (var x in query)
			{
				x.IsInSync = true;
				Common.Update(x);
			}
			DbContext.connection.Commit();
		}

		public static List<AvvikFromSafetyInspection> GetAvvikFromSafetyInspections()
		{
			var list = new List<AvvikFromSafetyInspection>();
			// Covers all of the user's local rounds, synced or not, and emits one entry per point
			// with NonConf set. A round with two non-conforming points yields two entries.
			var query = GetAllOpenVernerunder();
			foreach (var x in query)
			{
				var vernePunkter = GetVernerundePunkter(x.VernerundeId);
				foreach (var vernePunkt in vernePunkter)
				{
					if (vernePunkt.NonConf)
					{
						var avvik = new AvvikFromSafetyInspection
						{
							ProjectId = x.LocalProjectId,
							Info = vernePunkt.Title,
							ProjectName = ProjectData.GetProjectName(x.LocalProjectId)
						};
						list.Add(avvik);
					}
				}
			}

			return list;
		}
	}
}
