/*
 * Shows the second page of the register flow as a RecyclerView list. A tap opens
 * VernerundeRegisterPage3Fragment for that position in the page 3 container, animating the tapped
 * row's icon as a shared element. Page2ViewHolder turns a row click into a (holder, position)
 * tuple, and the adapter's ItemClick event delivers it to Adapter_ItemClick, which builds the
 * fragment transaction.
 */
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Transitions;
using Android.Views;
using Android.Widget;
using SysaVia.Data;
using SysaVia.Model;
using System;

namespace SysaVia.Droid.Activities.Vernerunde.Register
{
    public class VernerundeRegisterPage2Fragment : Fragment
    {
        #region Events

        private VernerundeRegisterViewPagerFragment owner;

        /// <summary>
        /// Used by the system when it recreates the fragment.
        /// </summary>
        public VernerundeRegisterPage2Fragment()
        {
        }

        /// <summary>
        /// Keeps the owning pager fragment; a fragment recreated by the system goes through the
        /// empty constructor and has no owner.
        /// </summary>
        public VernerundeRegisterPage2Fragment(VernerundeRegisterViewPagerFragment _owner) : base()
        {
            owner = _owner;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.layout_vernerunderegister_page2, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            

            Page2Adapter adapter = new Page2Adapter(this);
            adapter.ItemClick += Adapter_ItemClick;
        

            RecyclerView recyclerView = view.FindViewById<RecyclerView>(Resource.Id.page2_recylerview);
            recyclerView.SetAdapter(adapter);
            // A default LinearLayoutManager lays the rows out as one vertical scrolling list.
            recyclerView.SetLayoutManager(new LinearLayoutManager(this.Context));
        }

        private void Adapter_ItemClick(object sender, Tuple<Page2ViewHolder, int> tuple)
        {
            
            // Item2 is the adapter position taken at click time, handed to the page 3 fragment's
            // constructor.
            VernerundeRegisterPage3Fragment fragment = new VernerundeRegisterPage3Fragment(tuple.Item2);
            // Transitions are set only from Lollipop on, where the framework transition API
            // exists; older devices get a plain replace.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                fragment.SharedElementEnterTransition = new DetailsTransition();
                fragment.EnterTransition = new Android.Transitions.Fade();
                ExitTransition = new Android.Transitions.Fade();
                fragment.SharedElementReturnTransition = new DetailsTransition();
                
            }

            // The tapped row's icon is paired with the transition name "page2item", which must
            // match a view in the page 3 layout for the shared animation to run; AddToBackStack
            // lets Back undo the replace and play the return transition.
            Activity.SupportFragmentManager.BeginTransaction().AddSharedElement(tuple.Item1.image, "page2item").Replace(Resource.Id.vernerunde_register_page3_body, fragment, "page3").AddToBackStack(null).Commit();
        
        }

        #endregion
    }

    public class Page2ViewHolder : RecyclerView.ViewHolder
    {
        public LinearLayout image;
        public AppCompatTextView counterview;
        public TextView title;

        public Page2ViewHolder(View itemView, Action<Tuple<Page2ViewHolder, int>> eventHandler) : base(itemView)
        {
            image = itemView.FindViewById<LinearLayout>(Resource.Id.page2_item_icon);
            counterview = itemView.FindViewById<AppCompatTextView>(Resource.Id.page2_item_pic_counter);
            title = ItemView.FindViewById<TextView>(Resource.Id.page2_item_title);


            // AdapterPosition is read when the click happens rather than when the holder is built,
            // so a recycled holder reports the row it currently shows.
            itemView.Click += (sender, e) => {
                eventHandler(Tuple.Create(this, AdapterPosition));
              };
        }
    }
}
