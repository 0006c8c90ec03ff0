/*
 * Sends device and app statistics to the server at most once per calendar day. The first
 * AppStatTable row's LastUpdated acts as the gate and is refreshed after posting.
 */
using System;
using System.Linq;
using SysaVia.Model;


namespace SysaVia.Data
{
    public static class AppStatData
    {
        public static void Upload(bool isAndroid, string OSVersion, string appVersion, string deviceModel)
        {
            AppStatTable appStat = DbContext.connection.Table<AppStatTable>().FirstOrDefault();

            // Only dates are compared, so a second call on the same day does nothing. For example,
            // a last update at 23:59 yesterday and a call at 00:01 today still uploads.
            if (appStat.LastUpdated.Date != DateTime.Now.Date)
            {
                AppStat stat = new AppStat()
                {
                    APPVersion = appVersion,
                    IsAndroid = isAndroid,
                    OSVersion = OSVersion,
                    Model = deviceModel,
                    UserId = UserData.ServerUserId()
                };
                API api = new API();
                api.Post<AppStat>("Statistics/UploadApp", stat);


                appStat.LastUpdated = DateTime.Now;
                Common.Update<AppStatTable>(appStat);
            }
        }

    }
}
