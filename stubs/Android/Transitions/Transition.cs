// Stand-in for Android.Transitions.Transition, TransitionSet, Fade, ChangeBounds, ChangeTransform and
// ChangeImageTransform of Mono.Android: nothing is animated here; fragments only hand these objects to their
// transactions.
namespace Android.Transitions
{
    public abstract class Transition : Java.Lang.Object
    {
    }

    public class TransitionSet : Transition
    {
        public TransitionSet AddTransition(Transition transition)
        {
            return this;
        }
    }

    public class Fade : Transition
    {
    }

    public class ChangeBounds : Transition
    {
    }

    public class ChangeTransform : Transition
    {
    }

    public class ChangeImageTransform : Transition
    {
    }
}
