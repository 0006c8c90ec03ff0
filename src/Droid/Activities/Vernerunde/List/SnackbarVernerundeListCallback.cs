/*
 * Deletes the stored vernerunde with the given Id once its undo snackbar is dismissed, then has
 * the owning list fragment refresh its count of unsynced items and its upload icon.
 */
using Android.Support.Design.Widget;
using SysaVia.Data;

namespace SysaVia.Droid.Activities.Vernerunde.List
{
    public class SnackbarVernerundeListCallback : Snackbar.Callback
    {
        public int Id { get; set; }
        readonly VernerundeListFragment owner;
        public SnackbarVernerundeListCallback(VernerundeListFragment owner)
        {
            this.owner = owner;
        }


        public override void OnDismissed(Snackbar transientBottomBar, int e)
        {
            base.OnDismissed(transientBottomBar, e);
            VernerundeData.DeleteVernerunde(Id);
            owner.UpdateCanSync();
        }
    }
}
