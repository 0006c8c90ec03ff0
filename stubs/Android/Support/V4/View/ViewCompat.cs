// Stand-in for Android.Support.V4.View.ViewCompat of the Android Support library (v4).
namespace Android.Support.V4.View
{
    public class ViewCompat : Java.Lang.Object
    {
        public static void SetTransitionName(Android.Views.View view, string transitionName)
        {
            view.TransitionName = transitionName;
        }
    }
}
