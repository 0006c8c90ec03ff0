// Stand-in for Android.Support.Design.Widget.Snackbar of the Android Support library (design): shown snackbars are
// recorded for the device. One is current at a time: showing another dismisses it (OnDismissed with
// DISMISS_EVENT_CONSECUTIVE = 4); the device's PressAction runs the action, then dismisses it (ACTION = 1);
// DismissCurrent dismisses it as a timeout (TIMEOUT = 2).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content.Res;
using Android.Views;

namespace Android.Support.Design.Widget
{
    public abstract class BaseTransientBottomBar : Java.Lang.Object
    {
        public abstract class BaseCallback : Java.Lang.Object
        {
        }
    }

    public class Snackbar : BaseTransientBottomBar
    {
        public const int LengthShort = -1;
        public const int LengthLong = 0;
        const int dismissAction = 1, dismissTimeout = 2, dismissConsecutive = 4;

        static readonly object gate = new object();
        static readonly List<Snackbar> shown = new List<Snackbar>();
        static Snackbar current;

        readonly View view;
        readonly List<BaseCallback> callbacks = new List<BaseCallback>();
        Action<View> action;
        bool dismissed;

        Snackbar(View view, string text)
        {
            this.view = view;
            Text = text;
        }

        internal string Text { get; }
        internal string ActionText { get; private set; }

        public static Snackbar Make(View view, int resId, int duration)
        {
            return new Snackbar(view, Resources.App.GetString(resId));
        }

        public static Snackbar Make(View view, string text, int duration)
        {
            return new Snackbar(view, text);
        }

        public Snackbar SetAction(int resId, Action<View> clickHandler)
        {
            ActionText = Resources.App.GetString(resId);
            action = clickHandler;
            return this;
        }

        public Snackbar AddCallback(BaseCallback callback)
        {
            callbacks.Add(callback);
            return this;
        }

        public Snackbar RemoveCallback(BaseCallback callback)
        {
            callbacks.Remove(callback);
            return this;
        }

        public void Show()
        {
            Snackbar previous;
            lock (gate)
            {
                previous = current;
                current = this;
                shown.Add(this);
            }
            previous?.Dismiss(dismissConsecutive);
        }

        void Dismiss(int @event)
        {
            lock (gate)
            {
                if (dismissed)
                    return;
                dismissed = true;
                if (current == this)
                    current = null;
            }
            foreach (var c in callbacks.OfType<Callback>().ToList())
                c.OnDismissed(this, @event);
        }

        /// <summary>Device: the snackbar on screen now, or null.</summary>
        internal static Snackbar Current
        {
            get { lock (gate) return current; }
        }

        /// <summary>Device: the snackbars shown since the last call.</summary>
        internal static List<Snackbar> Drain()
        {
            lock (gate)
            {
                var list = shown.ToList();
                shown.Clear();
                return list;
            }
        }

        /// <summary>Device: presses the action of the current snackbar, which then goes away; false when there is none.</summary>
        internal static bool PressAction()
        {
            var s = Current;
            if (s?.action == null)
                return false;
            s.action(s.view);
            s.Dismiss(dismissAction);
            return true;
        }

        /// <summary>Device: the current snackbar times out.</summary>
        internal static void DismissCurrent()
        {
            Current?.Dismiss(dismissTimeout);
        }

        public class Callback : BaseCallback
        {
            public virtual void OnDismissed(Snackbar transientBottomBar, int @event)
            {
            }
        }
    }
}
