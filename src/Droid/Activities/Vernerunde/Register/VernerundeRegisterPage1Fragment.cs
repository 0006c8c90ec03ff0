/*
 * Runs the first page of the register flow. It fills five text fields from a stored record in edit
 * mode and offers a project picker whose choice is kept in the settings field tempProjectId.
 * OnViewCreated looks up the views, fills the fields, builds the local project list and, when
 * online, starts a background project sync. The sync callbacks run in a chain, ShouldSyncProjects
 * → DoneCheckingProjects → PerformSyncProjects → DoneSyncProjects, and the last one rebuilds the
 * list through PopulateProjects. The picker dialog relies on the two parallel lists projects and
 * projectnames staying in the same order.
 */
using Android.Content;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Android.Net;
using SysaVia.Data;
using SysaVia.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Support.V7.Widget;

namespace SysaVia.Droid.Activities.Vernerunde.Register
{
    public class VernerundeRegisterPage1Fragment : Fragment
    {
        #region Controls

        LinearLayout SelectProject;
        TextView ProjectName;

        public AppCompatEditText Number;
        public AppCompatEditText Area;
        public AppCompatEditText Meetingleader;
        public AppCompatEditText Participants;
        public AppCompatEditText Absent;

        private ProgressBar projectProgress;

        #endregion

        #region Events

        /// <summary>
        /// Only inflates the layout; attachToRoot is false because the fragment manager adds the
        /// returned view to the container itself.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.layout_vernerunderegister_page1, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // SetControls must run first, because every later step reads the view fields it
            // assigns; SetEvents comes last, after PopulateProjects has filled the lists the click
            // handler indexes.
            SetControls(view);
            PopulateTextfields();
            PopulateProjects();
            SyncProjects();
            SetEvents();
        }

        private void SetControls(View view)
        {
            SelectProject = view.FindViewById<LinearLayout>(Resource.Id.vernerunde_register_page1_select_project);
            projectProgress = view.FindViewById<ProgressBar>(Resource.Id.projectProgress);
            ProjectName = view.FindViewById<TextView>(Resource.Id.vernerunde_register_page1_project_name);
            Number = view.FindViewById<AppCompatEditText>(Resource.Id.vernerunde_register_page1_number);
            Area = view.FindViewById<AppCompatEditText>(Resource.Id.vernerunde_register_page1_area);
            Meetingleader = view.FindViewById<AppCompatEditText>(Resource.Id.vernerunde_register_page1_meetingleader);
            Participants = view.FindViewById<AppCompatEditText>(Resource.Id.vernerunde_register_page1_participants);
            Absent = view.FindViewById<AppCompatEditText>(Resource.Id.vernerunde_register_page1_absent);
        }

        private void SetEvents()
        {
            SelectProject.Click += (object sender, EventArgs e) =>
            {
                SelectProjectClick();
            };
        }

        private void PopulateTextfields()
        {
            // A new record leaves the fields empty; in edit mode the record is looked up by the
            // activity's static malId, so that id must already be set when this view is created.
            if (VernerundeRegisterActivity.EditVernerunde == true)
            {
                SysaVia.Model.Vernerunde vernerunde = VernerundeData.GetVernerunde(VernerundeRegisterActivity.malId);

                Absent.Text = vernerunde.Absents;
                Area.Text = vernerunde.Area;
                Meetingleader.Text = vernerunde.MeetingLeader;
                Number.Text = vernerunde.Number;
                Participants.Text = vernerunde.Participants;
            }
        }

        #endregion

        #region Project

        /// <summary>
        /// Both lists are filled in one loop in the same order, so index i in the dialog's names is
        /// the project at index i here.
        /// </summary>
        private List<Projects> projects = new List<Projects>();
        private List<string> projectnames = new List<string>();

        private void PopulateProjects()
        {
            Settings appSettings = SettingsData.GetSettings();

            // The value -1 is treated as no project chosen yet.
            int currentProjectId = appSettings.tempProjectId;

            projects = ProjectData.GetSyncedProjects();

            projectnames.Clear();
            foreach (Projects p in projects)
            {
                projectnames.Add(p.Name);
            }

            // Defaults to the first project and persists it, so the Find below and later clicks
            // see a real id; for example tempProjectId -1 with projects [A(7), B(9)] stores 7 and
            // shows A's name.
            if (currentProjectId == -1 && projects.Count > 0)
            {
                appSettings.tempProjectId = projects[0].LocalProjectId;
                Common.Update(appSettings);
            }

            // With no synced projects the row shows a placeholder text and is marked non-clickable
            // and non-focusable; a later DoneSyncProjects refresh turns both back on once projects
            // exist.
            if (projects.Count == 0)
            {
                ProjectName.Text = this.Resources.GetString(Resource.String.vernerunde_no_projects_found);
                SelectProject.Clickable = false;
                SelectProject.Focusable = false;
            }
            else
            {
                Projects currentProject = projects.Find(x => x.LocalProjectId == appSettings.tempProjectId);

                // If the stored id is not among the synced projects, the name text is left as it
                // was.
                if (currentProject != null)
                {
                    ProjectName.Text = currentProject.Name;
                }

                SelectProject.Clickable = true;
                SelectProject.Focusable = true;
            }
        }

        private bool IsOnline()
        {
            // Reports online only when an active network exists and is connected; no active
            // network gives false.
            ConnectivityManager cm = (ConnectivityManager)Activity.GetSystemService(Android.Content.Context.ConnectivityService);
            NetworkInfo activeNetwork = cm.ActiveNetworkInfo;
            return activeNetwork != null && activeNetwork.IsConnected;
        }

        private void SyncProjects()
        {
            // Offline, the page keeps the locally stored project list and the progress bar stays
            // hidden.
            if (IsOnline())
            {
                SyncHelper syncHelper = new SyncHelper();
                // The check result arrives through this callback rather than a return value.
                syncHelper.ShouldSyncProjectsCallback += DoneCheckingProjects;
                syncHelper.ShouldSyncProjects();
            }
        }

        /// <summary>
        /// Called by SyncHelper, possibly off the UI thread, so view changes go through
        /// RunOnUiThread; once the page is left (Activity is null) they are skipped, but the
        /// projects are still synced.
        /// </summary>
        private void DoneCheckingProjects(bool sync)
        {
            if (sync == true)
            {
                Activity?.RunOnUiThread(() =>
                {
                    projectProgress.Visibility = ViewStates.Visible;
                });
                PerformSyncProjects();
            }
        }

        private void PerformSyncProjects()
        {
            SyncHelper syncHelper = new SyncHelper();
            syncHelper.SyncProjectsCallback += DoneSyncProjects;
            // Completion is reported through SyncProjectsCallback, which leads to
            // DoneSyncProjects.
            syncHelper.SyncProjects2();
        }

        /// <summary>
        /// The refreshed list is shown on the UI thread, and hiding the progress bar there keeps it
        /// in step with the new names; nothing is shown once the page is left.
        /// </summary>
        private void DoneSyncProjects()
        {
            Activity?.RunOnUiThread(() =>
            {
                projectProgress.Visibility = ViewStates.Gone;
                PopulateProjects();
            });
        }

        public void SelectProjectClick()
        {
            // The id is read fresh from settings, so it reflects any earlier choice made in the
            // dialog.
            int currentProjectId = SettingsData.GetSettings().tempProjectId;

            int currentProjectIndex = -1;

            // FindIndex yields -1 when the stored id is not in the list, and -1 as the checked
            // item opens the dialog with no row pre-selected.
            currentProjectIndex = projects.FindIndex(x => x.LocalProjectId == currentProjectId);
            SingleChoiceItemList(projectnames.ToArray(), Resource.String.vernerunde_select_project_title, currentProjectIndex);
        }

        private void SingleChoiceItemList(string[] items, int title, int itemSelectedBefore)
        {
            AlertDialog.Builder alertDialogBuilder = new AlertDialog.Builder(Activity, Resource.Style.AlertDialogTheme);

            // e.Which is the tapped row; it indexes projects directly because items came from
            // projectnames in the same order.
            alertDialogBuilder.SetSingleChoiceItems(items, itemSelectedBefore, delegate (object alertDialog, DialogClickEventArgs e)
            {
                Settings appSettings = SettingsData.GetSettings();

                // The choice is saved before the dialog closes, so the next SelectProjectClick
                // pre-selects it.
                appSettings.tempProjectId = projects[e.Which].LocalProjectId;
                Common.Update(appSettings);

                ProjectName.Text = items[e.Which];

                ((AlertDialog)alertDialog).Dismiss();
            }).SetTitle(title).SetCancelable(true).SetNegativeButton(Resource.String.vardagsriskanalys_cancel, delegate (object e, DialogClickEventArgs f) { });


            // Show is run on the UI thread through the hosting activity, reached here from a click
            // on this page's own view.
            Activity.RunOnUiThread(() =>
            {
                alertDialogBuilder.Show();
            });
        }

        #endregion
    }
}
