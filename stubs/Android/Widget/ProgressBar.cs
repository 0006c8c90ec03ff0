// Stand-in for Android.Widget.ProgressBar and SeekBar of Mono.Android: a progress between 0 and android:max
// (default 100); a SeekBar raises ProgressChanged whenever its progress changes, by code or by the user.
using System;
using Android.Content;
using Android.Views;

namespace Android.Widget
{
    public class ProgressBar : View
    {
        int progress;

        public ProgressBar(Context context) : base(context)
        {
        }

        internal int Max { get; private set; } = 100;

        public int Progress
        {
            get => progress;
            set
            {
                value = Math.Clamp(value, 0, Max);
                if (value == progress)
                    return;
                progress = value;
                Changed();
            }
        }

        internal virtual void Changed()
        {
        }

        internal override void Inflated(Func<string, string> attr)
        {
            Max = int.TryParse(attr("max"), out var m) ? m : 100;
            progress = int.TryParse(attr("progress"), out var p) ? p : 0;
        }
    }

    public class SeekBar : ProgressBar
    {
        public SeekBar(Context context) : base(context)
        {
        }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        internal override void Changed()
        {
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(Progress));
        }

        /// <summary>Device: the user drags the bar to this progress; false when disabled.</summary>
        internal bool Slide(int progress)
        {
            if (!Enabled)
                return false;
            Progress = progress;
            return true;
        }

        internal override string Details()
        {
            return $" {Progress}/{Max}";
        }

        public class ProgressChangedEventArgs : EventArgs
        {
            internal ProgressChangedEventArgs(int progress)
            {
                Progress = progress;
            }

            public int Progress { get; }
        }
    }
}
