// Stand-in for Android.App.Service, IntentService and ServiceAttribute of Mono.Android: a started service; an
// IntentService handles its intents one at a time on its own worker thread, then is destroyed (OnDestroy on the UI
// thread). Shown foreground notifications go to the notification manager's record.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Content;

namespace Android.App
{
    public abstract class Service : ContextWrapper
    {
        static int running;

        /// <summary>Services at work now (the device waits for them).</summary>
        internal static int Running => Volatile.Read(ref running);

        internal bool Stopping;

        public virtual void OnDestroy()
        {
        }

        public void StartForeground(int id, Notification notification)
        {
            ((NotificationManager)GetSystemService(NotificationService)).Notify(id, notification);
        }

        public void StopForeground(bool removeNotification)
        {
        }

        public void StopSelf()
        {
            Stopping = true;
        }

        internal virtual void Start(Intent intent)
        {
        }

        internal static void Working(int delta)
        {
            Interlocked.Add(ref running, delta);
        }

        /// <summary>The service is done: it is destroyed on the UI thread.</summary>
        internal void End()
        {
            Host.Stopped(this);
            Host.Post(() => OnDestroy());
        }
    }

    public abstract class IntentService : Service
    {
        readonly Queue<Intent> intents = new Queue<Intent>();
        bool working;

        protected IntentService()
        {
        }

        protected abstract void OnHandleIntent(Intent intent);

        internal override void Start(Intent intent)
        {
            lock (intents)
            {
                intents.Enqueue(intent);
                if (working)
                    return;
                working = true;
            }
            Working(1);
            new Thread(Work) { IsBackground = true, Name = GetType().Name }.Start();
        }

        void Work()
        {
            try
            {
                while (true)
                {
                    Intent next;
                    lock (intents)
                    {
                        if (intents.Count == 0 || Stopping)
                        {
                            intents.Clear();
                            break;
                        }
                        next = intents.Dequeue();
                    }
                    try
                    {
                        OnHandleIntent(next);
                    }
                    catch (Exception e)
                    {
                        Host.Crash(e);
                    }
                }
                End();
            }
            finally
            {
                Working(-1);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
    }
}
