/*
 * Lists the categories in VernerundeRegisterActivity.list as numbered rows, one row per entry, and
 * reads that shared static list directly on every count and bind. Each row's counter background
 * shows how far that category's child items have been checked. Clicks reported by the view holder
 * through ClickEvent are raised again as ItemClick.
 */
using System;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Java.Util;
using Android.Support.V4.View;
using Android.Text;
using System.Linq;
using SysaVia.Droid.Activities.Vernerunde.Register.Model;

namespace SysaVia.Droid.Activities.Vernerunde.Register
{
	public class Page2Adapter : RecyclerView.Adapter
	{
		VernerundeRegisterPage2Fragment owner;
		/// <summary>
		/// Carries the clicked view holder and an int supplied by that holder, passed on unchanged
		/// from ClickEvent.
		/// </summary>
		public event EventHandler<Tuple<Page2ViewHolder, int>> ItemClick;

		public Page2Adapter(VernerundeRegisterPage2Fragment _owner)
		{
			owner = _owner;
		}

		public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
		{
			View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.vernerunde_register_page_2_item, parent, false);
			return new Page2ViewHolder(itemView, ClickEvent);
		}

		public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
		{
            Page2ViewHolder vh = holder as Page2ViewHolder;

			// Rows are numbered from one, so position 0 shows "1".
			vh.counterview.Text = (position + 1).ToString();
			vh.title.Text = VernerundeRegisterActivity.list[position].Title;

            SetCounterColor(ref vh.counterview, position);

			// Gives each row's image a transition name unique to its position, such as "4_image"
			// for position 4, so a shared-element transition can match it.
			ViewCompat.SetTransitionName(vh.image, position.ToString() + "_image");
		}

        /// <summary>
        /// Uses the same status rule as Page3Adapter.SetCounterColor, for the category at this row;
        /// below Lollipop the background is left as it is.
        /// </summary>
        private void SetCounterColor(ref AppCompatTextView view, int position) {
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                var dependencies = VernerundeRegisterActivity.list[position].ChildDataItems;
                var id = Resource.Drawable.counter_not_started;

                if (dependencies.Count == 0)
                    id = Resource.Drawable.counter_not_started;
				else if (dependencies.Any(x => x.CheckedState == State.NonConfirmaty))
					id = Resource.Drawable.counter_nonhandled;
				else if (dependencies.All(x => x.CheckedState == State.Ok))
					id = Resource.Drawable.counter_confirmed;
				else if (dependencies.All(x => x.CheckedState == State.NotRelevant))
					id = Resource.Drawable.counter_not_relevant;
				else if (!dependencies.Any(x => x.CheckedState == State.NonConfirmaty)) {
					if(!dependencies.Any(x => x.CheckedState == State.NotSet))
						id = Resource.Drawable.counter_confirmed;
				}

				view.Background = owner.Resources.GetDrawable(id, owner.Activity.ApplicationContext.Theme);
            }
        }

		public override int ItemCount
		{
			get
			{
				return VernerundeRegisterActivity.list.Count;
			}
		}

		public void ClickEvent(Tuple<Page2ViewHolder, int> tuple)
		{
            ItemClick?.Invoke(this, tuple);
		}

	}
}
