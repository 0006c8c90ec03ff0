// Stand-in for Android.Views.InputMethods.InputMethodManager of Mono.Android: there is no soft keyboard here.
namespace Android.Views.InputMethods
{
    public class InputMethodManager : Java.Lang.Object
    {
        internal InputMethodManager()
        {
        }

        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags)
        {
            return false;
        }
    }

    [System.Flags]
    public enum HideSoftInputFlags
    {
        None = 0
    }
}
