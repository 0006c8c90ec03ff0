// Stand-in for Android.Support.V7.Widget.Helper.ItemTouchHelper of the Android Support library (v7 RecyclerView):
// swipes requested by the device (RecyclerView.Swipe) go through the callback's GetMovementFlags and OnSwiped.
namespace Android.Support.V7.Widget.Helper
{
    public class ItemTouchHelper : Java.Lang.Object
    {
        public const int Up = 1;
        public const int Down = 2;
        public const int Start = 16;
        public const int End = 32;
        const int left = 4, right = 8;

        readonly Callback callback;

        public ItemTouchHelper(Callback callback)
        {
            this.callback = callback;
        }

        public void AttachToRecyclerView(RecyclerView recyclerView)
        {
            recyclerView.TouchHelper = this;
        }

        /// <summary>A swipe to the left reports Left, or Start when the callback allowed Start; to the right Right or End (left-to-right layout).</summary>
        internal bool Swipe(RecyclerView recyclerView, RecyclerView.ViewHolder holder, bool toLeft)
        {
            int swipeFlags = (callback.GetMovementFlags(recyclerView, holder) >> 8) & 0xff;
            int direction = toLeft ? ((swipeFlags & left) != 0 ? left : swipeFlags & Start)
                : ((swipeFlags & right) != 0 ? right : swipeFlags & End);
            if (direction == 0)
                return false;
            callback.OnSwiped(holder, direction);
            return true;
        }

        public abstract class Callback : Java.Lang.Object
        {
            public abstract int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder);

            public abstract bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target);

            public abstract void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction);

            public static int MakeMovementFlags(int dragFlags, int swipeFlags)
            {
                return (swipeFlags | dragFlags) | swipeFlags << 8 | dragFlags << 16;
            }
        }
    }
}
