using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using SysaVia.Data;
using SysaVia.Droid.Activities.MainMenu;
using SysaVia.Droid.Helpers;
using SysaVia.Enums;

namespace SysaVia.Droid.Activities.Login
{
    /// <summary>
    /// The launcher. Opens the database, applies the schema updates and counts the launch for the
    /// rating prompt. A stored logged-in user goes straight on to MainMenuActivity; otherwise the
    /// user name and password form is shown. A home-screen shortcut's "shortcutCode" extra is
    /// handed on to MainMenuActivity, which opens the add screen it names.
    /// </summary>
    [Activity(Label = "@string/MainMenuTitle", Name = "no.qualeria.sysavia.LoginActivity", MainLauncher = true, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class LoginActivity : AppCompatActivity
    {
        private EditText username;
        private EditText password;
        private Button loginButton;
        private ProgressBar progressBar;
        private LinearLayout loginForm;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The database must be open and up to date before anything reads it.
            DbContext.SetSQLiteConnection();
            new DBUpdate().RunDBUpdates();
            RatingData.IncrementCounter();

            SetContentView(Resource.Layout.activity_login);

            username = FindViewById<EditText>(Resource.Id.loginUsername);
            password = FindViewById<EditText>(Resource.Id.loginPassword);
            loginButton = FindViewById<Button>(Resource.Id.loginButton);
            progressBar = FindViewById<ProgressBar>(Resource.Id.loginProgress);
            loginForm = FindViewById<LinearLayout>(Resource.Id.loginForm);

            loginButton.Click += LoginButton_Click;

            // After a logout the form is shown even if a user is still stored.
            if (!userVars.logout && UserData.GetDefaultUser() != null)
            {
                DirectLogin();
            }
        }

        /// <summary>
        /// The stored user is checked against the server when online (off the UI thread); the
        /// form stays hidden meanwhile and is shown only if the server no longer knows the user.
        /// </summary>
        private void DirectLogin()
        {
            bool online = IsOnline();
            loginForm.Visibility = ViewStates.Gone;
            progressBar.Visibility = ViewStates.Visible;

            Task.Run(() =>
            {
                LoginEnums result = LoginHelper.LoginHelper.DirectLogin(online);
                RunOnUiThread(() => HandleLoginResult(result, online));
            });
        }

        private void LoginButton_Click(object sender, EventArgs e)
        {
            string user = username.Text;
            string pass = password.Text;

            if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(pass))
            {
                ShowLoginMessage(LoginEnums.Empty);
                return;
            }

            bool online = IsOnline();
            loginButton.Enabled = false;
            progressBar.Visibility = ViewStates.Visible;

            // Login may wait up to 30 seconds for the server.
            Task.Run(() =>
            {
                LoginEnums result = LoginHelper.LoginHelper.Login(user, pass, online);
                RunOnUiThread(() => HandleLoginResult(result, online));
            });
        }

        private void HandleLoginResult(LoginEnums result, bool online)
        {
            progressBar.Visibility = ViewStates.Gone;
            loginButton.Enabled = true;

            if (result == LoginEnums.LoginOk || result == LoginEnums.LoginOkOffline)
            {
                // Without a connection the stored user is let in as it is, which is the same
                // offline mode as a server that did not answer.
                StartMainMenu(result == LoginEnums.LoginOkOffline || !online);
            }
            else
            {
                loginForm.Visibility = ViewStates.Visible;
                ShowLoginMessage(result);
            }
        }

        private void ShowLoginMessage(LoginEnums result)
        {
            int message;
            switch (result)
            {
                case LoginEnums.Empty:
                    message = Resource.String.login_empty;
                    break;
                case LoginEnums.IsAdmin:
                    message = Resource.String.login_is_admin;
                    break;
                case LoginEnums.NotSyncedFromBST:
                    message = Resource.String.login_not_synced;
                    break;
                case LoginEnums.NotActive:
                    message = Resource.String.login_not_active;
                    break;
                case LoginEnums.NeedsInternet:
                    message = Resource.String.login_needs_internet;
                    break;
                case LoginEnums.CantReachServer:
                    message = Resource.String.ApiServerNotAvailable;
                    break;
                default:
                    message = Resource.String.login_unknown_user;
                    break;
            }
            AlertHelper.OkAlert(this, GetString(message));
        }

        private void StartMainMenu(bool offline)
        {
            var intent = new Intent(this, typeof(MainMenuActivity));
            intent.PutExtra("loggedInOfflineMode", offline);
            intent.PutExtra("shortcutCode", Intent.GetIntExtra("shortcutCode", ShortcutCodes.DoNothing));
            StartActivity(intent);
            OverridePendingTransition(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
            Finish();
        }

        private bool IsOnline()
        {
            return new NetworkState().IsOnline(this, Context.ConnectivityService);
        }
    }
}
