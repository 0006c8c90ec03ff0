using Android.Transitions;

namespace SysaVia.Droid.Activities.Vernerunde.Register
{
    /// <summary>
    /// Shared-element transition between a photo in an add screen's grid and the single image
    /// view, both ways: like DetailsTransition, plus the image's own scaling, so the thumbnail
    /// grows into the full image.
    /// </summary>
    public class DetailsExitTransition : TransitionSet
    {
        public DetailsExitTransition()
        {
            AddTransition(new ChangeBounds())
                .AddTransition(new ChangeTransform())
                .AddTransition(new ChangeImageTransform());
        }
    }
}
