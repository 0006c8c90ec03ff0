// Stand-in for Android.App.Activity, ActivityAttribute and Result of Mono.Android: one screen of the app with its
// lifecycle (OnCreate, OnStart, OnResume, OnPause, OnDestroy run on the UI thread by the stand-in's task), its
// content view, intent, result for the caller, and its options menu (the toolbar's after SetSupportActionBar).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class Activity : ContextWrapper
    {
        string title;
        Window window;
        Menu ownMenu;

        public Intent Intent { get; internal set; }

        public string Title
        {
            internal get => title;
            set
            {
                title = value;
                TitleChanged(value);
            }
        }

        public IWindowManager WindowManager => Views.WindowManager.Instance;

        /// <summary>The edit field the user typed into last (set by the device), or null.</summary>
        public View CurrentFocus { get; internal set; }

        public Window Window => window ??= new Window();

        public T FindViewById<T>(int id) where T : View
        {
            return Content?.FindViewById<T>(id);
        }

        public void SetContentView(int layoutResID)
        {
            Content = new FrameLayout(this);
            LayoutInflater.From(this).Inflate(layoutResID, Content, true);
        }

        public void RunOnUiThread(Action action)
        {
            if (Host.OnUiThread)
                action();
            else
                Host.Post(action);
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            Host.StartActivity(this, intent, requestCode, null);
        }

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public void Finish()
        {
            if (Finishing)
                return;
            Finishing = true;
            Host.Post(() => Host.Remove(this));
        }

        public void OverridePendingTransition(int enterAnim, int exitAnim)
        {
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnActivityResult(int requestCode, [Runtime.GeneratedEnum] Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Runtime.GeneratedEnum] Permission[] grantResults)
        {
        }

        /// <summary>Back: the stand-in's FragmentActivity pops its fragment back stack first; otherwise the activity finishes.</summary>
        public virtual void OnBackPressed()
        {
            Finish();
        }

        // ---- run by the stand-in ----

        /// <summary>The root of the content view (null before SetContentView).</summary>
        internal ViewGroup Content { get; private set; }

        internal Activity Caller;
        internal int RequestCode = -1;
        internal Support.V4.App.Fragment CallerFragment;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;
        internal bool Finishing, Resumed, Destroyed;

        /// <summary>The options menu: the support action bar's (toolbar's) menu, or the activity's own.</summary>
        internal virtual IMenu OptionsMenu => ownMenu ??= new Menu();

        internal virtual void TitleChanged(string value)
        {
        }

        internal void Create()
        {
            OnCreate(null);
            if (Finishing)
                return;
            OnStart();
            Resume();
        }

        internal void Resume()
        {
            Resumed = true;
            OnResume();
            Started();
        }

        /// <summary>After the activity came to the front: the stand-in's fragments are attached and the menu built.</summary>
        internal virtual void Started()
        {
            InvalidateMenu();
        }

        internal void Pause()
        {
            Resumed = false;
            OnPause();
        }

        internal virtual void Destroy()
        {
            Destroyed = true;
            Dialogs.Clear();
            OnDestroy();
        }

        /// <summary>The open dialogs of this activity, the newest last.</summary>
        internal readonly List<Support.V7.App.AlertDialog> Dialogs = new List<Support.V7.App.AlertDialog>();

        bool menuInvalid;

        /// <summary>Rebuilds the options menu at the next turn of the UI thread (as invalidateOptionsMenu does).</summary>
        internal void InvalidateMenu()
        {
            if (menuInvalid)
                return;
            menuInvalid = true;
            Host.Post(() =>
            {
                menuInvalid = false;
                if (!Destroyed)
                    BuildMenu();
            });
        }

        internal virtual void BuildMenu()
        {
            ((Menu)OptionsMenu).Clear();
        }

        /// <summary>The user chose an options-menu item; true when someone handled it.</summary>
        internal virtual bool MenuItemSelected(IMenuItem item)
        {
            return false;
        }

        internal void DeliverResult(int requestCode, Result resultCode, Intent data, Support.V4.App.Fragment fragment)
        {
            OnActivityResult(EncodeRequest(requestCode, fragment), resultCode, data);
        }

        internal virtual int EncodeRequest(int requestCode, Support.V4.App.Fragment fragment)
        {
            return requestCode;
        }

        internal void RequestPermissionsResult(int requestCode, string[] permissions)
        {
            OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => Permission.Granted).ToArray());
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Name { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }
}
