// Stand-in for Android.App.Notification, Notification.Builder, NotificationChannel, NotificationManager and their
// enums of Mono.Android: notifications are not drawn but recorded; the device prints those posted since it last
// looked and those still shown.
using System.Collections.Generic;
using System.Linq;
using Android.Content;

namespace Android.App
{
    public class Notification : Java.Lang.Object
    {
        internal string Text, Channel;
        internal int Max, Progress;
        internal bool Indeterminate, Ongoing;

        internal string Describe()
        {
            string progress = Indeterminate ? " (working)" : Max > 0 ? $" ({Progress}/{Max})" : "";
            return (Text ?? "(no text)") + progress;
        }

        public class Builder : Java.Lang.Object
        {
            readonly Notification n = new Notification();

            public Builder(Context context)
            {
            }

            public Builder(Context context, string channelId)
            {
                n.Channel = channelId;
            }

            /// <summary>
            /// The icon is dropped, so a notification without one still posts here, unlike Android,
            /// which rejects a notification that has no valid small icon.
            /// </summary>
            public Builder SetSmallIcon(int icon) => this;

            public Builder SetAutoCancel(bool autoCancel) => this;

            public Builder SetOngoing(bool ongoing)
            {
                n.Ongoing = ongoing;
                return this;
            }

            public Builder SetProgress(int max, int progress, bool indeterminate)
            {
                n.Max = max;
                n.Progress = progress;
                n.Indeterminate = indeterminate;
                return this;
            }

            public Builder SetContentText(string text)
            {
                n.Text = text;
                return this;
            }

            public Notification Build()
            {
                return new Notification { Text = n.Text, Channel = n.Channel, Max = n.Max, Progress = n.Progress, Indeterminate = n.Indeterminate, Ongoing = n.Ongoing };
            }
        }
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
        }

        public NotificationVisibility LockscreenVisibility { get; set; }
    }

    public class NotificationManager : Java.Lang.Object
    {
        static readonly SortedDictionary<int, Notification> shown = new SortedDictionary<int, Notification>();
        static readonly List<string> posted = new List<string>();

        internal NotificationManager()
        {
        }

        /// <summary>
        /// This does nothing, so Notify records a notification under any channel id here, unlike
        /// Android, which does not show a notification whose channel was never created.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel)
        {
        }

        public void Notify(int id, Notification notification)
        {
            lock (shown)
            {
                shown[id] = notification;
                string text = notification.Describe();
                if (posted.LastOrDefault() != text)
                    posted.Add(text);
            }
        }

        public void Cancel(int id)
        {
            lock (shown)
                shown.Remove(id);
        }

        /// <summary>Device: the notifications posted since the last call, and those shown now.</summary>
        internal static (List<string> posted, List<string> shown) Drain()
        {
            lock (shown)
            {
                var p = posted.ToList();
                posted.Clear();
                return (p, shown.Values.Select(n => n.Describe()).ToList());
            }
        }
    }

    public enum NotificationImportance
    {
        Default = 3
    }

    public enum NotificationVisibility
    {
        Public = 1
    }
}
