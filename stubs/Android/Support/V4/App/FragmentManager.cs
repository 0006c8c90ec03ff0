// Stand-in for Android.Support.V4.App.FragmentManager and FragmentTransaction of the Android Support library (v4):
// fragments added to container views (found by id in the activity's, or the parent fragment's, view tree), replaced,
// and the back stack of transactions. Commit runs the transaction at the next turn of the UI thread, as on Android.
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.Res;
using Android.Views;

namespace Android.Support.V4.App
{
    /// <summary>
    /// Keeps each manager's added and still-live fragments and its back stack, and applies
    /// transactions by attaching fragments, creating their views, and removing or destroying them;
    /// popping the back stack undoes a transaction's operations in reverse order.
    /// </summary>
    public class FragmentManager : Java.Lang.Object
    {
        internal readonly FragmentActivity Host;
        internal readonly Fragment Parent;
        internal readonly List<Fragment> Added = new List<Fragment>();
        readonly List<Fragment> active = new List<Fragment>();
        readonly List<FragmentTransaction> backStack = new List<FragmentTransaction>();

        internal FragmentManager(FragmentActivity host, Fragment parent)
        {
            Host = host;
            Parent = parent;
        }

        public FragmentTransaction BeginTransaction()
        {
            return new FragmentTransaction(this);
        }

        public Fragment FindFragmentByTag(string tag)
        {
            return Added.LastOrDefault(f => f.Tag == tag) ?? active.LastOrDefault(f => f.Tag == tag);
        }

        /// <summary>The fragment added to the container view with this id.</summary>
        public Fragment FindFragmentById(int id)
        {
            return Added.LastOrDefault(f => f.ContainerId == id) ?? active.LastOrDefault(f => f.ContainerId == id);
        }

        public void PopBackStack()
        {
            Android.App.Host.Post(() => PopNow());
        }

        /// <summary>Views can be made: the activity is started, or the parent fragment has its view.</summary>
        bool Ready => Parent == null ? Host.IsStarted : Parent.View != null;

        internal void Execute(FragmentTransaction t)
        {
            foreach (var op in t.Ops)
            {
                switch (op.Kind)
                {
                    case FragmentTransaction.OpKind.Replace:
                        foreach (var old in Added.Where(f => f.ContainerId == op.ContainerId && f != op.Fragment).ToList())
                        {
                            op.Removed.Add(old);
                            Remove(old, t.Back);
                        }
                        Add(op.Fragment, op.ContainerId, op.Tag);
                        break;
                    case FragmentTransaction.OpKind.Add:
                        Add(op.Fragment, op.ContainerId, op.Tag);
                        break;
                    case FragmentTransaction.OpKind.Detach:
                        Remove(op.Fragment, true);
                        break;
                }
            }
            if (t.Back)
                backStack.Add(t);
        }

        /// <summary>Undoes the last transaction on the back stack; false when the stack is empty.</summary>
        internal bool PopNow()
        {
            var t = backStack.LastOrDefault();
            if (t == null)
                return false;
            backStack.Remove(t);
            foreach (var op in Enumerable.Reverse(t.Ops))
            {
                if (op.Kind == FragmentTransaction.OpKind.Detach)
                {
                    Add(op.Fragment, op.Fragment.ContainerId, op.Fragment.Tag);
                    continue;
                }
                Remove(op.Fragment, false);
                foreach (var old in op.Removed)
                    Add(old, old.ContainerId, old.Tag);
            }
            return true;
        }

        void Add(Fragment f, int containerId, string tag)
        {
            if (!active.Contains(f))
                active.Add(f);
            if (!Added.Contains(f))
                Added.Add(f);
            f.FragmentManager = this;
            f.ContainerId = containerId;
            f.Tag = tag ?? f.Tag;
            if (!f.Attached)
            {
                f.Attached = true;
                f.Activity = Host;
                f.OnAttach(Host);
                f.OnCreate(null);
            }
            if (Ready && f.View == null)
                CreateView(f);
        }

        /// <summary>Takes the fragment off the screen; unless it stays on the back stack it is destroyed and detached.</summary>
        void Remove(Fragment f, bool keep)
        {
            Added.Remove(f);
            if (f.View != null)
            {
                (f.View.Parent as ViewGroup)?.RemoveView(f.View);
                f.View = null;
                if (f.HasOptionsMenu)
                    Host.InvalidateMenu();
            }
            if (!keep)
                Destroy(f);
        }

        void Destroy(Fragment f)
        {
            active.Remove(f);
            if (!f.Attached)
                return;
            f.Children?.DestroyAll();
            f.OnDestroy();
            f.OnDetach();
            f.Attached = false;
            f.Activity = null;
        }

        void CreateView(Fragment f)
        {
            var root = Parent == null ? Host.Content : Parent.View;
            var container = f.ContainerId == 0 ? null : root?.FindViewById(f.ContainerId) as ViewGroup;
            if (f.ContainerId != 0 && container == null)
                throw new System.InvalidOperationException($"No view found for id {Resources.NameOf(f.ContainerId) ?? f.ContainerId.ToString()} for fragment {f.GetType().Name}");
            var view = f.OnCreateView(LayoutInflater.From(Host), container, null);
            f.View = view;
            if (view != null)
            {
                container?.AddView(view);
                f.OnViewCreated(view, null);
            }
            f.Children?.CreateViews();
            if (f.HasOptionsMenu)
                Host.InvalidateMenu();
        }

        /// <summary>Makes the views of the added fragments that have none yet (when the host became ready).</summary>
        internal void CreateViews()
        {
            foreach (var f in Added.Where(f => f.View == null).ToList())
                CreateView(f);
        }

        internal void DestroyAll()
        {
            foreach (var f in active.ToList())
                Destroy(f);
            Added.Clear();
            backStack.Clear();
        }

        /// <summary>The shown fragments, each followed by its own shown child fragments.</summary>
        internal IEnumerable<Fragment> Shown()
        {
            foreach (var f in Added.Where(f => f.View != null).ToList())
            {
                yield return f;
                if (f.Children != null)
                    foreach (var c in f.Children.Shown())
                        yield return c;
            }
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        internal enum OpKind { Add, Replace, Detach }

        internal sealed class Op
        {
            internal OpKind Kind;
            internal Fragment Fragment;
            internal int ContainerId;
            internal string Tag;
            internal readonly List<Fragment> Removed = new List<Fragment>();
        }

        readonly FragmentManager manager;
        internal readonly List<Op> Ops = new List<Op>();
        internal bool Back;
        bool committed;

        internal FragmentTransaction(FragmentManager manager)
        {
            this.manager = manager;
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment)
        {
            return Add(containerViewId, fragment, null);
        }

        internal FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
        {
            Ops.Add(new Op { Kind = OpKind.Add, Fragment = fragment, ContainerId = containerViewId, Tag = tag });
            return this;
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment)
        {
            return Replace(containerViewId, fragment, null);
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
        {
            Ops.Add(new Op { Kind = OpKind.Replace, Fragment = fragment, ContainerId = containerViewId, Tag = tag });
            return this;
        }

        internal FragmentTransaction Detach(Fragment fragment)
        {
            Ops.Add(new Op { Kind = OpKind.Detach, Fragment = fragment });
            return this;
        }

        /// <summary>
        /// Both arguments are ignored here, while Android sets up a shared element transition
        /// between the fragments.
        /// </summary>
        public FragmentTransaction AddSharedElement(Android.Views.View sharedElement, string name)
        {
            return this;
        }

        /// <summary>
        /// The name is ignored here, unlike Android, where a pop can go back to the entry with that
        /// name.
        /// </summary>
        public FragmentTransaction AddToBackStack(string name)
        {
            Back = true;
            return this;
        }

        /// <summary>
        /// Ignored here, while Android plays these animations as fragments enter and exit.
        /// </summary>
        public FragmentTransaction SetCustomAnimations(int enter, int exit)
        {
            return this;
        }

        /// <summary>Runs at the next turn of the UI thread.</summary>
        public int Commit()
        {
            // A second Commit is not refused here, unlike Android, which throws
            // IllegalStateException once commit was already called. Here -1 is returned even after
            // AddToBackStack, while Android then returns the back stack entry's identifier.
            committed = true;
            Android.App.Host.Post(() => manager.Execute(this));
            return -1;
        }

        internal void CommitNow()
        {
            // Android throws when the transaction was added to the back stack or was already
            // committed. This stub runs it only once and ignores later calls.
            if (!committed)
                manager.Execute(this);
            committed = true;
        }
    }
}
