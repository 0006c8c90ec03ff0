using Android.Support.V7.Widget;

namespace SysaVia.Droid.Fragments.RecyclerViews
{
    /// <summary>
    /// Staggered grid for the photo grids of the add screens. Photos are inserted one at a time
    /// while a batch still loads, so predictive item animations are switched off; with them the
    /// grid can lay out against a list that has already changed.
    /// </summary>
    public class CustomStaggeredGridLayoutManager : StaggeredGridLayoutManager
    {
        public CustomStaggeredGridLayoutManager(int spanCount, int orientation) : base(spanCount, orientation)
        {
        }

        public override bool SupportsPredictiveItemAnimations()
        {
            return false;
        }
    }
}
