// Stand-in for Android.Views.View of Mono.Android: a node of the view tree with id, visibility, enabled state and
// click/long-click events. No drawing; the device reads the tree and raises the events (PerformClick...).
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views.Animations;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }
        public int Id { get; set; } = -1;
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Clickable { get; set; }
        public bool LongClickable { get; set; }
        public bool Focusable { get; set; }
        public Drawable Background { get; set; }
        public ScrollbarStyles ScrollBarStyle { get; set; }
        public float Rotation { get; set; }

        /// <summary>Nothing is laid out, so every view measures 0.</summary>
        public int Height => 0;

        public IBinder WindowToken => null;

        EventHandler click;

        /// <summary>As setOnClickListener does, a subscription makes the view clickable.</summary>
        public event EventHandler Click
        {
            add { click += value; Clickable = true; }
            remove { click -= value; }
        }
        public event EventHandler<LongClickEventArgs> LongClick;

        /// <summary>The group this view was added to, or null.</summary>
        internal ViewGroup Parent { get; set; }

        /// <summary>Set by android:transitionName or ViewCompat.SetTransitionName.</summary>
        internal string TransitionName { get; set; }

        public View FindViewById(int id)
        {
            return Find(id);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)Find(id);
        }

        /// <summary>Reads this kind's own layout attributes (by local name) after the inflater set id, visibility and enabled.</summary>
        internal virtual void Inflated(Func<string, string> attr)
        {
        }

        internal virtual View Find(int id)
        {
            return Id == id ? this : null;
        }

        public void SetBackgroundResource(int resid)
        {
            Background = Content.Res.Resources.App.GetDrawable(resid, null);
        }

        public ViewPropertyAnimator Animate()
        {
            return new ViewPropertyAnimator(this);
        }

        /// <summary>Animations end at once: AnimationStart and AnimationEnd are raised before this returns.</summary>
        public void StartAnimation(Animation animation)
        {
            animation.Run();
        }

        /// <summary>Device: a tap. The view raises Click when it has a handler, is clickable and is enabled; any other
        /// view passes the tap on to its parent, as a touch goes to the innermost clickable view. True if anything reacted.</summary>
        internal virtual bool PerformClick()
        {
            if (click == null || !Clickable)
                return Parent != null && Parent.PerformClick();
            if (!Enabled)
                return false;
            RaiseClick();
            return true;
        }

        internal void RaiseClick()
        {
            click?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Device: a long press, passed on to the parent like a tap. True if anything reacted.</summary>
        internal bool PerformLongClick()
        {
            if (LongClick == null)
                return Parent != null && Parent.PerformLongClick();
            if (!Enabled)
                return false;
            LongClick(this, new LongClickEventArgs());
            return true;
        }

        /// <summary>Device: one line about this view: its kind, then text, hint, checked and enabled state where it has them.</summary>
        internal string Describe()
        {
            string kind = GetType().Name;
            if (kind.StartsWith("AppCompat"))
                kind = kind.Substring(9);
            return kind + Details() + (Enabled ? "" : " (disabled)");
        }

        /// <summary>The part of Describe() after the kind, e.g. " \"text\"" or " [x]".</summary>
        internal virtual string Details()
        {
            return "";
        }

        public class LongClickEventArgs : EventArgs
        {
        }
    }

    public class ViewPropertyAnimator : Java.Lang.Object
    {
        readonly View view;

        internal ViewPropertyAnimator(View view)
        {
            this.view = view;
        }

        /// <summary>Applied at once (no frames here).</summary>
        public ViewPropertyAnimator RotationBy(float value)
        {
            view.Rotation += value;
            return this;
        }
    }

    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public enum ScrollbarStyles
    {
        InsideOverlay = 0
    }
}
