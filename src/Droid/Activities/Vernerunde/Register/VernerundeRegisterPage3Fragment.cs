using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace SysaVia.Droid.Activities.Vernerunde.Register
{
	public class VernerundeRegisterPage3Fragment : Fragment
	{
		public AppCompatTextView numberView;

		public Int32 position;

		/// <summary>
		/// Used by the system when it recreates the fragment; the position then comes from the
		/// arguments.
		/// </summary>
		public VernerundeRegisterPage3Fragment()
		{
		}

		/// <summary>
		/// The position is the category's index in VernerundeRegisterActivity.list and must be in
		/// range when the view is created. It is kept in the arguments, which a recreated
		/// fragment gets back.
		/// </summary>
		public VernerundeRegisterPage3Fragment(Int32 _position)
		{
			position = _position;
			Arguments = new Bundle();
			Arguments.PutInt("position", _position);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			position = Arguments.GetInt("position");
			View view = inflater.Inflate(Resource.Layout.vernerunde_register_page_3_fragment, container, false);

			numberView = view.FindViewById<AppCompatTextView>(Resource.Id.register_page_3_fragment_counter);
			// The badge shows a one-based number, matching the category list.
			numberView.Text = (position + 1).ToString();

			TextView textView = view.FindViewById<TextView>(Resource.Id.register_page_3_fragment_heading);
			textView.Text = VernerundeRegisterActivity.list[position].Title;

			view.FindViewById<LinearLayout>(Resource.Id.register_page_3_fragment_goback).Click += Handle_Click;

			return view;
		}

		void Handle_Click(object sender, System.EventArgs e)
		{
			// Going back pops this fragment and returns to the category list.
			FragmentManager.PopBackStack();
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			// The adapter is built here, after OnCreateView, because its constructor colours
			// numberView, which must already exist.
			Page3Adapter adapter = new Page3Adapter(this, position);

			var recyclerView = view.FindViewById<RecyclerView>(Resource.Id.register_page3_recyclerview);
			recyclerView.SetAdapter(adapter);
			recyclerView.SetLayoutManager(new LinearLayoutManager(Context));
		}
	}
}
