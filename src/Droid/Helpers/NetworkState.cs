/*
 * Checks connectivity through the system ConnectivityManager, and checks whether the server
 * accepts a login. ConnectedToInternet and IsOnline compute the same result, and IsNotConnected is
 * its negation.
 */
using Android.Net;
using SysaVia.Data;

namespace SysaVia.Droid.Helpers
{
    public class NetworkState
    {
        public bool ConnectedToInternet(Android.Content.Context owner, string ConnectivityService)
        {
            ConnectivityManager connectivityManager = (ConnectivityManager)owner.GetSystemService(ConnectivityService);
            NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo;
            // False both when there is no active network and when the active one is not connected.
            return (activeConnection != null) && activeConnection.IsConnected;
        }

        public bool IsOnline(Android.Content.Context owner, string ConnectivityService)
        {
            ConnectivityManager connectivityManager = (ConnectivityManager)owner.GetSystemService(ConnectivityService);
            NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo;
            return (activeConnection != null) && activeConnection.IsConnected;
        }

        public bool IsNotConnected(Android.Content.Context owner, string ConnectivityService)
        {
            return !IsOnline(owner, ConnectivityService);
        }

        public bool IsAPIUp()
        {
            Model.Users user = UserData.GetLoggedInUser();
            API api = new API();
            // Logs in with the stored username and password of the logged-in user; any non-null
            // result counts as the API being up.
            return api.DirectLogin(user.Username, user.Password, 5000) != null;
        }
    }
}
