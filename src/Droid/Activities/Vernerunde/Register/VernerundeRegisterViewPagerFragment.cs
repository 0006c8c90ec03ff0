/*
 * Builds the register screen's two-page pager and carries out the options menu's save and delete.
 * Both read the statics of VernerundeRegisterActivity (malId, EditVernerunde, list), and saving
 * also reads page 1's text fields and the settings' tempProjectId. Saving writes the round and
 * then its points, makes the chosen project the new default, and closes the activity with
 * Result.Ok. Deleting asks first, removes a stored round only when editing, and closes with
 * Result.Canceled. OnAttach must have run before either, because both set the result on
 * ownerActivity and finish it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Views;
using SysaVia.Data;
using SysaVia.Droid.Activities.Vernerunde.Register.Model;
using SysaVia.Model;

namespace SysaVia.Droid.Activities.Vernerunde.Register
{
    /// <summary>
    /// Body of VernerundeRegisterActivity: a ViewPager with page 1 (project and the round's text
    /// fields) and page 2 (the categories). Saves and deletes the round from its options menu.
    /// </summary>
    public class VernerundeRegisterViewPagerFragment : Fragment
    {
        VernerundeRegisterActivity ownerActivity;
        ViewPager viewPager;

        /// <summary>
        /// Kept so the save can read the text fields of page 1.
        /// </summary>
        VernerundeRegisterPage1Fragment page1 = new VernerundeRegisterPage1Fragment();

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            // The cast only succeeds inside VernerundeRegisterActivity. Save and delete need this
            // reference to set the result, finish and read closeAfterFinished.
            ownerActivity = (VernerundeRegisterActivity)context;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_vernerunde_register_viewpager, container, false);
            // Without this flag the activity never calls this fragment's OnCreateOptionsMenu or
            // OnOptionsItemSelected, so neither save nor delete could be reached.
            HasOptionsMenu = true;

            // The pages are fragments of this fragment, so they are handled by its child manager.
            viewPager = view.FindViewById<ViewPager>(Resource.Id.vernerunde_register_viewpager);
            // Page 2 gets this fragment as its owner. Page 1 is the field instance, so
            // SaveVernerunde reads the fields of the same object the adapter was given.
            viewPager.Adapter = new VernerundeRegisterPagerAdapter(ChildFragmentManager, page1, new VernerundeRegisterPage2Fragment(this));

            return view;
        }

        /// <summary>
        /// Called from the save menu item and from the save button of the activity's Back dialog.
        /// The round row is written before its points, because every point is stored with the
        /// round's VernerundeId.
        /// </summary>
        public void SaveVernerunde()
        {
            Settings settings = SettingsData.GetSettings();
            SysaVia.Model.Vernerunde vernerunde;

            // An edited round keeps its row, title and creation time; a new one gets the template's
            // title.
            if (VernerundeRegisterActivity.EditVernerunde)
            {
                vernerunde = VernerundeData.GetVernerunde(VernerundeRegisterActivity.malId);
            }
            else
            {
                vernerunde = new SysaVia.Model.Vernerunde
                {
                    Title = VernerundemalData.GetVernerundemalTitle(VernerundeRegisterActivity.malId),
                    Created = DateTime.Now
                };
            }

            // Company, user and project are set on every save, so an edited round takes the
            // current user and the project chosen on page 1.
            vernerunde.ServerCompanyId = UserData.ServerComapanyId();
            vernerunde.ServerUserId = UserData.ServerUserId();
            vernerunde.LocalProjectId = settings.tempProjectId;
            vernerunde.Number = page1.Number.Text;
            vernerunde.Area = page1.Area.Text;
            vernerunde.MeetingLeader = page1.Meetingleader.Text;
            vernerunde.Participants = page1.Participants.Text;
            vernerunde.Absents = page1.Absent.Text;
            vernerunde.Edited = DateTime.Now;
            // True when any point in any category is NonConfirmaty. For example, a category with
            // points Ok and NonConfirmaty gives true; all Ok, NotRelevant or NotSet gives false.
            vernerunde.HasAvvik = VernerundeRegisterActivity.list.Any(x => x.ChildDataItems.Any(y => y.CheckedState == State.NonConfirmaty));
            // Every save marks the round as changed since its last sync.
            vernerunde.IsInSync = false;

            // The points are written anew; an edited round's old points are removed first.
            if (VernerundeRegisterActivity.EditVernerunde)
            {
                Common.Update(vernerunde);
                // Without this delete, the new points from GetPunkter would be added alongside the
                // old ones.
                VernerundeData.DeletePunkterInVernerunde(vernerunde.VernerundeId);
            }
            else
            {
                Common.Insert(vernerunde);
            }
            // Runs after Insert, so for a new round the inserted row's id must already be set on
            // vernerunde here.
            Common.InsertAll(GetPunkter(vernerunde.VernerundeId));

            // The selected project also becomes the default for the next registration.
            settings.standardProjectId = settings.tempProjectId;
            Common.Update(settings);

            Intent resultIntent = new Intent();

            if (VernerundeRegisterActivity.EditVernerunde)
                resultIntent.PutExtra(ActivityResult.name, ActivityResult.Update);
            else
                resultIntent.PutExtra(ActivityResult.name, ActivityResult.Add);

            // The round list uses this id to find the added or updated round.
            resultIntent.PutExtra("id", vernerunde.VernerundeId);
            // Passes back the flag the activity read from its own intent under the same key.
            resultIntent.PutExtra("c", ownerActivity.closeAfterFinished);
            ownerActivity.SetResult(Android.App.Result.Ok, resultIntent);
            ownerActivity.Finish();
            ownerActivity.OverridePendingTransition(Resource.Animation.enter, Resource.Animation.lefttoright);
        }

        /// <summary>
        /// A category is stored as a point with CategoryMaster -1; NotSet stores all three flags
        /// false.
        /// </summary>
        private static List<VernerundePunkter> GetPunkter(int vernerundeId)
        {
            // Rows come out in list order, each category followed by its points. For example, two
            // categories with 3 and 2 points give 2 + 3 + 2 = 7 rows.
            List<VernerundePunkter> punkter = new List<VernerundePunkter>();

            foreach (CategoryItem category in VernerundeRegisterActivity.list)
            {
                punkter.Add(new VernerundePunkter
                {
                    VernerundeId = vernerundeId,
                    Title = category.Title,
                    CategoryMaster = -1,
                    Position = category.Position
                });

                foreach (CheckItem punkt in category.ChildDataItems)
                {
                    punkter.Add(new VernerundePunkter
                    {
                        VernerundeId = vernerundeId,
                        Title = punkt.Title,
                        CategoryMaster = punkt.CategoryMaster,
                        Position = punkt.Position,
                        Comment = punkt.Comment,
                        Ok = punkt.CheckedState == State.Ok,
                        NonConf = punkt.CheckedState == State.NonConfirmaty,
                        NotRelevant = punkt.CheckedState == State.NotRelevant
                    });
                }
            }
            return punkter;
        }

        /// <summary>
        /// DeleteVernerunde runs only on OK; cancel has no handler and leaves the screen as it is.
        /// </summary>
        private void DeleteVernerundeDialog()
        {
            AlertHelper.OkCancelDialog(ownerActivity, Resource.String.vernerunde_register_delete_title, Resource.String.vernerunde_register_delete_message,
                DeleteVernerunde, null);
        }

        /// <summary>
        /// The round list reads Update with Result.Canceled as a deleted round. A new round is not
        /// stored yet, so it is closed with id -1, which the list ignores.
        /// </summary>
        private void DeleteVernerunde(object sender, EventArgs e)
        {
            int vernerundeId = -1;
            Intent resultIntent = new Intent();

            if (VernerundeRegisterActivity.EditVernerunde)
            {
                vernerundeId = VernerundeRegisterActivity.malId;
                // When editing, malId is the round's VernerundeId, so this removes the stored
                // round.
                VernerundeData.DeleteVernerunde(vernerundeId);
                resultIntent.PutExtra(ActivityResult.name, ActivityResult.Update);
            }
            else
            {
                resultIntent.PutExtra(ActivityResult.name, ActivityResult.DoNothing);
            }

            resultIntent.PutExtra("id", vernerundeId);
            resultIntent.PutExtra("c", ownerActivity.closeAfterFinished);
            // Both a deleted round and a discarded new one return Canceled; ActivityResult and the
            // id tell them apart.
            ownerActivity.SetResult(Android.App.Result.Canceled, resultIntent);
            ownerActivity.Finish();
            ownerActivity.OverridePendingTransition(Resource.Animation.enter, Resource.Animation.lefttoright);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Item ids other than these two only reach the base call.
            switch (item.ItemId)
            {
                case Resource.Id.menu_vernerunde_register_save:
                    SaveVernerunde();
                    break;
                case Resource.Id.menu_vernerunde_register_delete:
                    DeleteVernerundeDialog();
                    break;
            }
            // Runs after either action, including after SaveVernerunde has already finished the
            // activity.
            return base.OnOptionsItemSelected(item);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.vernerunde_register_menu, menu);
            base.OnCreateOptionsMenu(menu, inflater);
        }

        /// <summary>
        /// Page 1 and page 2, in that order.
        /// </summary>
        class VernerundeRegisterPagerAdapter : FragmentPagerAdapter
        {
            readonly Fragment[] pages;

            /// <summary>
            /// params keeps the pages in the order given, so position 0 is page 1.
            /// </summary>
            public VernerundeRegisterPagerAdapter(FragmentManager fragmentManager, params Fragment[] _pages) : base(fragmentManager)
            {
                pages = _pages;
            }

            public override int Count
            {
                get
                {
                    // Two pages, as passed in OnCreateView.
                    return pages.Length;
                }
            }

            public override Fragment GetItem(int position)
            {
                return pages[position];
            }
        }
    }
}
