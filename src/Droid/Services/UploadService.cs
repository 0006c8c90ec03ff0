/*
 * Uploads locally stored records to the server from a foreground service: hours, Avvik, notes and
 * Vernerunde records, either all of them or the one kind chosen by the intent's UploadCode.
 * OnHandleIntent sets the static isRunning flag, StartUpload creates the notification that every
 * step updates, and OnDestroy clears the flag and removes the notification. Each step reads its
 * pending rows, sends them through API and then moves or updates the rows the server accepted;
 * rows that fail remain in their local tables.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using SysaVia.Droid.Activities.Avvik;
using SysaVia.Data;
using SysaVia.Model;

namespace SysaVia.Droid.Services
{
    [Service]
    class UploadService : IntentService
    {
        /// <summary>
        /// Static, so it outlives a single service instance; an intent handled while it is true is
        /// ignored entirely until OnDestroy resets it.
        /// </summary>
        public static bool isRunning;

        /// <summary>
        /// The same id is used for StartForeground and every Notify, so each new progress text
        /// replaces the previous one.
        /// </summary>
        const int notificationId = 1;
        NotificationManager notificationManager;
        Notification.Builder builder;
        public const string UPLOAD_SERVICE_CHANNEL = "no.qualeria.sysavia.uploadservice";
        Notification notification;

        protected override void OnHandleIntent(Intent intent)
        {
            if (isRunning == false)
            {
                isRunning = true;
                // A missing "UploadCode" extra falls back to uploading everything.
                int uploadCode = intent.GetIntExtra("UploadCode", UploadCode.All);
                StartUpload(uploadCode);
                // Ends the service once this intent is done, which leads to OnDestroy resetting
                // isRunning.
                StopSelf();
            }
        }

        public override void OnDestroy()
        {
            isRunning = false;
            StopForeground(true);
            notificationManager.Cancel(notificationId);
            builder.Dispose();
            notificationManager.Dispose();
            base.OnDestroy();
        }

        void StartUpload(int uploadCode)
        {
            // Must run before any upload step, since they all use builder and notificationManager.
            InitNotification();

            // An unknown code only shows the notification and uploads nothing.
            if(uploadCode == UploadCode.All)
            {
                UploadHours();
                UploadAvvik();
                UploadNotes();
                UploadVernerunder();
            }
            else if (uploadCode == UploadCode.Avvik)
            {
                UploadAvvik();
            }
            else if (uploadCode == UploadCode.Hours)
            {
                UploadHours();
            }
            else if (uploadCode == UploadCode.Notes)
            {
                UploadNotes();
            }
            else if (uploadCode == UploadCode.Vernerunde)
            {
                UploadVernerunder();
            }
        }

        void InitNotification()
        {
            // From API 26 a notification must name a channel, so the channel is created before the
            // builder uses it; creating an existing channel again has no effect.
            if (Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O)
            {
                NotificationChannel channel = new NotificationChannel(UPLOAD_SERVICE_CHANNEL, "Uploadservice", NotificationImportance.Default)
                {
                    LockscreenVisibility = Android.App.NotificationVisibility.Public
                };
                notificationManager = GetSystemService(Context.NotificationService) as NotificationManager;
                notificationManager.CreateNotificationChannel(channel);
                builder = new Notification.Builder(this, UPLOAD_SERVICE_CHANNEL)
                    .SetSmallIcon(Resource.Drawable.sync_icon)
                    .SetAutoCancel(false)
                    .SetOngoing(true)
                    .SetProgress(0, 0, true);
            }
            else
            {
                notificationManager = GetSystemService(Context.NotificationService) as NotificationManager;
                builder = new Notification.Builder(this)
                    .SetSmallIcon(Resource.Drawable.sync_icon)
                    .SetAutoCancel(false)
                    .SetOngoing(true)
                    .SetProgress(0, 0, true);
            }
            StartForeground(notificationId, builder.Build());
        }

        void UploadHours()
        {
            builder.SetContentText("Laster opp timer");
            notification = builder.Build();
            notificationManager.Notify(notificationId, notification);
            API api = new API();
            List<HoursNotSynced> notSyncedHours = HourNotSyncedData.GetNonSyncedHours();
            // All pending hours are sent in one call; each row is copied to HoursSynced and
            // deleted only if that call succeeds, so a failure leaves every row pending.
            if (api.RegisterHours(notSyncedHours))
            {
                int lastModified = HourSyncedData.GetLastModifiedAutoHours();
                foreach (HoursNotSynced item in notSyncedHours)
                {
                    Common.Insert(new HoursSynced()
                    {
                        Date = item.Date,
                        Hours = item.Hours,
                        IsSynced = true,
                        LastModifiedAuto = ++lastModified,
                        LocalActivityId = item.LocalActivityId,
                        LocalProjectId = item.LocalProjectId,
                        LocalTimeTypeId = item.LocalTimeTypeId,
                        Note = item.Note,
                        ServerCompanyId = UserData.ServerComapanyId(),
                        ServerUserId = UserData.ServerUserId()
                    });

                    Common.Delete(item);
                }
            }
            // The HoursInSync table is emptied whether or not the upload succeeded.
            DbContext.connection.DeleteAll<HoursInSync>();
        }

        void UploadAvvik()
        {
            API api = new API();
            List<Avvik> notSynced = AvvikData.GetNonSyncedAvvik();
            long lastModifiedAuto = AvvikData.GetLastModifiedAuto();
            var counter = 1;
            var maxcount = notSynced.Count;
            foreach (Avvik item in notSynced)
            {
                // counter is incremented after use, so with 5 items the text runs from "1 av 5" to
                // "5 av 5".
                builder.SetContentText("Laster opp avvik " + (counter++).ToString() + " av " + maxcount.ToString());
                notification = builder.Build();
                notificationManager.Notify(notificationId, notification);
                AvvikViewModel avvik = new AvvikViewModel()
                {
                    Cause = item.Cause,
                    Comments = "",
                    DateClosed = item.DateClosed,
                    DateCreated = item.DateCreated,
                    Description = item.Description,
                    Hentet = false,
                    IsClosed = item.IsClosed,
                    IsLockedForEditing = true,
                    LocalUserID = item.LocalUserID,
                    ServerUserID = item.ServerUserID,
                    Measures = item.Measures,
                    Title = item.Title,
                    LocalProjectID = item.LocalProjectID,
                    ServerCompanyID = item.ServerCompanyID,
                    ServerProjectID = item.ServerProjectID
                };

                // -1 means the upload failed; any other value is the server id that the image
                // uploads below are tied to.
                int serverId = api.UploadAvvik(avvik);
                if (serverId != -1)
                {
                    var avvikImages = AvvikImageData.GetAvvikImages(item.Id);
                    foreach (AvvikImages image in avvikImages)
                    {
                        avvik = new AvvikViewModel()
                        {
                            ServerAvvikId = serverId,
                            Images = AvvikImageData.GetAvvikImageViewModel(image.ImageId)
                        };
                        api.UploadAvvikImage(avvik);
                    }
                    // Rows stay in the Avvik table either way: a success locks the row for
                    // editing, a failure leaves it editable, and both clear IsInSync.
                    item.IsLockedForEditing = true;
                }
                else
                {
                    item.IsLockedForEditing = false;
                }
                item.IsInSync = false;
                Common.Update(item);
            }
        }

        void UploadNotes()
        {
            API api = new API();
            List<NoteNotSynced> notSyncedNotes = NoteData.GetNonSyncedNotes();
            int lastModified = NoteData.GetLastModifiedAutoNotes();
            var counter = 1;
            var maxcount = notSyncedNotes.Count;
            foreach (NoteNotSynced item in notSyncedNotes)
            {
                builder.SetContentText("Laster opp notat " + (counter++).ToString() + " av " + maxcount.ToString());
                notification = builder.Build();
                notificationManager.Notify(notificationId, notification);
                NoteViewModelApp note = new NoteViewModelApp()
                {
                    Created = item.Created,
                    LocalProjectID = item.LocalProjectId,
                    Modified = item.Modified,
                    Notes = item.Notes,
                    ServerCompanyId = UserData.ServerComapanyId(),
                    ServerUserId = item.ServerUserId,
                    Title = item.Title
                };

                // -1 means failure; a failed note stays in NoteNotSynced, images included, for the
                // next run.
                int serverId = api.UploadNote(note);

                if (serverId != -1)
                {
                    var noteImages = NoteImageData.GetNoteImages(item._id);
                    foreach (NoteImages noteImage in noteImages)
                    {
                        note = new NoteViewModelApp()
                        {
                            ServerCompanyId = serverId,
                            images = NoteImageData.GetNoteImageViewModel(noteImage.ImageId)
                        };
                        api.UploadNoteImage(note);
                    }

                    // An accepted note moves to NoteSynced with the next LastModifiedAuto number,
                    // counting on from the value read before the loop.
                    Common.Insert(new NoteSynced()
                    {
                        Created = item.Created,
                        LastModifiedAuto = ++lastModified,
                        LocalProjectID = item.LocalProjectId,
                        Modified = item.Modified,
                        Notes = item.Notes,
                        Title = item.Title,
                        ServerUserId = item.ServerUserId
                    });

                    Common.Delete(item);
                }
            }
            // Emptied whether or not any note was accepted.
            DbContext.connection.DeleteAll<NotesInSync>();
        }

        void UploadVernerunder()
        {
            API api = new API();
            var vernerunder = VernerundeData.Get();
            var counter = 1;
            List<int> ids = new List<int>();
            List<ServerVernerunde> serverVernerundeList = new List<ServerVernerunde>();
            // Local rows are deleted only after the loop, and only those the server answered for;
            // failed ones stay for the next run.
            foreach(UploadVernerunde item in vernerunder)
            {
                builder.SetContentText("Laster opp vernerunde " + (counter++).ToString() + " av " + vernerunder.Count.ToString());
                notification = builder.Build();
                notificationManager.Notify(notificationId, notification);
                ServerVernerunde sv = api.UploadVernerunde(item);
                if (sv != null)
                {
                    ids.Add(item.LocalVernerundeId);
                    serverVernerundeList.Add(sv);
                }
            }

            foreach (int id in ids)
            {
                VernerundeData.DeleteVernerunde(id);
            }

            // The server's copies of the accepted rounds are stored locally in one call.
            DbContext.connection.InsertAll(serverVernerundeList, true);
        }
    }
}
