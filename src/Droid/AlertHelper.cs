/*
 * Builds and shows AppCompat alert dialogs on a given context: a single-choice list, OK/Cancel,
 * Save/Discard, Delete/Discard and Update prompts, plain message alerts, and an info message that
 * is shown only on demand. Each method fills an AlertDialog.Builder with title, message and
 * buttons, calls Show and returns at once. The caller learns what the user did only through the
 * handlers it passes in. All dialogs except the single-choice list use the CancelOkDialogTheme
 * style.
 */
using System;
using Android.Content;
using Android.Support.V7.App;
using SysaVia.Data;


namespace SysaVia.Droid
{
    public class AlertHelper
    {
        /// <summary>
        /// The dialog does not wait for the user: the value returned is the selection before it,
        /// and the row the user taps is passed to ItemSelected.
        /// </summary>
        public int SingleChoiceItemList(Context owner, string[] items, string title, int itemSelectedBefore, Action<int> ItemSelected)
        {
            // The lambda below captures this local, but it only writes to it after the method has
            // already returned it. So the return value is always itemSelectedBefore.
            int itemSelectedAfter = itemSelectedBefore;

            AlertDialog.Builder builder = new AlertDialog.Builder(owner);

            // itemSelectedBefore marks the row shown as checked. Tapping any row, including the
            // one already checked, reports that row's index through ItemSelected and then closes
            // the dialog.
            builder.SetSingleChoiceItems(items, itemSelectedBefore, (alertDialog, itemSelected) =>
            {
                itemSelectedAfter = itemSelected.Which;
                ItemSelected(itemSelectedAfter);
                ((AlertDialog)alertDialog).Dismiss();
            });
            // The positive button is labelled cancel and has an empty handler, so it only closes
            // the dialog. Closing it this way, with Back, or by tapping outside never calls
            // ItemSelected.
            builder.SetTitle(title)
                .SetCancelable(true)
                .SetPositiveButton(Resource.String.cancel, (e, f) => { });
            builder.Show();

            return itemSelectedAfter;
        }
        /// <summary>
        /// Title and message are string resource ids. When CancelClick is left null, the Cancel
        /// button is still shown and just closes the dialog.
        /// </summary>
        public static void OkCancelDialog(Context owner, int title, int message, System.EventHandler<DialogClickEventArgs> OkClick, System.EventHandler<DialogClickEventArgs> CancelClick = null)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(owner, Resource.Style.CancelOkDialogTheme);
    
            builder.SetTitle(title)
                .SetMessage(message)
                .SetCancelable(true)
                .SetNegativeButton(Resource.String.cancel, CancelClick)
                .SetPositiveButton(Resource.String.oK, OkClick);
            builder.Show();
        }

        /// <summary>
        /// Save is the positive button and Discard the negative one. Because the dialog is
        /// cancelable, Back or an outside tap closes it without calling either handler.
        /// </summary>
        public static void SaveDiscardDialog(Context owner, string title, System.EventHandler<DialogClickEventArgs> OkClick, System.EventHandler<DialogClickEventArgs> CancelClick)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(owner, Resource.Style.CancelOkDialogTheme);

            builder.SetTitle(title)
                .SetCancelable(true)
                .SetNegativeButton(Resource.String.okdialog_discard, CancelClick)
                .SetPositiveButton(Resource.String.okdialog_save, OkClick);
            builder.Show();
        }

        /// <summary>
        /// Same layout as SaveDiscardDialog, but the positive button reads delete.
        /// </summary>
        public static void DeleteDiscardDialog(Context owner, string title, System.EventHandler<DialogClickEventArgs> OkClick, System.EventHandler<DialogClickEventArgs> CancelClick)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(owner, Resource.Style.CancelOkDialogTheme);

            builder.SetTitle(title)
                .SetCancelable(true)
                .SetNegativeButton(Resource.String.okdialog_discard, CancelClick)
                .SetPositiveButton(Resource.String.delete, OkClick);
            builder.Show();
        }

        /// <summary>
        /// SetCancelable(false) below means Back and outside taps do nothing, so the dialog closes
        /// only through Update or Cancel.
        /// </summary>
        public static void UpdateDialog(Context owner, int title, int message, System.EventHandler<DialogClickEventArgs> UpdateClick, System.EventHandler<DialogClickEventArgs> CancelClick)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(owner, Resource.Style.CancelOkDialogTheme);

            builder.SetTitle(title)
                .SetMessage(message)
                .SetCancelable(false)
                .SetNegativeButton(Resource.String.cancel, CancelClick)
                .SetPositiveButton(Resource.String.update, UpdateClick);
            builder.Show();
        }

        /// <summary>
        /// String overload of the resource-id OkCancelDialog, with the same buttons and the same
        /// null default for CancelClick.
        /// </summary>
        public static void OkCancelDialog(Context owner, string title, string message, System.EventHandler<DialogClickEventArgs> OkClick, System.EventHandler<DialogClickEventArgs> CancelClick = null)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(owner, Resource.Style.CancelOkDialogTheme);

            builder.SetTitle(title)
                .SetMessage(message)
                .SetCancelable(true)
                .SetNegativeButton(Resource.String.cancel, CancelClick)
                .SetPositiveButton(Resource.String.oK, OkClick);
            builder.Show();
        }

        /// <summary>
        /// The button text is the literal "Ok", not a string resource, and tapping it only closes
        /// the alert.
        /// </summary>
        public static void OkAlert(Context owner, string message)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(owner, Resource.Style.CancelOkDialogTheme);

            builder.SetMessage(message)
                .SetCancelable(true)
                .SetPositiveButton("Ok", (e, f) => { });
            builder.Show();
        }

        public static void OkAlert(Context owner, string caption, string message)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(owner, Resource.Style.CancelOkDialogTheme);

            builder.SetTitle(caption)
                .SetMessage(message)
                .SetCancelable(true)
                .SetPositiveButton("Ok", (e, f) => { });
            builder.Show();
        }

        /// <summary>
        /// Same as the message-only alert, except that tapping Ok runs OkClick.
        /// </summary>
        public static void OkAlert(Context owner, string message, EventHandler<DialogClickEventArgs> OkClick)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(owner, Resource.Style.CancelOkDialogTheme);

            builder.SetMessage(message)
                .SetCancelable(true)
                .SetPositiveButton("Ok", OkClick);
            builder.Show();
        }

        public static bool ShowInfomessage(Context owner, int resIdTitle, int resIdMessage, int messagecode, EventHandler<DialogClickEventArgs> OkClick = null)
        {
            // InfomessagesData.ShowMessage decides from messagecode whether this message appears.
            // When it returns false, nothing is shown, OkClick never runs and the method returns
            // false.
            if (InfomessagesData.ShowMessage(messagecode) == true)
            {
                AlertDialog.Builder builder = new AlertDialog.Builder(owner, Resource.Style.CancelOkDialogTheme);

                // Title and message are resolved from resource ids through owner before the
                // builder is filled.
                builder.SetTitle(owner.GetString(resIdTitle))
                    .SetMessage(owner.GetString(resIdMessage))
                    .SetCancelable(false)
                    .SetPositiveButton("Ok", OkClick);
                builder.Show();

                return true;
            }
            return false;
        }
    }
}
