/*
 * Shows a localized about page in a web view hosted by the main menu activity, and serves two
 * options menu items: one opens a web page in a browser, the other composes a support mail. The
 * mail path first asks whether to attach a copy of the local database. Accepting goes through a
 * storage permission check on API 23 and up, and when the permission has to be requested,
 * OnRequestPermissionsResult continues the send. The owner activity is captured in OnAttach and is
 * used afterwards for the toolbar, progress bar, non-synced indicator, version number and backup
 * folder.
 */
using System;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Content;
using Android.Webkit;
using Android.Widget;
using Android.Views;
using SysaVia.Data;
using SysaVia.Droid.Helpers;
using SysaVia.Model;

namespace SysaVia.Droid.Fragments
{
    public class AboutFragment : Android.Support.V4.App.Fragment
    {
        WebView webView;
        /// <summary>
        /// The host activity, set in OnAttach; later lifecycle methods and the mail code read it
        /// without a null check, so they rely on OnAttach having run first.
        /// </summary>
        Activities.MainMenu.MainMenuActivity ownerActivity;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);

            // The cast throws InvalidCastException for any other host type, so this fragment can
            // only be attached to MainMenuActivity.
            ownerActivity = (Activities.MainMenu.MainMenuActivity)context;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_about, container, false);

            // Needed so Android calls OnCreateOptionsMenu and OnOptionsItemSelected for this
            // fragment.
            HasOptionsMenu = true;
            ownerActivity.SetToolbarTitle(Resources.GetString(Resource.String.about));
            ownerActivity.SetProgressbarVisibility(global::Android.Views.ViewStates.Gone);
            ownerActivity.SetNonSyncedItemsVisibility(global::Android.Views.ViewStates.Gone);

            webView = view.FindViewById<WebView>(Resource.Id.AboutWebWiev);
            // JavaScript is enabled for the local HTML assets that LoadLocalContent loads.
            webView.Settings.JavaScriptEnabled = true;
            webView.ScrollBarStyle = ScrollbarStyles.InsideOverlay;

            // The back button is looked up in the host activity's layout, not in this fragment's
            // view.
            Activity.FindViewById<TextView>(Resource.Id.backbutton).Visibility = ViewStates.Visible;
            LoadLocalContent();
            return view;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.about_menu, menu);

            ownerActivity.SetProgressbarVisibility(global::Android.Views.ViewStates.Gone);
            ownerActivity.SetNonSyncedItemsVisibility(global::Android.Views.ViewStates.Gone);

            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if(item.ItemId == Resource.Id.about_menu_contact_support)
            {
                // OK leads to HandleYesClicked, which sends the mail with the database attached;
                // Cancel still sends the mail, only without the attachment.
                AlertHelper.OkCancelDialog(Activity, GetString(Resource.String.send_db_title), GetString(Resource.String.mail_support_included_db_message), HandleYesClicked, (sender, e) => { SendEmailToSupport(false); });
                
            }

            else if(item.ItemId == Resource.Id.about_menu_visit_qualeria_no)
            {
                // An ActionView intent on an https URI hands the link to whichever browser the
                // device resolves.
                var uri = global::Android.Net.Uri.Parse("https://www.vendor.example");
                var intent = new Intent(Intent.ActionView, uri);
                StartActivity(intent);
            }

            // Both handled items still fall through to the base implementation, whose result is
            // returned.
            return base.OnOptionsItemSelected(item);
        }

        

        /// <summary>
        /// Builds the support mail and starts a mail app with it. The body holds the support text,
        /// the Android release, the app version, and the logged-in user's customer number, server
        /// user id and server company id, with GetLoggedInUser called once for each field. With
        /// db_backup true, the local database file is copied and attached; otherwise the intent is
        /// typed as a plain mail message.
        /// </summary>
        private void SendEmailToSupport(bool db_backup)
        {
            string mail_text = Resources.GetString(Resource.String.mail_support_message) + "\n";
            mail_text += "Android-versjon: " + global::Android.OS.Build.VERSION.Release + "\n";
            mail_text += "App-versjon: " + GetVersionNumber() + "\n";
            mail_text += "Kundenr: " + UserData.GetLoggedInUser().CustomerNr + "\n";
            mail_text += "ServerBrukerID: " + UserData.GetLoggedInUser().ServerUserId + "\n";
            mail_text += "ServerBedriftID: " + UserData.GetLoggedInUser().ServerCompanyId + "\n\n";
            mail_text += Resources.GetString(Resource.String.add_infromation_message) + "\n\n";
            Intent mailIntent = new Intent(Intent.ActionSend);
            mailIntent.PutExtra(Intent.ExtraEmail, new string[] { "support@vendor.example" });
            mailIntent.PutExtra(Intent.ExtraBcc, new string[] { "developer@vendor.example" });
            mailIntent.PutExtra(Intent.ExtraSubject, "Problem med SysaVia app");
            mailIntent.PutExtra(Intent.ExtraText, mail_text);
            if (db_backup)
            {
                // The receiving mail app needs these grants to open the content URI placed in
                // ExtraStream below.
                mailIntent.AddFlags(ActivityFlags.GrantReadUriPermission);
                mailIntent.AddFlags(ActivityFlags.GrantWriteUriPermission);
                mailIntent.SetType("application/octet-stream");
                // The database is copied under a fixed name to the app's own Pictures folder, not
                // the shared one, so the mail app reads it only through the FileProvider.
                string _dbName = "BSPDA.db3";
                string dbFilePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), _dbName);

                string filename = "sikkerhetskopi.db3";

                string externalStoragePictures = ownerActivity.GetExternalFilesDir(global::Android.OS.Environment.DirectoryPictures).AbsolutePath;
                Java.IO.File directory = new Java.IO.File(externalStoragePictures);
                directory.Mkdirs();
                Java.IO.File backupFile = new Java.IO.File(directory, filename);
                // File.Delete does nothing when the file is missing; it removes an earlier copy so
                // that Copy, which throws on an existing target, can write a new one.
                System.IO.File.Delete(backupFile.Path);
                System.IO.File.Copy(dbFilePath, backupFile.Path);

                // The authority must match a FileProvider declared in the app manifest, or
                // GetUriForFile throws.
                Android.Net.Uri fileAttachment = FileProvider.GetUriForFile(ownerActivity, "no.qualeria.sysavia.fileprovider", backupFile);
                mailIntent.PutExtra(Intent.ExtraStream, fileAttachment);
            }
            else
            {
                // This MIME type limits the chooser to apps that handle mail messages.
                mailIntent.SetType("message/rfc822");
            }
            // StartActivity throws ActivityNotFoundException when no installed app accepts the
            // intent; the catch turns that into an alert.
            try
            {
                StartActivity(mailIntent);
            }
            catch (Exception)
            {
                AlertHelper.OkAlert(Activity, Resources.GetString(Resource.String.no_mail_app_header), Resources.GetString(Resource.String.no_mail_app_text));
            }

        }

        private void LoadLocalContent()
        {
            // "no", "nb" and "nn" are the Norwegian language codes; every other language gets the
            // English page.
            string lang = Java.Util.Locale.Default.Language;
            if(lang == "no" || lang == "nb" || lang == "nn")
            {
                webView.LoadUrl("file:///android_asset/about.html");
            }
            else
            {
                webView.LoadUrl("file:///android_asset/about_en.html");
            }
        }

        /// <summary>
        /// Confirm handler of the attach-database dialog. It sends with the attachment at once
        /// unless the storage permission still has to be requested, in which case
        /// OnRequestPermissionsResult continues.
        /// </summary>
        void HandleYesClicked(object sender, DialogClickEventArgs e)
        {
            if(Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                // From API 23 the storage write permission is asked for at run time before the
                // copy is written.
                if (ContextCompat.CheckSelfPermission(ownerActivity, Android.Manifest.Permission.WriteExternalStorage) == Android.Content.PM.Permission.Denied)
                {
                    RequestPermissions(new string[] { Android.Manifest.Permission.WriteExternalStorage }, RequestCode.WriteExternalStorage);
                }
                else
                {
                    SendEmailToSupport(true);
                }
            }
            else
            {
                SendEmailToSupport(true);
            }
            
            
        }

        /// <summary>
        /// The request code is not checked: any result whose first entry is granted sends the mail
        /// with the database. A denial or an empty result sends nothing.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            if(grantResults.Length > 0 && grantResults[0] == Android.Content.PM.Permission.Granted)
            {
                SendEmailToSupport(true);
            }
        }

        private string GetVersionNumber()
        {
            // Joins the version name and the version code; for example, name "2.1" and code 14
            // give "2.1.14".
            return ownerActivity.ApplicationContext.PackageManager.GetPackageInfo(ownerActivity.ApplicationContext.PackageName, 0).VersionName + "." + ownerActivity.ApplicationContext.PackageManager.GetPackageInfo(ownerActivity.ApplicationContext.PackageName, 0).VersionCode;
        }
    }
}
