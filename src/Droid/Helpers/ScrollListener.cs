/*
 * Toggles a floating action button from a RecyclerView's scroll state.
 */
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;

namespace SysaVia.Droid.Helpers
{
    public class ScrollListener : RecyclerView.OnScrollListener
    {
        FloatingActionButton fab;
        static int state;

        public ScrollListener(FloatingActionButton fab)
        {
            this.fab = fab;
        }

        public override void OnScrollStateChanged(RecyclerView recyclerView, int newState)
        {
            // state is static, starts at 0 (the idle state) and is only reassigned the value it
            // already holds, so the button shows on idle and hides during dragging or settling.
            if (newState == state)
            {
                fab.Show();
                state = newState;
            }
            else
            {
                fab.Hide();
            }
        }
    }
}
