/*
 * Shows the child items of one category, list[parent_position], as rows with three radio buttons
 * and a comment field, and writes the user's choices straight back into the shared static list.
 * The view holder forwards each radio click and comment change, tagged with its current adapter
 * position, to RadioButton_Click and CommentEvent. After each state change the adapter recomputes
 * the status drawable on the owning fragment's counter view, which the fragment finds in
 * OnCreateView before it builds this adapter in OnViewCreated.
 */
using System;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Android.Text;
using Java.Util;
using static Android.Support.V7.Widget.RecyclerView;
using System.Linq;
using SysaVia.Droid.Activities.Vernerunde.Register.Model;

namespace SysaVia.Droid.Activities.Vernerunde.Register
{
	public class Page3ViewHolder : ViewHolder
	{
		public LinearLayout background;

		public AppCompatRadioButton radioOk;
		public AppCompatRadioButton radioNonConfirmaty;
		public AppCompatRadioButton radioNotRelevant;
		public RadioGroup radioGroup;

		public TextView heading;
		public AppCompatEditText comment;

		/// <summary>
		/// AdapterPosition is read when an event fires, not when the holder is bound, so a recycled
		/// holder reports the row it shows now.
		/// </summary>
		public Page3ViewHolder(View itemView, Action<int, RadioGroup, AppCompatRadioButton, State> radioButtonHandler, Action<System.Tuple<Int32, String>> commentHandler) : base(itemView)
		{
			background = itemView.FindViewById<LinearLayout>(Resource.Id.register_page_3_item_background_color);

			radioOk = itemView.FindViewById<AppCompatRadioButton>(Resource.Id.register_page3_item_radioButton1);
			radioNonConfirmaty = itemView.FindViewById<AppCompatRadioButton>(Resource.Id.register_page3_item_radioButton2);
			radioNotRelevant = itemView.FindViewById<AppCompatRadioButton>(Resource.Id.register_page3_item_radioButton3);
			heading = itemView.FindViewById<TextView>(Resource.Id.register_page3_item_heading);
			comment = itemView.FindViewById<AppCompatEditText>(Resource.Id.register_page3_item_edit);
			radioGroup = ItemView.FindViewById<RadioGroup>(Resource.Id.register_page_3_item_radioGroup);

			radioOk.Click += delegate { radioButtonHandler.Invoke(AdapterPosition, radioGroup, radioOk, State.Ok); };
			radioNonConfirmaty.Click += delegate { radioButtonHandler.Invoke(AdapterPosition, radioGroup, radioNonConfirmaty, State.NonConfirmaty); };
			radioNotRelevant.Click += delegate { radioButtonHandler.Invoke(AdapterPosition, radioGroup, radioNotRelevant, State.NotRelevant); };

			comment.TextChanged += delegate (object sender, TextChangedEventArgs e) { commentHandler.Invoke(new Tuple<int, string>(AdapterPosition, e.Text.ToString()));  };
		}
	}

	public class Page3Adapter : RecyclerView.Adapter
	{
		VernerundeRegisterPage3Fragment owner;
		readonly int parent_position;

		public Page3Adapter(VernerundeRegisterPage3Fragment _owner, int _position)
		{
			owner = _owner;
			parent_position = _position;
			// Colors the counter as soon as the adapter exists, so it reflects the stored states
			// before any click.
			SetCounterColor();
		}

		public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
		{
			LayoutInflater layoutInflater = LayoutInflater.From(parent.Context);

			// Lollipop and later use the standard row layout; older versions inflate the _28
			// variant.
			if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
				return new Page3ViewHolder(layoutInflater.Inflate(Resource.Layout.vernerunde_register_page_3_item, parent, false), RadioButton_Click, CommentEvent);
			else
				return new Page3ViewHolder(layoutInflater.Inflate(Resource.Layout.vernerunde_register_page_3_item_28, parent, false), RadioButton_Click, CommentEvent);
		}

		public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
		{
			Page3ViewHolder vh = holder as Page3ViewHolder;

			// Even rows get white and odd rows the background color, giving alternating stripes.
			if (position % 2 == 0)
				vh.background.SetBackgroundResource(Resource.Color.white);
			else
				vh.background.SetBackgroundResource(Resource.Color.background);

			// Builds a heading such as "2.3 - Title" for parent_position 1 and position 2; both
			// numbers are shown one-based.
			vh.heading.Text = (parent_position + 1).ToString() + "." + (position + 1).ToString() + " - " + VernerundeRegisterActivity.list[parent_position].ChildDataItems[position].Title;

			// Holders are recycled, so the previous row's selection is cleared before the three
			// Checked values are set from this item; a NotSet item ends with none checked.
			vh.radioGroup.ClearCheck();

			vh.radioOk.Checked = VernerundeRegisterActivity.list[parent_position].ChildDataItems[position].CheckedState == State.Ok ? true : false;
			vh.radioNonConfirmaty.Checked = VernerundeRegisterActivity.list[parent_position].ChildDataItems[position].CheckedState == State.NonConfirmaty ? true : false;
			vh.radioNotRelevant.Checked = VernerundeRegisterActivity.list[parent_position].ChildDataItems[position].CheckedState == State.NotRelevant ? true : false;

			vh.comment.Text = VernerundeRegisterActivity.list[parent_position].ChildDataItems[position].Comment; ;
		}

		/// <summary>
		/// Works as a toggle: tapping the button of the state already stored clears the group and
		/// sets NotSet, any other button is checked and its state stored. An Ok item tapped on Ok
		/// becomes NotSet; tapped on NotRelevant it becomes NotRelevant.
		/// </summary>
		public void RadioButton_Click(Int32 position, RadioGroup radioGroup, AppCompatRadioButton radioButton, State wantedState)
		{
			if (VernerundeRegisterActivity.list[parent_position].ChildDataItems[position].CheckedState == wantedState)
			{
				radioGroup.ClearCheck();
                radioButton.Checked = false;
				VernerundeRegisterActivity.list[parent_position].ChildDataItems[position].CheckedState = State.NotSet;
			}
			else
			{
				radioButton.Checked = true;
				VernerundeRegisterActivity.list[parent_position].ChildDataItems[position].CheckedState = wantedState;
			}
			SetCounterColor();
		}

		public void CommentEvent(Tuple<Int32, String> tuple)
		{
			// TextChanged fires on each change, so the comment is stored as typed, at the row
			// position from the holder.
			VernerundeRegisterActivity.list[parent_position].ChildDataItems[tuple.Item1].Comment = tuple.Item2;
		}

		/// <summary>
		/// Empty gives not started, any NonConfirmaty gives nonhandled, all Ok gives confirmed, all
		/// NotRelevant gives not relevant. A mix without NotSet, such as Ok and NotRelevant, also
		/// gives confirmed, while a mix with NotSet keeps not started. Below Lollipop nothing
		/// changes.
		/// </summary>
		private void SetCounterColor()
		{
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
            {
                var dependencies = VernerundeRegisterActivity.list[owner.position].ChildDataItems;
                var id = Resource.Drawable.counter_not_started;

                if (dependencies.Count == 0)
                    id = Resource.Drawable.counter_not_started;
				else if (dependencies.Any(x => x.CheckedState == State.NonConfirmaty))
					id = Resource.Drawable.counter_nonhandled;
				else if (dependencies.All(x => x.CheckedState == State.Ok))
					id = Resource.Drawable.counter_confirmed;
				else if (dependencies.All(x => x.CheckedState == State.NotRelevant))
					id = Resource.Drawable.counter_not_relevant;
				else if (!dependencies.Any(x => x.CheckedState == State.NonConfirmaty))
				{
					if (!dependencies.Any(x => x.CheckedState == State.NotSet))
						id = Resource.Drawable.counter_confirmed;
				}

                owner.numberView.Background = owner.Resources.GetDrawable(id, owner.Activity.ApplicationContext.Theme);

            }
		    
        }

		public override int ItemCount
		{
			get
			{
				return VernerundeRegisterActivity.list[parent_position].ChildDataItems.Count;
			}
		}
	}
}
