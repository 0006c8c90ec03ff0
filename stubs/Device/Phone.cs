// The device: plays the phone's part for the app on the Android stand-in. It starts the app's launcher activity,
// runs the user's commands on the UI thread (tap, type, menu, dialog, back, camera/gallery answers...), waits until
// the app's background work is done and prints the screen. It does nothing of the app's own work.
using System.Globalization;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using AlertDialog = Android.Support.V7.App.AlertDialog;
using Menu = Android.Views.Menu;
using View = Android.Views.View;

namespace Device
{
    public class Phone
    {
        /// <summary>How long a command may take, and then how long the device waits for the app to become idle.</summary>
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(30);

        /// <summary>Set by the command quit.</summary>
        public bool Quit { get; private set; }

        public Phone()
        {
            Assembly.Load("SysaVia.Droid");
            Host.MeasureBaseline();
        }

        /// <summary>(Re)starts the launcher activity with these extras (int, bool or string) and returns the screen.</summary>
        public string Launch(IDictionary<string, object> extras = null)
        {
            return Do(() => Start(extras ?? new Dictionary<string, object>()));
        }

        /// <summary>Runs one command line and returns what the device prints: an error line if any, then the screen.</summary>
        public string Run(string command)
        {
            command = command.Trim();
            if (command.Length == 0)
                return "";
            var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string name = words[0].ToLowerInvariant();
            string[] args = words.Skip(1).ToArray();
            switch (name)
            {
                case "quit":
                    Quit = true;
                    return "";
                case "screen":
                    return Screen();
                case "wait":
                    return (Host.WaitIdle(Timeout + Timeout) ? "" : Busy(Timeout + Timeout)) + Screen();
                case "online":
                    if (args.Length != 1 || (args[0] != "on" && args[0] != "off"))
                        return "error: usage: online on|off\n" + Screen();
                    Host.Online = args[0] == "on";
                    return Screen();
                case "launch":
                    return Do(() => Start(Extras(args)));
            }
            if (!commands.TryGetValue(name, out var run))
                return $"error: unknown command '{name}'\n" + Screen();
            string rest = command.Substring(words[0].Length).Trim();
            return Do(() =>
            {
                if (TopDialog() != null && name != "dialog" && name != "back" && name != "type" && name != "tap" && name != "check" && name != "longtap" && name != "image")
                    throw new DeviceError("a dialog is open: answer it first (dialog ..., back)");
                // A snackbar lasts a few seconds: by the time the user does something else it has timed out.
                if (name != "snack")
                    Snackbar.DismissCurrent();
                run(this, args, rest);
            });
        }

        /// <summary>Runs an action on the UI thread, waits for the app to settle, and returns error line + screen.</summary>
        string Do(Action action)
        {
            string error = "";
            try
            {
                // A real phone offers to close an app whose UI thread leaves input unanswered for
                // about five seconds; here the action may run up to Timeout, and the command then
                // gets an error line but still prints the screen.
                if (!Host.Invoke(action, Timeout))
                    error = $"error: the UI thread is still busy after {Timeout.TotalSeconds:0} s\n";
            }
            catch (DeviceError e)
            {
                error = "error: " + e.Message + "\n";
            }
            catch (Exception e)
            {
                Host.Crash(e);
            }
            if (!Host.WaitIdle(Timeout))
                error += Busy(Timeout);
            return error + Screen();
        }

        static string Busy(TimeSpan waited) => $"(the app is still working after {waited.TotalSeconds:0} s)\n";

        sealed class DeviceError : Exception
        {
            public DeviceError(string message) : base(message) { }
        }

        static Dictionary<string, object> Extras(IEnumerable<string> args)
        {
            var extras = new Dictionary<string, object>();
            foreach (var a in args)
            {
                int eq = a.IndexOf('=');
                if (eq <= 0)
                    throw new DeviceError($"extra '{a}' is not key=value");
                string v = a.Substring(eq + 1);
                extras[a.Substring(0, eq)] = int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i
                    : bool.TryParse(v, out bool b) ? b : v;
            }
            return extras;
        }

        /// <summary>A fresh start of the launcher: the activities of the task go, then the launcher comes with the extras.</summary>
        static void Start(IDictionary<string, object> extras)
        {
            Host.Pending = null;
            foreach (var a in Host.Stack.ToList())
                a.Finish();
            var intent = new Intent(Host.Application, Host.Launcher);
            foreach (var e in extras)
                intent.Put(e.Key, e.Value);
            Host.Post(() => Host.Launch(intent, null, -1, null));
        }

        // ---- commands ----

        static readonly Dictionary<string, Action<Phone, string[], string>> commands = new Dictionary<string, Action<Phone, string[], string>>
        {
            ["tap"] = (p, a, r) => Touch(p.Find<View>(a, 1), v => v.PerformClick()),
            ["longtap"] = (p, a, r) => Touch(p.Find<View>(a, 1), v => v.PerformLongClick()),
            ["type"] = (p, a, r) =>
            {
                var field = p.Find<TextView>(a, 1);
                // The text after the id goes in as one whole replacement, so the app gets a single
                // TextChanged with the final text, where typing on a phone's keyboard raises one
                // per edit.
                string text = r.Substring(r.IndexOf(a[0], StringComparison.Ordinal) + a[0].Length).TrimStart();
                Check(field.Type(text), "the field is disabled");
                if (Top() != null)
                    Top().CurrentFocus = field;
            },
            ["check"] = (p, a, r) => Check(p.Find<CompoundButton>(a, 1).PerformClick(), "it is disabled"),
            ["select"] = (p, a, r) =>
            {
                int index = Number(a, 1);
                var view = p.Find<View>(a, 2);
                // A spinner item is chosen directly, without the drop-down list Android opens
                // first.
                if (view is Spinner spinner)
                    Check(spinner.Select(index), "no such item, or disabled");
                else if (view is SeekBar seek)
                    Check(seek.Slide(index), "out of range, or disabled");
                else
                    throw new DeviceError($"{a[0]} is no spinner or seek bar");
            },
            ["menu"] = (p, a, r) => Menu(a),
            ["dialog"] = (p, a, r) =>
            {
                var dialog = TopDialog() ?? throw new DeviceError("no dialog is open");
                Check(a.Length > 0 && dialog.Choose(r), $"the dialog has no button or item '{r}'");
            },
            ["snack"] = (p, a, r) => Check(Snackbar.PressAction(), "no snackbar with an action is shown"),
            ["swipe"] = (p, a, r) =>
            {
                int row = Number(a, 1);
                if (a.Length < 3 || (a[2] != "left" && a[2] != "right"))
                    throw new DeviceError("usage: swipe ID N left|right");
                Check(p.Find<RecyclerView>(a, 3).Swipe(row, a[2] == "left"), "that row cannot be swiped that way");
            },
            ["refresh"] = (p, a, r) => Check(p.Find<SwipeRefreshLayout>(a, 1).PullToRefresh(), "it cannot refresh now"),
            ["page"] = (p, a, r) => Check(p.Find<ViewPager>(a, 2).ShowPage(Number(a, 1)), "no such page"),
            ["image"] = (p, a, r) => Image(a),
            ["back"] = (p, a, r) => Back(),
        };

        /// <summary>A touch goes to the view, or (as on Android) to the nearest enclosing view that reacts to it.</summary>
        static void Touch(View view, Func<View, bool> perform)
        {
            if (!view.Enabled)
                throw new DeviceError("it is disabled");
            for (var v = view; v != null; v = v.Parent)
                if (perform(v))
                    return;
            throw new DeviceError("nothing reacts to it");
        }

        static void Check(bool ok, string error)
        {
            if (!ok)
                throw new DeviceError(error);
        }

        static int Number(string[] args, int i)
        {
            if (args.Length <= i || !int.TryParse(args[i], out int n))
                throw new DeviceError("a number is missing");
            return n;
        }

        static Activity Top() => Host.Top;

        static AlertDialog TopDialog() => Top()?.Dialogs.LastOrDefault();

        /// <summary>The view named "id" or "id#N" (the N-th on screen, from 0) in args[0]; <paramref name="needed"/> args at least.</summary>
        T Find<T>(string[] args, int needed) where T : View
        {
            if (args.Length < needed)
                throw new DeviceError("an id is missing");
            string name = args[0];
            int n = 0;
            int hash = name.IndexOf('#');
            if (hash > 0)
            {
                if (!int.TryParse(name.Substring(hash + 1), out n))
                    throw new DeviceError($"bad number in '{name}'");
                name = name.Substring(0, hash);
            }
            if (Top() == null)
                throw new DeviceError("no activity is shown");
            var found = Shown().Where(s => Named(s.View, name)).Select(s => s.View).ToList();
            if (found.Count == 0)
                throw new DeviceError(TopDialog() != null && Shown(Top().Content).Any(s => Named(s.View, name))
                    ? $"'{name}' is behind the open dialog" : $"no view '{name}' on the screen");
            if (n < 0 || n >= found.Count)
                throw new DeviceError($"there are {found.Count} views '{name}'");
            return found[n] as T ?? throw new DeviceError($"'{args[0]}' is a {found[n].GetType().Name}");
        }

        /// <summary>A view is named by its id, or (one without an id, as "- Kind" on the screen) by its kind.</summary>
        static bool Named(View view, string name)
        {
            string id = Resources.NameOf(view.Id);
            return id != null ? id == name : view.Describe().Split(' ')[0] == name;
        }

        static void Menu(string[] args)
        {
            var top = Top() ?? throw new DeviceError("no activity is shown");
            var all = Shown(top.Content).Select(s => s.View).Concat(All(top.Content)).ToList();
            if (args.Length == 0)
            {
                var drawer = all.OfType<DrawerLayout>().FirstOrDefault() ?? throw new DeviceError("this screen has no drawer");
                drawer.OpenDrawer((int)GravityFlags.Start);
                return;
            }
            int id = Id(args[0]);
            if (((Menu)top.OptionsMenu).All.FirstOrDefault(i => i.ItemId == id && i.Visible) is IMenuItem item)
            {
                top.MenuItemSelected(item);
                return;
            }
            foreach (var nav in all.OfType<NavigationView>())
                if (((Menu)nav.Menu).All.FirstOrDefault(i => i.ItemId == id && i.Visible) is IMenuItem navItem)
                {
                    all.OfType<DrawerLayout>().FirstOrDefault()?.OpenDrawer((int)GravityFlags.Start);
                    Check(nav.SelectItem(navItem), "nothing reacts to that item");
                    return;
                }
            throw new DeviceError($"no menu item '{args[0]}'");
        }

        static int Id(string name)
        {
            try
            {
                return Resources.IdOf("id", name);
            }
            catch (KeyNotFoundException)
            {
                throw new DeviceError($"unknown id '{name}'");
            }
        }

        /// <summary>The camera or gallery answers the pending request with these image files.</summary>
        static void Image(string[] paths)
        {
            var request = Host.Pending ?? throw new DeviceError("no camera or gallery request is waiting");
            if (paths.Length == 0)
                throw new DeviceError("usage: image PATH ...");
            var files = paths.Select(Path.GetFullPath).ToList();
            foreach (var f in files.Where(f => !File.Exists(f)))
                throw new DeviceError($"no file {f}");
            if (request.Camera)
            {
                // The camera is not run: the first given file is copied over the output the
                // request named in MediaStore.ExtraOutput, and the answer is Ok with an Intent
                // that carries no data.
                if (!request.Intent.Extras.TryGetValue(Android.Provider.MediaStore.ExtraOutput, out var output) || output is not Android.Net.Uri uri)
                    throw new DeviceError("the camera request names no output file");
                File.Copy(files[0], uri.ToString().StartsWith("content:") ? FileProvider.PathOf(uri) : uri.Path, true);
                Host.Answer(Result.Ok, new Intent());
                return;
            }
            var uris = files.Select(f => Android.Net.Uri.FromFile(new Java.IO.File(f))).ToList();
            var data = new Intent();
            if (uris.Count == 1)
                data.SetData(uris[0]);
            else
                data.ClipData = new ClipData(uris);
            Host.Answer(Result.Ok, data);
        }

        static void Back()
        {
            if (Host.Pending != null)
            {
                Host.Answer(Result.Canceled, null);
                return;
            }
            var top = Top() ?? throw new DeviceError("no activity is shown");
            var dialog = TopDialog();
            if (dialog != null)
            {
                Check(dialog.Cancelable, "the dialog cannot be cancelled: choose a button");
                dialog.Cancel();
                return;
            }
            top.OnBackPressed();
        }

        // ---- the screen ----

        readonly struct Seen
        {
            public Seen(View view, int depth, int row) { View = view; Depth = depth; Row = row; }
            public View View { get; }
            public int Depth { get; }
            public int Row { get; }
        }

        /// <summary>The views the user sees: the open dialog's, else the top activity's.</summary>
        static IEnumerable<Seen> Shown()
        {
            var dialog = TopDialog();
            // Only a dialog's custom view is searched; its title, message, list items and buttons,
            // which are views on Android, are reached with the dialog command instead.
            return dialog != null ? (dialog.CustomView != null ? Shown(dialog.CustomView) : Enumerable.Empty<Seen>()) : Shown(Top()?.Content);
        }

        static IEnumerable<Seen> Shown(View root, int depth = 0, int row = -1)
        {
            if (root == null || root.Visibility != ViewStates.Visible)
                yield break;
            yield return new Seen(root, depth, row);
            if (root is ViewGroup group)
            {
                int i = 0;
                foreach (var child in group.ShownChildren.ToList())
                    foreach (var s in Shown(child, depth + 1, root is RecyclerView ? i++ : -1))
                        yield return s;
            }
        }

        /// <summary>Every view of the tree, seen or not (for the drawer's menu).</summary>
        static IEnumerable<View> All(View root)
        {
            if (root == null)
                yield break;
            yield return root;
            if (root is ViewGroup g)
                for (int i = 0; i < g.ChildCount; i++)
                    foreach (var v in All(g.GetChildAt(i)))
                        yield return v;
        }

        /// <summary>What the phone shows now, plus what happened since the last look (snackbars, toasts, notifications,
        /// intents sent out, crashes).</summary>
        public string Screen()
        {
            string screen = null;
            if (!Host.Invoke(() => screen = Draw(), Timeout))
                return $"error: the UI thread is still busy after {Timeout.TotalSeconds:0} s\n";
            return screen;
        }

        static string Draw()
        {
            var sb = new StringBuilder();
            var top = Top();
            if (top == null)
                sb.AppendLine("== no activity (the app is closed)");
            else
            {
                sb.Append("== ").Append(top.GetType().Name);
                if (Host.Stack.Count > 1)
                    sb.Append("   (task: ").Append(string.Join(" > ", Host.Stack.Select(a => a.GetType().Name))).Append(')');
                sb.AppendLine();
                if (top is FragmentActivity fa && fa.ShownFragments.Any())
                    sb.AppendLine("fragments: " + string.Join(", ", fa.ShownFragments.Select(f => f.GetType().Name)));
                if (top is AppCompatActivity ac && ac.Toolbar != null)
                    sb.AppendLine($"title: {ac.Toolbar.Title}");
                string menu = Items((Menu)top.OptionsMenu);
                if (menu.Length > 0)
                    sb.AppendLine("menu: " + menu);
                Views(sb, Shown(top.Content).ToList(), "  ");
                var dialog = TopDialog();
                if (dialog != null)
                {
                    sb.AppendLine("dialog" + (dialog.TitleText != null ? $": {dialog.TitleText}" : "") + (dialog.Cancelable ? "" : " (not cancelable)"));
                    if (dialog.Message != null)
                        sb.AppendLine("  " + dialog.Message.Replace("\n", "\n  "));
                    for (int i = 0; i < (dialog.Items?.Length ?? 0); i++)
                        sb.AppendLine($"  {i}: {(i == dialog.CheckedItem ? "(x)" : "( )")} {dialog.Items[i]}");
                    if (dialog.CustomView != null)
                        Views(sb, Shown(dialog.CustomView).ToList(), "  ");
                    if (dialog.Buttons.Count > 0)
                        sb.AppendLine("  buttons: " + string.Join("  ", dialog.Buttons.Values.Reverse().Select(b => $"[{b.label}]")));
                }
            }
            var current = Snackbar.Current;
            foreach (var s in Snackbar.Drain())
                sb.AppendLine($"snackbar: {s.Text}" + (s.ActionText != null ? $" [{s.ActionText}]" : "") + (s == current ? "" : " (gone)"));
            foreach (var t in Toast.Drain())
                sb.AppendLine($"toast: {t}");
            var (posted, shown) = NotificationManager.Drain();
            foreach (var n in posted)
                sb.AppendLine($"notification: {n}");
            foreach (var n in shown.Except(posted))
                sb.AppendLine($"notification (shown): {n}");
            while (Host.Outside.TryDequeue(out var o))
                sb.AppendLine($"sent out: {o}");
            if (Host.Pending != null)
                sb.AppendLine($"waiting for the {(Host.Pending.Camera ? "camera" : "gallery")}: answer with image PATH ... or back");
            if (!Host.Online)
                sb.AppendLine("(offline)");
            while (Host.Crashes.TryDequeue(out var c))
                sb.AppendLine($"CRASH: {c}");
            return sb.ToString();
        }

        static string Items(Menu menu)
        {
            return string.Join("  ", menu.All.Where(i => i.Visible && i.ItemId != 0).Select(i =>
                Resources.NameOf(i.ItemId) + (i.Title != null ? $" \"{i.Title}\"" : "") + (i.Checked ? " (x)" : "")));
        }

        static void Views(StringBuilder sb, List<Seen> seen, string indent)
        {
            var counts = seen.Where(s => s.View.Id != -1).GroupBy(s => s.View.Id).ToDictionary(g => g.Key, g => g.Count());
            var index = new Dictionary<int, int>();
            int rowDepth = -1;
            foreach (var s in seen)
            {
                string name = s.View.Id != -1 ? Resources.NameOf(s.View.Id) : null;
                if (name != null && counts[s.View.Id] > 1)
                {
                    index.TryGetValue(s.View.Id, out int k);
                    index[s.View.Id] = k + 1;
                    name += "#" + k;
                }
                if (s.Row >= 0)
                {
                    rowDepth = s.Depth;
                    sb.Append(indent).Append("  row ").Append(s.Row).AppendLine(":");
                }
                else if (s.Depth <= rowDepth)
                    rowDepth = -1;
                string pad = indent + (rowDepth >= 0 ? "    " : "");
                string details = s.View.Describe();
                bool plain = s.View.GetType() == typeof(View) || s.View.GetType() == typeof(ViewGroup) || s.View is LinearLayout || s.View is FrameLayout || s.View is RelativeLayout;
                if (name != null)
                    sb.Append(pad).Append(name).Append(' ').AppendLine(details);
                else if (!plain || details != s.View.GetType().Name)
                    sb.Append(pad).Append("- ").AppendLine(details);
                if (s.View is NavigationView nav)
                    sb.Append(pad).Append("  menu: ").AppendLine(Items((Menu)nav.Menu));
            }
        }
    }
}
