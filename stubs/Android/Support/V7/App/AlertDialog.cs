// Stand-in for Android.Support.V7.App.AlertDialog and AlertDialog.Builder of the Android Support library (v7
// AppCompat): a dialog of the activity that built it, with title, message, single-choice items, a custom view and
// buttons. Handlers get the dialog as sender; a button press then dismisses the dialog, an item choice does not.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;

namespace Android.Support.V7.App
{
    public class AlertDialog : Java.Lang.Object
    {
        internal const int Positive = -1, Negative = -2;

        readonly Android.App.Activity owner;
        Window window;

        internal string TitleText, Message;
        internal string[] Items;
        internal int CheckedItem = -1;
        internal EventHandler<DialogClickEventArgs> ItemHandler;
        internal Android.Views.View CustomView;
        internal bool Cancelable = true;
        internal readonly SortedDictionary<int, (string label, EventHandler<DialogClickEventArgs> handler)> Buttons =
            new SortedDictionary<int, (string, EventHandler<DialogClickEventArgs>)>();

        AlertDialog(Context context)
        {
            owner = context as Android.App.Activity ?? Host.Top;
        }

        public Window Window => window ??= new Window();

        public void Show()
        {
            if (!owner.Dialogs.Contains(this))
                owner.Dialogs.Add(this);
        }

        public void Dismiss()
        {
            owner.Dialogs.Remove(this);
        }

        public void Cancel()
        {
            Dismiss();
        }

        /// <summary>Device: presses the button with this label (any case), or picks item number <paramref name="choice"/>;
        /// false when there is no such button or item.</summary>
        internal bool Choose(string choice)
        {
            if (Items != null && int.TryParse(choice, out int index))
            {
                if (index < 0 || index >= Items.Length)
                    return false;
                CheckedItem = index;
                ItemHandler?.Invoke(this, new DialogClickEventArgs(index));
                return true;
            }
            var button = Buttons.FirstOrDefault(b => string.Equals(b.Value.label, choice, StringComparison.OrdinalIgnoreCase));
            if (button.Value.label == null)
                return false;
            button.Value.handler?.Invoke(this, new DialogClickEventArgs(button.Key));
            Dismiss();
            return true;
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog dialog;

            public Builder(Context context)
            {
                dialog = new AlertDialog(context);
            }

            /// <summary>
            /// The theme id is ignored here; Android applies that theme to the dialog.
            /// </summary>
            public Builder(Context context, int themeResId) : this(context)
            {
            }

            static string Text(int id) => Host.Resources.GetString(id);

            public Builder SetTitle(int titleId) => SetTitle(Text(titleId));

            public Builder SetTitle(string title)
            {
                dialog.TitleText = title;
                return this;
            }

            public Builder SetMessage(int messageId) => SetMessage(Text(messageId));

            public Builder SetMessage(string message)
            {
                dialog.Message = message;
                return this;
            }

            public Builder SetCancelable(bool cancelable)
            {
                dialog.Cancelable = cancelable;
                return this;
            }

            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetPositiveButton(Text(textId), handler);

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.Buttons[Positive] = (text, handler);
                return this;
            }

            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNegativeButton(Text(textId), handler);

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.Buttons[Negative] = (text, handler);
                return this;
            }

            public Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.Items = items;
                dialog.CheckedItem = checkedItem;
                dialog.ItemHandler = handler;
                return this;
            }

            public Builder SetView(Android.Views.View view)
            {
                dialog.CustomView = view;
                return this;
            }

            /// <summary>
            /// Every call returns the same dialog in this stub, whereas Android's Builder.Create
            /// builds a new AlertDialog each time.
            /// </summary>
            public AlertDialog Create()
            {
                return dialog;
            }

            /// <summary>
            /// Like Create, this shows and returns the single dialog held by the builder; Android
            /// creates a new one on each call.
            /// </summary>
            public AlertDialog Show()
            {
                dialog.Show();
                return dialog;
            }
        }
    }
}
