/*
 * Calls the login helper directly, without the screens, and checks the returned LoginEnums value
 * together with what is stored locally. Server state is changed through Store or ServerUnreachable
 * before each call.
 */
using SysaVia.Data;
using SysaVia.Enums;
using Login = SysaVia.LoginHelper.LoginHelper;

namespace SysaVia.Tests
{
    public class LoginTests : AppTest
    {
        [Fact]
        public void FirstLoginOnline_StoresUserAndDefaultSettings()
        {
            // The third argument tells the helper whether the phone is online.
            Assert.Equal(LoginEnums.LoginOk, Login.Login("ola", "ola123", true));

            var user = UserData.GetLoggedInUser();
            Assert.Equal(101, user.ServerUserId);
            // The username is stored encrypted; comparing with Security.Encrypt("ola") works
            // because encrypting the same text gives the same value.
            Assert.Equal(Security.Encrypt("ola"), user.Username);
            Assert.Equal(1, userVars.serverComapanyId);
            // A first login also writes the default settings, with 7.5 default hours.
            Assert.Equal(7.5, SettingsData.GetSettings().defaultHours);
        }

        [Theory]
        [InlineData("ola", "wrong", true, true, LoginEnums.UnknownUser)]
        [InlineData("nils", "nils123", true, true, LoginEnums.NotSyncedFromBST)]
        [InlineData("per", "per123", true, true, LoginEnums.NotActive)]
        [InlineData("admin", "admin123", true, true, LoginEnums.IsAdmin)]
        [InlineData("ola", "ola123", false, true, LoginEnums.NeedsInternet)]
        [InlineData("ola", "ola123", true, false, LoginEnums.CantReachServer)]
        public void FirstLogin_Refused_StoresNoUser(string username, string password, bool online, bool serverUp, LoginEnums expected)
        {
            // Only the server-down case needs setup; being offline is passed straight to Login.
            if (!serverUp)
                ServerUnreachable();

            Assert.Equal(expected, Login.Login(username, password, online));
            Assert.Equal(0, UserData.UserCount());
        }

        [Fact]
        public void DirectLogin_StoredUser_TakesServerChangesOnline_AndWorksOffline()
        {
            LogIn();
            var account = Store.FindUser(101);
            account.Name = "Ola N. Nordmann";
            account.CanRegisterHours = false;

            // Online, a direct login copies the server's changed name and hours right into the
            // stored user.
            Assert.Equal(LoginEnums.LoginOk, Login.DirectLogin(true));
            Assert.Equal("Ola N. Nordmann", UserData.GetLoggedInUser().Name);
            Assert.False(UserData.GetLoggedInUser().CanRegisterHours);

            ServerUnreachable();
            // Online flag set but server down gives LoginOkOffline. With the flag off, the same
            // call returns LoginOk and still sets the user id.
            Assert.Equal(LoginEnums.LoginOkOffline, Login.DirectLogin(true));
            Assert.Equal(LoginEnums.LoginOk, Login.DirectLogin(false));
            Assert.Equal(101, userVars.serverUserId);
        }

        [Fact]
        public void DirectLogin_UserGoneFromServer_LogsOut()
        {
            LogIn();
            // Removing the user on the server makes the next online direct login refuse it and
            // clear the stored user.
            Store.Users.Remove(Store.FindUser(101));

            Assert.Equal(LoginEnums.UnknownUser, Login.DirectLogin(true));
            Assert.Null(UserData.GetLoggedInUser());
        }
    }
}
