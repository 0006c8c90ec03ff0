using Device;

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

        /// <summary>Starts the app and logs in through the login screen.</summary>
        protected string LogInOnPhone(string username = "ola", string password = "ola123") =>
            Run("launch", $"type loginUsername {username}", $"type loginPassword {password}", "tap loginButton", "wait");
    }
}
