using Android.Transitions;

namespace SysaVia.Droid.Activities.Vernerunde.Register
{
    /// <summary>
    /// Shared-element transition from the tapped category on page 2 to its check points on page 3,
    /// both ways: the shared view moves and resizes into place; a set runs its parts together.
    /// </summary>
    public class DetailsTransition : TransitionSet
    {
        public DetailsTransition()
        {
            AddTransition(new ChangeBounds())
                .AddTransition(new ChangeTransform());
        }
    }
}
