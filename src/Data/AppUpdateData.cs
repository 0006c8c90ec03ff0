/*
 * Gets the current Android and iOS version numbers through API. It keeps one local AppUpdate
 * record per platform, storing the version the user was last asked about; HasAskedUser checks that
 * record and Update overwrites or creates it.
 */
using System.Linq;
using SysaVia.Model;

namespace SysaVia.Data
{
    public class AppUpdateData
    {
        public static int GetAndroidVersion()
        {
            API api = new API();
            return api.GetAndroidVersion();
        }

        public static int GetIOSVersion()
        {
            API api = new API();
            return api.GetIOSVersion();
        }

        public static bool HasAskedUser(int serverVersion, bool isAndroid)
        {
            // True only when a stored row for this platform holds exactly this version.
            return DbContext.connection.Table<AppUpdate>().Any(x => x.AppVersion == serverVersion && x.IsAndroid == isAndroid);
        }

        public static void Update(int appVersion, bool isAndroid)
        {
            // Only the first row for the platform is changed, so writing only through this method
            // leaves one row per platform.
            var appUpdate = DbContext.connection.Table<AppUpdate>().FirstOrDefault(x => x.IsAndroid == isAndroid);

            if (appUpdate != null)
            {
                appUpdate.AppVersion = appVersion;
                Common.Update(appUpdate);
            }
            else
            {
                appUpdate = new AppUpdate();
                appUpdate.AppVersion = appVersion;
                appUpdate.IsAndroid = isAndroid;
                Common.Insert(appUpdate);
            }
        }
    }
}
