// Stand-in for the Android system around the app (no public type): the UI thread (looper), the task of activities
// with their results, running services, shown notifications, the network switch, and the intents sent to apps
// outside the project (camera and gallery requests wait here until the device answers them).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.Metrics;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Net;

namespace Android.App
{
    internal static class Host
    {
        // ---- resources, package, services ----

        internal static Resources Resources => Resources.App;
        internal static readonly Resources.Theme Theme = new Resources.Theme();
        internal static readonly Context Application = new TheApplication();
        internal static readonly PackageManager Package = new PackageManager();
        internal static readonly ContentResolver ContentResolver = new ContentResolver();
        static readonly ConnectivityManager connectivity = new ConnectivityManager();
        static readonly Views.InputMethods.InputMethodManager inputMethod = new Views.InputMethods.InputMethodManager();
        static readonly NotificationManager notifications = new NotificationManager();

        /// <summary>The network switch of the device (online at start).</summary>
        internal static volatile bool Online = true;

        /// <summary>Root of the phone's shared storage: $HOME/sdcard.</summary>
        internal static string ExternalStorage =>
            System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), "sdcard");

        internal static Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case Context.ConnectivityService: return connectivity;
                case Context.InputMethodService: return inputMethod;
                case Context.NotificationService: return notifications;
                default: return null;
            }
        }

        sealed class TheApplication : ContextWrapper
        {
            public override Context ApplicationContext => this;
        }

        // ---- the UI thread ----

        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static readonly Thread ui;
        static int pending, asyncOps, http;

        /// <summary>Errors thrown by the app on the UI thread or in a service (on a phone: a crash), drained by the device.</summary>
        internal static readonly ConcurrentQueue<string> Crashes = new ConcurrentQueue<string>();

        /// <summary>Thread-pool threads that were busy before the app started (a test runner's own, for one).</summary>
        static int baseline = BusyPoolThreads();

        /// <summary>Measures the baseline again when a new phone starts: a test runner holds more threads once it
        /// has run async tests.</summary>
        internal static void MeasureBaseline() => baseline = BusyPoolThreads();

        static int BusyPoolThreads()
        {
            ThreadPool.GetMaxThreads(out int max, out _);
            ThreadPool.GetAvailableThreads(out int available, out _);
            return max - available - (Thread.CurrentThread.IsThreadPoolThread ? 1 : 0);
        }

        static Host()
        {
            var listener = new MeterListener
            {
                InstrumentPublished = (instrument, l) =>
                {
                    if (instrument.Meter.Name == "System.Net.Http" && instrument.Name == "http.client.active_requests")
                        l.EnableMeasurementEvents(instrument);
                }
            };
            listener.SetMeasurementEventCallback<long>((i, value, tags, state) => Interlocked.Add(ref http, (int)value));
            listener.Start();
            ui = new Thread(Loop) { IsBackground = true, Name = "UI thread" };
            ui.Start();
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiContext());
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Crash(e);
                }
                finally
                {
                    Interlocked.Decrement(ref pending);
                }
            }
        }

        internal static void Crash(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null)
                e = t.InnerException;
            var frame = e.StackTrace?.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.Contains("SysaVia"));
            Crashes.Enqueue($"{e.GetType().Name}: {e.Message}" + (frame != null ? " " + frame : ""));
        }

        internal static bool OnUiThread => Thread.CurrentThread == ui;

        internal static void Post(Action action)
        {
            Interlocked.Increment(ref pending);
            queue.Add(action);
        }

        /// <summary>Runs <paramref name="action"/> on the UI thread and waits for it (at most <paramref name="timeout"/>);
        /// false when it did not finish in time. An exception of the action is rethrown here.</summary>
        internal static bool Invoke(Action action, TimeSpan timeout)
        {
            if (OnUiThread)
            {
                action();
                return true;
            }
            Exception error = null;
            var done = new ManualResetEventSlim();
            Interlocked.Increment(ref pending);
            queue.Add(() =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    error = e;
                }
                finally
                {
                    done.Set();
                }
            });
            if (!done.Wait(timeout))
                return false;
            if (error != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            return true;
        }

        /// <summary>Waits until the UI thread has nothing queued, no async handler of the app is awaiting, no service
        /// works, no HTTP request is open and the thread pool is idle, for a short settled moment; false on timeout.</summary>
        internal static bool WaitIdle(TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            DateTime? quiet = null;
            while (DateTime.UtcNow < end)
            {
                bool busy = Volatile.Read(ref pending) > 0 || Volatile.Read(ref asyncOps) > 0 || Volatile.Read(ref http) > 0
                    || Service.Running > 0 || ThreadPool.PendingWorkItemCount > 0 || BusyPoolThreads() > baseline;
                if (busy)
                    quiet = null;
                else if (quiet == null)
                    quiet = DateTime.UtcNow;
                else if (DateTime.UtcNow - quiet > TimeSpan.FromMilliseconds(60))
                    return true;
                Thread.Sleep(5);
            }
            return false;
        }

        /// <summary>The UI thread's context: awaits in the app's handlers come back to the UI thread, as on Android.</summary>
        sealed class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Host.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state), Timeout.InfiniteTimeSpan);
            public override void OperationStarted() => Interlocked.Increment(ref asyncOps);
            public override void OperationCompleted() => Interlocked.Decrement(ref asyncOps);
            public override SynchronizationContext CreateCopy() => this;
        }

        // ---- activities ----

        /// <summary>The task: the activities from bottom to top (only touched on the UI thread).</summary>
        internal static readonly List<Activity> Stack = new List<Activity>();

        internal static Activity Top => Stack.LastOrDefault();

        static Assembly app;

        /// <summary>The app's assembly: the one that carries [assembly: ResourceDesigner(IsApplication = true)].</summary>
        internal static Assembly App => app ??= AppDomain.CurrentDomain.GetAssemblies()
            .FirstOrDefault(a => a.GetCustomAttribute<Runtime.ResourceDesignerAttribute>()?.IsApplication == true)
            ?? Assembly.Load("SysaVia.Droid");

        /// <summary>The activity marked [Activity(MainLauncher = true)].</summary>
        internal static Type Launcher => App.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);

        /// <summary>Starts an activity of the app (posted, as Android does) or hands the intent to an outside app.</summary>
        internal static void StartActivity(Context from, Intent intent, int requestCode, Support.V4.App.Fragment fragment)
        {
            var caller = from as Activity;
            if (intent.Component == null || !typeof(Activity).IsAssignableFrom(intent.Component))
            {
                SendOutside(caller, intent, requestCode, fragment);
                return;
            }
            Post(() => Launch(intent, caller, requestCode, fragment));
        }

        internal static void Launch(Intent intent, Activity caller, int requestCode, Support.V4.App.Fragment fragment)
        {
            // On a phone the app's own files folder (Environment.SpecialFolder.Personal) always exists.
            System.IO.Directory.CreateDirectory(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal, System.Environment.SpecialFolderOption.DoNotVerify));
            if ((intent.Flags & ActivityFlags.ClearTask) != 0 && (intent.Flags & ActivityFlags.NewTask) != 0)
                foreach (var a in Stack.ToList())
                    a.Finish();
            else if ((intent.Flags & ActivityFlags.ClearTop) != 0)
            {
                int i = Stack.FindIndex(a => a.GetType() == intent.Component && !a.Finishing);
                if (i >= 0)
                    foreach (var a in Stack.Skip(i).ToList())
                        a.Finish();
            }
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            activity.Caller = caller;
            activity.RequestCode = requestCode;
            activity.CallerFragment = fragment;
            var label = intent.Component.GetCustomAttribute<ActivityAttribute>()?.Label;
            activity.Title = Resources.Text(label);
            var top = Top;
            if (top != null && top.Resumed)
                top.Pause();
            Stack.Add(activity);
            activity.Create();
        }

        /// <summary>Removes a finishing activity: pause, destroy, result to its caller, the one below resumes.</summary>
        internal static void Remove(Activity activity)
        {
            if (!Stack.Contains(activity))
                return;
            bool top = Top == activity;
            if (activity.Resumed)
                activity.Pause();
            Stack.Remove(activity);
            activity.Destroy();
            var caller = activity.Caller;
            if (activity.RequestCode >= 0 && caller != null && Stack.Contains(caller) && !caller.Finishing)
                caller.DeliverResult(activity.RequestCode, activity.ResultCode, activity.ResultData, activity.CallerFragment);
            if (top && Top != null && !Top.Resumed && !Top.Finishing)
                Top.Resume();
        }

        // ---- services ----

        static readonly Dictionary<Type, Service> services = new Dictionary<Type, Service>();

        internal static ComponentName StartService(Context from, Intent intent)
        {
            Service service;
            lock (services)
            {
                if (!services.TryGetValue(intent.Component, out service))
                    services[intent.Component] = service = (Service)Activator.CreateInstance(intent.Component);
            }
            service.Start(intent);
            return new ComponentName(intent.Component.FullName);
        }

        internal static void Stopped(Service service)
        {
            lock (services)
                services.Remove(service.GetType());
        }

        // ---- outside the app ----

        /// <summary>Intents handed to apps outside the project since the device last looked.</summary>
        internal static readonly ConcurrentQueue<string> Outside = new ConcurrentQueue<string>();

        /// <summary>The camera or gallery request waiting for the device's answer.</summary>
        internal static Request Pending;

        internal sealed class Request
        {
            internal Activity Caller;
            internal Support.V4.App.Fragment Fragment;
            internal int Code;
            internal Intent Intent;
            internal bool Camera => Intent.ActionName == Provider.MediaStore.ActionImageCapture;
        }

        internal static void Record(string what, Intent intent)
        {
            Outside.Enqueue(what + ": " + intent.Describe());
        }

        static void SendOutside(Activity caller, Intent intent, int requestCode, Support.V4.App.Fragment fragment)
        {
            var target = intent.ActionName == Intent.ActionChooser ? intent.ChooserTarget : intent;
            bool picture = target.ActionName == Provider.MediaStore.ActionImageCapture || target.ActionName == Intent.ActionGetContent;
            Record(picture ? (target.ActionName == Intent.ActionGetContent ? "gallery" : "camera") : "intent", target);
            if (picture && requestCode >= 0 && caller != null)
                Pending = new Request { Caller = caller, Fragment = fragment, Code = requestCode, Intent = target };
        }

        /// <summary>The outside app finished: the result goes to the activity (or fragment) that asked.</summary>
        internal static void Answer(Result result, Intent data)
        {
            var request = Pending;
            Pending = null;
            if (request != null && Stack.Contains(request.Caller))
                request.Caller.DeliverResult(request.Code, result, data, request.Fragment);
        }
    }
}
