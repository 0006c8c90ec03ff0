/*
 * Wraps access to the local Users table: login lookup by encrypted credentials, finding the
 * logged-in user, logging out or deleting everyone, and copying server fields onto a local user.
 * Server user and company ids come from userVars rather than the table.
 */
using System.Collections.Generic;
using System.Linq;
using SysaVia.Data;
using SysaVia.Model;

namespace SysaVia.Data
{
    public static class UserData
    {
        public static int UserCount()
        {
            return DbContext.connection.Table<Users>().ToList().Count;
        }
        public static Users GetUser(string username, string password)
        {
            // Inputs are encrypted before the query, so rows match only when the stored Username
            // and Password hold the encrypted form.
            username = Security.Encrypt(username);
            password = Security.Encrypt(password);
            Users user = DbContext.connection.Table<Users>().Where(u => u.Username == username && u.Password == password).FirstOrDefault();
            if (user != null)
            {
                return user;
            }
            else
            {
                return null;
            }
        }
        public static Users GetLoggedInUser()
        {
            return DbContext.connection.Table<Users>().FirstOrDefault(x => x.LoggedIn);
        }
        public static Users GetDefaultUser()
        {
            // Same query as GetLoggedInUser: the first row with LoggedIn set.
            return DbContext.connection.Table<Users>().FirstOrDefault(x => x.LoggedIn);
        }
        public static List<Users> GetUsers()
        {
            return DbContext.connection.Table<Users>().ToList();
        }

        public static void LogOutUsers()
        {
            // With no WHERE clause this clears the flag on every row, so afterward no user is
            // logged in.
            DbContext.connection.Execute("UPDATE Users SET LoggedIn = 0 ");
        }
        public static void DeleteAllUsers()
        {
            DbContext.connection.DeleteAll<Users>();
        }
        public static int ServerUserId()
        {
            return userVars.serverUserId;
        }

        public static int ServerComapanyId()
        {
            return userVars.serverComapanyId;
        }
        /// <summary>
        /// Copies permissions and name from the server copy, marks the local user logged in and
        /// saves it. Local credentials are left untouched.
        /// </summary>
        public static void UpdateUsers(Users localUser, Users APIUser)
        {
            localUser.CanRegisterChecklists = APIUser.CanRegisterChecklists;
            localUser.CanRegisterHours = APIUser.CanRegisterHours;
            localUser.CanRegisterHSE = APIUser.CanRegisterHSE;
            localUser.IsCompanyAdmin = APIUser.IsCompanyAdmin;
            localUser.Name = APIUser.Name;
            localUser.LoggedIn = true;
            Common.Update<Users>(localUser);
        }
    }

}
