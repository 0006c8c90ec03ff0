// Stand-in for Android.Views.Window, IWindowManager, Display and the flag enums of Mono.Android used with them:
// the window of an activity or dialog (its soft-input mode is kept) and a fixed 1080x1920 screen.
using Android.Graphics;

namespace Android.Views
{
    public class Window : Java.Lang.Object
    {
        internal Window()
        {
        }

        internal SoftInput SoftInputMode { get; private set; }

        public void SetSoftInputMode(SoftInput mode)
        {
            SoftInputMode = mode;
        }
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    /// <summary>The window manager every activity hands out.</summary>
    internal sealed class WindowManager : Java.Lang.Object, IWindowManager
    {
        internal static readonly WindowManager Instance = new WindowManager();

        public Display DefaultDisplay { get; } = new Display();
    }

    public class Display : Java.Lang.Object
    {
        internal Display()
        {
        }

        public void GetSize(Point outSize)
        {
            outSize.X = 1080;
            outSize.Y = 1920;
        }
    }

    [System.Flags]
    public enum SoftInput
    {
        StateAlwaysHidden = 3,
        StateAlwaysVisible = 5
    }

    [System.Flags]
    public enum GravityFlags
    {
        Start = 8388611
    }
}
