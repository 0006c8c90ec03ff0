/*
 * Holds a note id and, once the snackbar is dismissed, clears the temporary notes and deletes that
 * note's images.
 */
using Android.Support.Design.Widget;
using SysaVia.Data;

namespace SysaVia.Droid.Fragments
{
    public class SnackbarNoteCallback : Snackbar.Callback
    {
        public SnackbarNoteCallback(int id)
        {
            NoteID = id;
        }

        private int NoteID
        {
            get;
            set;
        }

        public override void OnDismissed(Snackbar transientBottomBar, int @event)
        {
            base.OnDismissed(transientBottomBar, @event);

            // The dismiss event is not checked, so this cleanup runs however the snackbar closes.
            NoteData.DeleteTempNotes();
            NoteImageData.DeleteImages(NoteID);
        }
    }
}
