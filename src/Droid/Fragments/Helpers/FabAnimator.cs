using Android.Views;

namespace SysaVia.Droid.Fragments.Helpers
{
    /// <summary>
    /// Opens and closes the quick-add menu of the main screen's FAB. Opening turns the FAB so its
    /// plus becomes a cross and shows the four FAB rows over the dimmed background; closing turns
    /// it back and hides them. The menu starts closed.
    /// </summary>
    public class FabAnimator
    {
        /// <summary>
        /// Degrees the FAB turns when the menu opens. Other screens undo any turn left on the
        /// shared FAB, so it is always positive.
        /// </summary>
        private const float OpenRotation = 135f;
        private readonly MainMenuFragment owner;

        public bool FabOpen { get; private set; }

        public FabAnimator(MainMenuFragment owner)
        {
            this.owner = owner;
            SetMenuVisibility(ViewStates.Gone);
        }

        /// <summary>
        /// Toggles the menu: closes it when open, opens it otherwise.
        /// </summary>
        public void AnimateFab()
        {
            if (FabOpen)
            {
                CloseFab();
            }
            else
            {
                FabOpen = true;
                owner.fab.Animate().RotationBy(OpenRotation);
                SetMenuVisibility(ViewStates.Visible);
            }
        }

        public void CloseFab()
        {
            FabOpen = false;
            // Turned back by its current angle, so it ends upright as the other screens leave it.
            owner.fab.Animate().RotationBy(-owner.fab.Rotation);
            SetMenuVisibility(ViewStates.Gone);
        }

        private void SetMenuVisibility(ViewStates state)
        {
            owner.fabLayout0.Visibility = state;
            owner.fabLayout1.Visibility = state;
            owner.fabLayout2.Visibility = state;
            owner.fabLayout3.Visibility = state;
            owner.fabBGLayout.Visibility = state;
        }
    }
}
