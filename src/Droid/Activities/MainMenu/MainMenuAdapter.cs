/*
 * Builds a fixed five-row main menu list in which each row shows an icon, a caption and a badge
 * counting records that have not been synced yet. On every bind, OnBindViewHolder reads the four
 * unsynced counts from the data classes and then fills the row chosen by its position. Rows 0 to 3
 * each show one category's count, and row 4 shows their sum together with a sync icon. Each holder
 * receives this adapter's OnClick as a callback, and a tap is passed on to subscribers of
 * ItemClick with the row position.
 */
using System;
using Android.Content;
using Android.Support.V7.Widget;
using SysaVia.Data;
using Android.Views;
using Android.OS;

namespace SysaVia.Droid.Activities.MainMenu
{
    public class MainMenuAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Context whose Resources supply the captions and the badge drawable, and whose
        /// ApplicationContext supplies the theme for that drawable.
        /// </summary>
        private Context owner;

        public MainMenuAdapter(Context o)
        {
            owner = o;
        }


        /// <summary>
        /// Raised with the tapped row's position (0 to 4); the handler must map positions to
        /// actions in the same order as the switch below.
        /// </summary>
        public event EventHandler<int> ItemClick;
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.menu_item, parent, false);




            // Handing OnClick to the holder lets it report the tapped position back here without
            // knowing about ItemClick.
            return new MainMenuItem(itemView, OnClick);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // All four counts are read on every bind, whatever the position, because the sync row
            // needs their total.
            int userHoursCount = HourNotSyncedData.GetNonSyncedHoursCount();
            int avvikCount = AvvikData.GetNonSyncedAvvikCount();
            int noteCount = NoteData.GetNonSyncedNotesCount();
            int vernerundeCount = VernerundeData.GetNonSyncedVernerunderCount();

            var item = holder as MainMenuItem;
            // Views are recycled, so visibility is reset to Visible first; otherwise a badge
            // hidden while its count was zero would stay hidden after the count rises, or a
            // divider hidden on the sync row would stay hidden on another row.
            item.Counter.Visibility = ViewStates.Visible;
            item.Divider.Visibility = ViewStates.Visible;
            // Row order is fixed by position; moving a case changes both what is shown and what
            // ItemClick positions mean.
            switch(position)
            {
                case 0:
                    // "Timmar"
                    item.Image.SetImageResource(Resource.Drawable.clock);
                    if (userHoursCount == 0)
                    {
                        item.Counter.Visibility = ViewStates.Invisible;
                    }
                    else
                    {
                        item.Counter.Text = userHoursCount.ToString();
                    }
                    item.Caption.Text = owner.Resources.GetString(Resource.String.menu_hours);

                    break;
                case 1:
                    // "Avvikelser"
                    item.Image.SetImageResource(Resource.Drawable.attention);
                    item.Caption.Text = owner.Resources.GetString(Resource.String.menu_err);
                    if (avvikCount == 0)
                    {
                        // Gone removes the badge's space from the layout, while the other rows use
                        // Invisible, which keeps it, so this row's caption may lay out differently
                        // when its count is zero.
                        item.Counter.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        item.Counter.Text = avvikCount.ToString();
                    }
                break;
                case 2:
                    // "Anteckningar"
                    item.Image.SetImageResource(Resource.Drawable.wrench);
                    item.Caption.Text = owner.Resources.GetString(Resource.String.menu_notes);
                    if (noteCount == 0)
                    {
                        item.Counter.Visibility = ViewStates.Invisible;
                    }
                    else
                    {
                        item.Counter.Text = noteCount.ToString();
                    }

                    break;
                case 3:
                    // "Vernerunder"
                    item.Image.SetImageResource(Resource.Drawable.survey);
                    item.Caption.Text = owner.Resources.GetString(Resource.String.menu_safety_visit);
                    if (vernerundeCount == 0)
                    {
                        item.Counter.Visibility = ViewStates.Invisible;
                    }
                    else
                    {
                        item.Counter.Text = vernerundeCount.ToString();
                    }
                    break;
                case 4:
                    // "Synkronisera"
                    int totalCount = userHoursCount + avvikCount + noteCount + vernerundeCount;

                    item.Caption.Text = owner.Resources.GetString(Resource.String.menu_sync);
                    item.Counter.Text = totalCount.ToString();
                    // The GetDrawable overload that takes a Theme exists only from Lollipop on; on
                    // older versions the badge keeps its layout background.
                    if(Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                    {
                        item.Counter.Background = owner.Resources.GetDrawable(Resource.Drawable.crcl, owner.ApplicationContext.Theme);
                    }
                    // A zero total means nothing is waiting, so the sync_on icon is shown and the
                    // badge is hidden; any pending record switches to sync_off.
                    if (totalCount == 0)
                    {
                        item.Image.SetImageResource(Resource.Drawable.cloud_sync_on);
                        item.Counter.Visibility = ViewStates.Invisible;
                    }
                    else
                    {
                        item.Image.SetImageResource(Resource.Drawable.cloud_sync_off);                
                    }
                    // The sync row is always last, so its divider is hidden.
                    item.Divider.Visibility = ViewStates.Invisible;
                break;

              }
            
        }

        public override int ItemCount
        {
            // Must stay equal to the number of switch cases; a row past 4 would bind with no icon
            // or caption set.
            get {return 5;}
        }

        void OnClick(int position)
        {
            // With no subscriber attached, a tap is silently ignored.
            if (ItemClick != null)
            {
                ItemClick(this, position);
            }
        }
    }
}
