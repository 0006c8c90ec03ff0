/*
 * Decides the outcome of a login attempt and keeps the local user table and the session ids in
 * userVars in step with it. DirectLogin resumes with the stored default user and, when online,
 * re-checks its stored credentials with the server, while Login checks typed credentials against
 * the local users first and then against the server. A null server reply leads to an offline or
 * unreachable result, and a positive ServerUserId means success. Every success path sets
 * userVars.serverUserId and serverComapanyId before returning.
 */
using System;
using SysaVia.Data;
using SysaVia.Enums;
using SysaVia.Model;

namespace SysaVia.LoginHelper
{
    public static class LoginHelper
    {
        /// <summary>
        /// Without a stored default user, the users are logged out and UnknownUser is returned.
        /// </summary>
        public static LoginEnums DirectLogin(bool has_internet)
        {
            var user = UserData.GetDefaultUser();
            if (user != null)
            {
                // The ids are set up front, so the offline result on a null server reply keeps the
                // stored user's ids.
                userVars.serverUserId = user.ServerUserId;
                userVars.serverComapanyId = user.ServerCompanyId;
                if (has_internet)
                {
                    var api = new API();
                    // Sends the Username and Password in the form they are held locally, with a
                    // timeout of 10000.
                    var new_user = api.DirectLogin(user.Username, user.Password, 10000);
                    if (new_user == null)
                        return LoginEnums.LoginOkOffline;
                    // Any ServerUserId of 0 or below counts as a rejection, which logs out all
                    // local users.
                    if (new_user.ServerUserId > 0)
                    {
                        UserData.UpdateUsers(user, new_user);
                        userVars.serverUserId = user.ServerUserId;
                        userVars.serverComapanyId = user.ServerCompanyId;
                        return LoginEnums.LoginOk;
                    }
                    else
                    {
                        UserData.LogOutUsers();
                        return LoginEnums.UnknownUser;
                    }
                }
                else
                {
                    userVars.serverUserId = user.ServerUserId;
                    userVars.serverComapanyId = user.ServerCompanyId;
                    return LoginEnums.LoginOk;
                }
            }
            UserData.LogOutUsers();
            return LoginEnums.UnknownUser;
        }

        public static LoginEnums Login(String username, String password, bool has_internet)
        {
            // A blank username or password is rejected before any local user is touched.
            if (String.IsNullOrEmpty(username) || String.IsNullOrEmpty(password))
            {
                return LoginEnums.UnknownUser;
            }

            var user = UserData.GetUser(username, password);
            // LogOutUsers runs before the outcome is known, so it also applies on every rejected
            // or failed attempt below.
            UserData.LogOutUsers();
            if (user != null)
            {
                // A known local user still needs the server, so without internet the result is
                // NeedsInternet.
                if (has_internet)
                {
                    var api = new API();
                    var new_user = api.LoginNonAsync(user.Username, user.Password, 30000);
                    if (new_user == null)
                    {
                        // With no server reply, the local record is passed as both arguments and
                        // the session continues offline.
                        UserData.UpdateUsers(user, user);
                        userVars.serverUserId = user.ServerUserId;
                        userVars.serverComapanyId = user.ServerCompanyId;
                        return LoginEnums.LoginOkOffline;
                    }
                    if (new_user.ServerUserId > 0)
                    {
                        // LoggedIn is set on the local record before UpdateUsers(user, new_user)
                        // runs.
                        user.LoggedIn = true;
                        UserData.UpdateUsers(user, new_user);
                        userVars.serverUserId = user.ServerUserId;
                        userVars.serverComapanyId = user.ServerCompanyId;
                        return LoginEnums.LoginOk;
                    }
                    else if (new_user.ServerUserId == -2)
                    {
                        return LoginEnums.NotSyncedFromBST;
                    }
                    else if (new_user.ServerUserId == -3)
                    {
                        return LoginEnums.NotActive;
                    }
                    // Any other non-positive id, for example 0 or -1, gives UnknownUser.
                    return LoginEnums.UnknownUser;
                }
                else
                {
                    return LoginEnums.NeedsInternet;
                }
            }
            else
            {
                if (has_internet)
                {
                    var api = new API();
                    // The typed credentials go through Security.Encrypt before sending, the same
                    // form in which they are stored below on success.
                    var new_user = api.LoginNonAsync(Security.Encrypt(username), Security.Encrypt(password), 30000);
                    if (new_user == null)
                        return LoginEnums.CantReachServer;

                    if (new_user.ServerUserId > 0)
                    {
                        // Company admins get IsAdmin, and nothing is stored locally.
                        if(new_user.IsCompanyAdmin)
                        {
                            return LoginEnums.IsAdmin;
                        }
                        // Local users are cleared so that only the new user remains in the table.
                        UserData.DeleteAllUsers();

                        new_user.Username = Security.Encrypt(username);
                        new_user.Password = Security.Encrypt(password);
                        new_user.LoggedIn = true;
                        Common.Insert(new_user);
                        // Default settings are created for the new ServerUserId at the same point
                        // the user row is inserted.
                        SettingsData.InsertDefaultSettings(new_user.ServerUserId);
                        userVars.serverUserId = new_user.ServerUserId;
                        userVars.serverComapanyId = new_user.ServerCompanyId;
                        return LoginEnums.LoginOk;
                    }
                    else if (new_user.ServerUserId == -2)
                    {
                        return LoginEnums.NotSyncedFromBST;
                    }
                    else if (new_user.ServerUserId == -3)
                    {
                        return LoginEnums.NotActive;
                    }
                    return LoginEnums.UnknownUser;
                }
                else
                {
                    return LoginEnums.NeedsInternet;
                }
            }

        }
    }
}
