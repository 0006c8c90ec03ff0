using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using SysaVia.Data;
using SysaVia.Droid.Activities.Vernerunde.Register.Model;
using SysaVia.Model;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace SysaVia.Droid.Activities.Vernerunde.Register
{
    /* 
     * This Activity is used both for registering a new safety round and for editing a stored one.
     * 
     * For a new round malId is the template's ServerVernerundemalId, for an edited round it is
     * the round's VernerundeId:
     * VernerundeRegisterActivity.malId = templateIdOrRoundId;
     * VernerundeRegisterActivity.EditVernerunde = false/true;
     * 
     * The result intent carries "id" (the round's VernerundeId, -1 when nothing was stored) and
     * ActivityResult.name. A saved round comes back with Result.Ok, a deleted or discarded one with
     * Result.Canceled.
     */
    [Activity(Label = "@string/vernerunde_register_new", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class VernerundeRegisterActivity : AppCompatActivity
    {
        /// <summary>
        /// Both statics must be set by the caller before starting this activity.
        /// </summary>
        public static int malId;
        public static bool EditVernerunde;

        /// <summary>
        /// The checklist the pages show and change, one item per category. It is built in OnCreate
        /// from the template, or from the stored round when editing.
        /// </summary>
        public static List<CategoryItem> list = new List<CategoryItem>();

        private Toolbar toolbar;
        public bool closeAfterFinished;

        VernerundeRegisterViewPagerFragment viewPagerFragment = new VernerundeRegisterViewPagerFragment();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The layout is set before base.OnCreate so the toolbar and fragment frame exist when
            // they are looked up below.
            SetContentView(Resource.Layout.activity_vernerunde_register);
            base.OnCreate(savedInstanceState);

            closeAfterFinished = Intent.GetBooleanExtra("c", false);

            SetupToolbar();
            SetTempSettingsID();
            // The pages read the list while they are created, so it is built before they are added.
            InitList();

            // A recreated activity gets its fragment back from the saved state; that one is used
            // rather than adding a second.
            if (savedInstanceState == null)
                SupportFragmentManager.BeginTransaction().Add(Resource.Id.vernerunde_register_frame, viewPagerFragment).Commit();
            else
                viewPagerFragment = (VernerundeRegisterViewPagerFragment)SupportFragmentManager.FindFragmentById(Resource.Id.vernerunde_register_frame);
            Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);
        }

        private void SetupToolbar()
        {
            toolbar = FindViewById<Toolbar>(Resource.Id.vernerunde_register_toolbar);
            SetSupportActionBar(toolbar);

            toolbar.SetTitleTextColor((int)Color.White);

            if (EditVernerunde)
                Title = GetString(Resource.String.vernerunde_register_edit);
        }

        /// <summary>
        /// Page 1 shows and changes the settings' temp project. An edited round starts with its own
        /// project, a new one with the standard project; -1 lets page 1 take the first synced one.
        /// </summary>
        private void SetTempSettingsID()
        {
            Settings settings = SettingsData.GetSettings();

            if (EditVernerunde)
                settings.tempProjectId = VernerundeData.GetVernerunde(malId).LocalProjectId;
            else
                settings.tempProjectId = settings.standardProjectId;

            Common.Update(settings);
        }

        /// <summary>
        /// Categories are the points whose CategoryMaster is -1; their points name the category's
        /// Position as CategoryMaster.
        /// </summary>
        private void InitList()
        {
            list = new List<CategoryItem>();

            if (EditVernerunde)
            {
                foreach (VernerundePunkter master in VernerundeData.GetMasterPunkter(malId))
                {
                    CategoryItem category = new CategoryItem { Title = master.Title, Position = master.Position };

                    foreach (VernerundePunkter punkt in VernerundeData.GetChildPunkter(malId, master.Position))
                    {
                        category.ChildDataItems.Add(new CheckItem
                        {
                            Title = punkt.Title,
                            Position = punkt.Position,
                            CategoryMaster = punkt.CategoryMaster,
                            CheckedState = GetState(punkt),
                            Comment = punkt.Comment
                        });
                    }
                    list.Add(category);
                }
            }
            else
            {
                foreach (VernerundemalPunkter master in VernerundemalData.GetMasterPunkter(malId))
                {
                    CategoryItem category = new CategoryItem { Title = master.Name, Position = master.Position };

                    foreach (VernerundemalPunkter punkt in VernerundemalData.GetChildPunkter(malId, master.Position))
                    {
                        category.ChildDataItems.Add(new CheckItem
                        {
                            Title = punkt.Name,
                            Position = punkt.Position,
                            CategoryMaster = punkt.CategoryMaster
                        });
                    }
                    list.Add(category);
                }
            }
        }

        private static State GetState(VernerundePunkter punkt)
        {
            if (punkt.Ok)
                return State.Ok;
            if (punkt.NonConf)
                return State.NonConfirmaty;
            if (punkt.NotRelevant)
                return State.NotRelevant;
            return State.NotSet;
        }

        public override void OnBackPressed()
        {
            // Back first closes an open category (page 3); otherwise it asks whether to save or
            // discard the round.
            Android.Support.V4.App.Fragment fragment = SupportFragmentManager.FindFragmentByTag("page3");

            if (fragment != null && fragment.IsVisible)
            {
                base.OnBackPressed();
            }
            else
            {
                AlertHelper.SaveDiscardDialog(this, GetString(Resource.String.AlertDialog_SaveChanges),
                    (sender, e) =>
                    {
                        viewPagerFragment.SaveVernerunde();
                    },
                    (sender, e) =>
                    {
                        OkClick();
                    });
            }
        }

        /// <summary>
        /// Closes with no change. Nothing is stored before a save, so there is nothing to delete; id
        /// -1 and Result.Canceled make the round list ignore the result.
        /// </summary>
        private void OkClick()
        {
            Intent resultIntent = new Intent();
            resultIntent.PutExtra(ActivityResult.name, ActivityResult.DoNothing);
            resultIntent.PutExtra("id", -1);
            resultIntent.PutExtra("c", closeAfterFinished);
            SetResult(Result.Canceled, resultIntent);

            closeAfterFinished = false;
            Finish();
            // Must follow Finish so the closing animation replaces the default transition.
            OverridePendingTransition(Resource.Animation.enter, Resource.Animation.lefttoright);
        }
    }
}
