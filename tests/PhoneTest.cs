using Device;
using SkiaSharp;

namespace SysaVia.Tests
{
    /// <summary>
    /// Drives the app the way a user does on the device (stubs/Device): same commands, same screen text,
    /// against the server replacement and a fresh database (see AppTest).
    /// </summary>
    public abstract class PhoneTest : AppTest
    {
        protected Phone Phone { get; } = new Phone();

        protected PhoneTest()
        {
            // The phone outlives a test: each one starts with the network on.
            Android.App.Host.Online = true;
        }

        /// <summary>The last screen the device printed.</summary>
        protected string Screen { get; private set; }

        /// <summary>Runs device commands in order; fails on an error line or a crash of the app.</summary>
        protected string Run(params string[] commands)
        {
            foreach (var command in commands)
            {
                Screen = command.StartsWith("launch") && command.Length == 6 ? Phone.Launch() : Phone.Run(command);
                Assert.DoesNotContain("error:", Screen);
                Assert.DoesNotContain("CRASH", Screen);
                Assert.DoesNotContain("still working", Screen);
                Assert.DoesNotContain("still busy", Screen);
            }
            return Screen;
        }

        /// <summary>A small real JPEG of one colour, written into the test's HOME; returns its path.</summary>
        protected static string Photo(string name, int width, int height, SKColor colour)
        {
            using var bitmap = new SKBitmap(width, height);
            bitmap.Erase(colour);
            using var image = SKImage.FromBitmap(bitmap);
            using var jpeg = image.Encode(SKEncodedImageFormat.Jpeg, 90);
            string path = Path.Combine(Environment.GetEnvironmentVariable("HOME"), name);
            File.WriteAllBytes(path, jpeg.ToArray());
            return path;
        }

        /// <summary>Shows the screen again until it holds the text (a timer of the app redraws the list).</summary>
        protected void Until(string text)
        {
            for (int i = 0; i < 50 && !Run("screen").Contains(text); i++)
                Thread.Sleep(100);
            Assert.Contains(text, Screen);
        }

        /// <summary>After an upload: shows the screen again until the list's progress bar is gone (a one-second timer
        /// of the app reloads the list once the upload service has stopped).</summary>
        protected void UntilUploadEnds()
        {
            for (int i = 0; i < 50 && Screen.Contains("MainMenuProgressBar"); i++)
            {
                Thread.Sleep(100);
                Run("wait");
            }
        }

        /// <summary>Removes a project on the server and marks the others changed, so the app's next project sync runs.</summary>
        protected void RemoveProjectOnServer(string name)
        {
            lock (Store)
            {
                Store.Projects.RemoveAll(p => p.Name == name);
                Store.Projects.ForEach(p => p.LastModifiedAuto = Store.Next());
            }
        }

        /// <summary>Runs device commands while the server holds back its answers (a slow network: the app's syncs are
        /// still running), then lets the answers through and waits until the app is done; returns the screen of the
        /// last command, printed while the server was still held.</summary>
        protected string WhileServerIsSlow(params string[] commands)
        {
            Phone.Timeout = TimeSpan.FromSeconds(1);
            Monitor.Enter(Store);
            try
            {
                foreach (var command in commands)
                {
                    Screen = Phone.Run(command);
                    Assert.DoesNotContain("error:", Screen);
                    Assert.DoesNotContain("CRASH", Screen);
                }
            }
            finally
            {
                Monitor.Exit(Store);
                Phone.Timeout = TimeSpan.FromSeconds(30);
            }
            string held = Screen;
            Run("wait");
            return held;
        }

        /// <summary>Starts the app and logs in through the login screen.</summary>
        protected string LogInOnPhone(string username = "ola", string password = "ola123") =>
            Run("launch", $"type loginUsername {username}", $"type loginPassword {password}", "tap loginButton", "wait");
    }
}
