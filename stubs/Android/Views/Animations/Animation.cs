// Stand-in for Android.Views.Animations.Animation and TranslateAnimation of Mono.Android: nothing moves here;
// View.StartAnimation raises AnimationStart and AnimationEnd at once.
using System;

namespace Android.Views.Animations
{
    public abstract class Animation : Java.Lang.Object
    {
        public long Duration { get; set; }

        public event EventHandler<AnimationStartEventArgs> AnimationStart;
        public event EventHandler<AnimationEndEventArgs> AnimationEnd;

        /// <summary>
        /// Both events fire at once and Duration is ignored; Android raises AnimationEnd only after
        /// the animation has run.
        /// </summary>
        internal void Run()
        {
            AnimationStart?.Invoke(this, new AnimationStartEventArgs());
            AnimationEnd?.Invoke(this, new AnimationEndEventArgs());
        }

        public class AnimationStartEventArgs : EventArgs
        {
        }

        public class AnimationEndEventArgs : EventArgs
        {
        }
    }

    public class TranslateAnimation : Animation
    {
        public TranslateAnimation(float fromXDelta, float toXDelta, float fromYDelta, float toYDelta)
        {
        }
    }
}
