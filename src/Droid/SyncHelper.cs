using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SysaVia.Data;
using SysaVia.Model;

namespace SysaVia.Droid
{
    /// <summary>
    /// Brings the company's and the user's data down from the server. The instance methods work on
    /// a worker thread and raise their event from it, once; the static methods do the same work as
    /// awaitable tasks. A download replaces the local copy only when the server answered, so an
    /// unreachable server leaves the local data as it was and nothing throws.
    /// </summary>
    public class SyncHelper
    {
        public event Action<bool> ShouldSyncProjectsCallback;
        public event Action<bool> ShouldSyncHoursCallback;
        public event Action<bool> ShouldSyncNotesCallback;
        public event Action<bool> ShouldSyncAvvikCallback;
        public event Action<bool> ShouldSyncActivitiesCallback;
        public event Action<bool> ShouldSyncTimeTypesCallback;

        /// <summary>
        /// Also raised by SyncVernerundemaler(true) when the templates are stored.
        /// </summary>
        public event Action SyncProjectsCallback;
        public event Action SyncHoursCallback;
        public event Action SyncNotesCallback;
        public event Action SyncAvvikCallback;
        public event Action SyncActivitiesCallback;
        public event Action SyncTimeTypesCallback;

        /// <summary>
        /// Gets only the rounds that were not stored before.
        /// </summary>
        public event Action<List<VernerundeCombined>> SyncVernerunderCallback;

        #region Checks: is anything on the server newer than the local LastModifiedAuto

        public void ShouldSyncProjects()
        {
            Task.Run(() => ShouldSyncProjectsCallback?.Invoke(new API().ProjectsChanged(UserData.ServerComapanyId(), ProjectData.GetLastModifiedAutoProjects())));
        }

        public void ShouldSyncHours()
        {
            Task.Run(() => ShouldSyncHoursCallback?.Invoke(new API().HoursChanged(UserData.ServerUserId(), HourSyncedData.GetLastModifiedAutoHours())));
        }

        public void ShouldSyncNotes()
        {
            Task.Run(() => ShouldSyncNotesCallback?.Invoke(new API().NotesChanged(UserData.ServerUserId(), NoteData.GetLastModifiedAutoNotes())));
        }

        public void ShouldSyncAvvik()
        {
            Task.Run(() => ShouldSyncAvvikCallback?.Invoke(new API().AvvikChanged(UserData.ServerUserId(), AvvikData.GetLastModifiedAuto())));
        }

        public void ShouldSyncActivities()
        {
            Task.Run(() => ShouldSyncActivitiesCallback?.Invoke(new API().ActivitiesChanged(UserData.ServerComapanyId(), ActivityData.GetLastModifiedAutoActivities())));
        }

        public void ShouldSyncTimeTypes()
        {
            Task.Run(() => ShouldSyncTimeTypesCallback?.Invoke(new API().TimeTypesChanged(UserData.ServerComapanyId(), TimeTypeData.GetLastModifiedAutoTimeTypes())));
        }

        #endregion

        #region Syncs that report through the events

        public void SyncProjects2()
        {
            Task.Run(() => { ReplaceProjects(); SyncProjectsCallback?.Invoke(); });
        }

        public void SyncHours2()
        {
            Task.Run(() => { ReplaceHours(); SyncHoursCallback?.Invoke(); });
        }

        public void SyncNotes2()
        {
            Task.Run(() => { ReplaceNotes(); SyncNotesCallback?.Invoke(); });
        }

        public void SyncActivities2()
        {
            Task.Run(() => { ReplaceActivities(); SyncActivitiesCallback?.Invoke(); });
        }

        public void SyncTimeTypes2()
        {
            Task.Run(() => { ReplaceTimeTypes(); SyncTimeTypesCallback?.Invoke(); });
        }

        /// <summary>
        /// notify: raise SyncAvvikCallback when done.
        /// </summary>
        public void PerformSyncAvvik(bool notify)
        {
            Task.Run(() =>
            {
                ReplaceAvvik();
                if (notify)
                    SyncAvvikCallback?.Invoke();
            });
        }

        /// <summary>
        /// Stores the user's rounds kept on the server that are not stored here yet, as locked
        /// rounds.
        /// </summary>
        public void SyncVernerunder()
        {
            Task.Run(() =>
            {
                var added = new List<VernerundeCombined>();
                var serverVernerunder = new API().GetVernerunder(UserData.ServerUserId());
                if (serverVernerunder != null)
                {
                    var storedIds = VernerundeData.GetAllLockedVernerunderId();
                    foreach (var vernerunde in serverVernerunder.Where(x => !storedIds.Contains(x.ServerVernerundeId)))
                    {
                        Common.Insert(vernerunde);
                        added.Add(new VernerundeCombined
                        {
                            Id = vernerunde.ServerVernerundeId,
                            Date = vernerunde.Date,
                            Number = vernerunde.Number,
                            ProjectName = vernerunde.ProjectName,
                            HasAvvik = vernerunde.HasAvvik,
                            IsLocked = true
                        });
                    }
                }
                SyncVernerunderCallback?.Invoke(added);
            });
        }

        /// <summary>
        /// Sends the stored templates' ids and counters and applies what the server answers: new
        /// and changed templates with their points, and deletions. notify: raise
        /// SyncProjectsCallback when done (its two callers listen to that event).
        /// </summary>
        public void SyncVernerundemaler(bool notify)
        {
            Task.Run(() =>
            {
                var maler = new API().GetVernerundemaler(UserData.ServerComapanyId(), VernerundemalData.GetLocalMaler());
                if (maler != null)
                    VernerundemalData.UpdateVernerundemaler(maler);
                if (notify)
                    SyncProjectsCallback?.Invoke();
            });
        }

        #endregion

        #region Awaitable syncs (pull-to-refresh, sync all)

        // The flag is the one PerformSyncAvvik takes (raise the completion event); a static call
        // has no listener, so it changes nothing here.

        public static Task SyncProjects(bool notify)
        {
            return Task.Run(() => ReplaceProjects());
        }

        public static Task SyncHours(bool notify)
        {
            return Task.Run(() => ReplaceHours());
        }

        public static Task SyncNotes(bool notify)
        {
            return Task.Run(() => ReplaceNotes());
        }

        public static Task SyncAvvik(bool notify)
        {
            return Task.Run(() => ReplaceAvvik());
        }

        public static Task SyncActivities(bool notify)
        {
            return Task.Run(() => ReplaceActivities());
        }

        public static Task SyncTimeTypes(bool notify)
        {
            return Task.Run(() => ReplaceTimeTypes());
        }

        #endregion

        #region Replacing the local copy with the server's

        static void ReplaceProjects()
        {
            var projects = new API().GetProjects(UserData.ServerComapanyId());
            if (projects == null)
                return;
            projects.ForEach(x => x.IsSynced = true);
            ProjectData.DeleteAllProjects();
            Common.InsertAll(projects);
        }

        static void ReplaceActivities()
        {
            var activities = new API().GetActivities(UserData.ServerComapanyId());
            if (activities == null)
                return;
            activities.ForEach(x => x.IsSynced = true);
            ActivityData.DeleteAllActivities();
            Common.InsertAll(activities);
        }

        static void ReplaceTimeTypes()
        {
            var timeTypes = new API().GetTimeTypes(UserData.ServerComapanyId());
            if (timeTypes == null)
                return;
            timeTypes.ForEach(x => x.IsSynced = true);
            TimeTypeData.DeleteAllTimeTypes();
            Common.InsertAll(timeTypes);
        }

        static void ReplaceHours()
        {
            var hours = new API().GetHours(UserData.ServerUserId());
            if (hours == null)
                return;
            hours.ForEach(x => x.IsSynced = true);
            HourSyncedData.DeleteAllHours();
            Common.InsertAll(hours);
        }

        static void ReplaceNotes()
        {
            var notes = new API().GetNotes(UserData.ServerUserId());
            if (notes == null)
                return;
            NoteData.DeleteAllNotes();
            Common.InsertAll(notes);
        }

        /// <summary>
        /// Only locked (uploaded) reports are replaced; reports still open for editing stay.
        /// </summary>
        static void ReplaceAvvik()
        {
            var avvik = new API().GetAvvik(UserData.ServerUserId());
            if (avvik == null)
                return;
            AvvikData.DeleteAllAvvik();
            AvvikData.InsertAll(avvik);
        }

        #endregion
    }
}
