// The device stand-in: a console phone. It boots the app as Android does (manifest, providers,
// the MainLauncher activity), runs the main thread, prints the screen as text and takes the
// user's touches as typed commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Android;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace Device
{
    public static class Program
    {
        static Menu contextMenu;
        static AbsListView contextMenuList;
        static bool quit;

        public static int Main(string[] args)
        {
            // The app's data goes under a .reader-device folder in the user's home, or under the
            // folder after --data (the last one if given twice), not in a per-app data directory
            // as on Android.
            var dataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".reader-device");
            for (int i = 0; i + 1 < args.Length; i++)
                if (args[i] == "--data") dataDir = args[i + 1];

            Application.Start(dataDir);
            // The system's notification shade shows each notification as it is posted.
            NotificationManager.Notified += (id, note) => Console.WriteLine($"  [notification {id}] {Notice(note)}");
            Looper.Post(() => Activity.Launch(new Intent(Application.Instance, Application.MainLauncher)));
            new Thread(ReadCommands) { IsBackground = true }.Start();

            string shown = null;
            while (!quit && !Activity.TaskEnded)
            {
                Looper.RunPending(150, 1000);
                lock (Toast.Shown)
                {
                    foreach (var toast in Toast.Shown) Console.WriteLine("  [toast] " + toast);
                    Toast.Shown.Clear();
                }
                var screen = Screen();
                if (screen != shown) Console.Write(screen);
                shown = screen;
            }
            Console.WriteLine(Activity.TaskEnded ? "(the app has ended)" : "(quit)");
            return 0;
        }

        static void ReadCommands()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var command = line.Trim();
                if (command.Length == 0) continue;
                Looper.Post(() =>
                {
                    Console.WriteLine("> " + command);
                    try { Run(command); }
                    catch (Exception exception) when (exception is ArgumentException || exception is FormatException || exception is InvalidCastException || exception is InvalidOperationException)
                    {
                        Console.WriteLine("! " + exception.Message);
                    }
                });
            }
            Looper.Post(() => quit = true);
        }

        // The views a user can reach, numbered from 1: the activity's, then an open dialog's.
        static List<View> Numbered()
        {
            var activity = Activity.Current;
            if (activity == null) return new List<View>();
            var views = activity.ContentView.Tree().Where(IsShownWidget).ToList();
            if (activity.Shown.LastOrDefault() is AlertDialog dialog && dialog.View != null)
                views.AddRange(dialog.View.Tree().Where(IsShownWidget));
            return views;
        }

        static bool IsShownWidget(View view)
        {
            // Views are numbered whatever their Visibility, and Describe marks hidden ones, so a
            // gone or invisible view can still be tapped or typed into here, unlike on Android,
            // where such a view takes no touch.
            return view.GetType() != typeof(View) && (!(view is ViewGroup) || view is AdapterView);
        }

        static View ViewNumber(string number)
        {
            var views = Numbered();
            var n = int.Parse(number);
            if (n < 1 || n > views.Count) throw new ArgumentException("No view " + number);
            return views[n - 1];
        }

        static void Run(string command)
        {
            var parts = command.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            var verb = parts[0].ToLowerInvariant();
            var activity = Activity.Current;
            switch (verb)
            {
                case "quit":
                    quit = true;
                    break;
                case "tap":
                case "check":
                    if (!ViewNumber(parts[1]).PerformClick()) Console.WriteLine("! not enabled");
                    break;
                case "text":
                    ((TextView)ViewNumber(parts[1])).Text = parts.Length > 2 ? parts[2] : "";
                    break;
                case "search":
                    ((TextView)ViewNumber(parts[1])).OnEditorAction(ImeAction.Search);
                    break;
                case "pick":
                    var view = ViewNumber(parts[1]);
                    var position = int.Parse(parts[2]);
                    if (view is Spinner spinner) spinner.SetSelection(position, false);
                    else if (view is AbsListView list && list.ActionMode != null) list.SetItemChecked(position, !list.CheckedItemPositions.Get(position));
                    else ((AdapterView)view).PerformItemClick(position);
                    break;
                case "long":
                    contextMenuList = (AbsListView)ViewNumber(parts[1]);
                    contextMenu = contextMenuList.PerformLongPress(int.Parse(parts[2]));
                    break;
                case "menu":
                    SelectMenuItem(activity, command.Substring(4).Trim());
                    break;
                case "button":
                    var dialog = activity?.Shown.LastOrDefault() as AlertDialog ?? throw new ArgumentException("No dialog is open");
                    dialog.Click(command.Substring(6).Trim());
                    break;
                case "back":
                    var top = activity?.Shown.LastOrDefault();
                    var modal = ModalList(activity);
                    if (top is AlertDialog open) open.Dismiss();
                    else if (top != null) activity.Shown.Remove(top);
                    else if (contextMenu != null) contextMenu = null;
                    else if (modal != null) modal.ActionMode.Finish();
                    else activity?.Finish();
                    break;
                default:
                    throw new ArgumentException("Commands: tap N, long N ITEM, text N WORDS, pick N POSITION, check N, search N, menu TITLE, button LABEL, back, quit");
            }
        }

        static void SelectMenuItem(Activity activity, string title)
        {
            Func<Menu, MenuItem> find = menu => menu?.Items.FirstOrDefault(i => string.Equals(i.Title, title, StringComparison.OrdinalIgnoreCase));
            if (activity?.Shown.LastOrDefault() is PopupMenu popup && find((Menu)popup.Menu) is MenuItem popupItem)
            {
                popup.Select(popupItem);
                return;
            }
            if (find(contextMenu) is MenuItem contextItem)
            {
                contextMenu = null;
                contextMenuList.SelectContextItem(contextItem);
                return;
            }
            var modal = ModalList(activity);
            if (modal != null && find(modal.ActionMode.Menu) is MenuItem actionItem)
            {
                modal.SelectActionItem(actionItem);
                return;
            }
            throw new ArgumentException("No menu item " + title);
        }

        // The list whose action mode is open, if any.
        static AbsListView ModalList(Activity activity)
        {
            return activity?.ContentView.Tree().OfType<AbsListView>().FirstOrDefault(l => l.ActionMode != null);
        }

        static string Screen()
        {
            var activity = Activity.Current;
            var text = new StringBuilder();
            if (activity == null) return "";
            text.AppendLine().AppendLine("== " + activity.Title + " ==");
            int n = 0;
            foreach (var view in Numbered()) text.AppendLine($"{++n,3} {Describe(view)}");
            foreach (var shown in activity.Shown)
            {
                if (shown is AlertDialog dialog)
                {
                    text.AppendLine($"  [dialog] {dialog.Title}");
                    if (dialog.Message != null) text.AppendLine("    " + dialog.Message.Replace("\n", "\n    "));
                    text.AppendLine("    buttons: " + string.Join(" ", dialog.Buttons.Select(b => "[" + b.Label + "]")));
                }
                else if (shown is PopupMenu popup)
                    text.AppendLine("  [popup menu] " + string.Join(" | ", ((Menu)popup.Menu).Items.Select(i => i.Title)));
            }
            if (contextMenu != null) text.AppendLine("  [context menu] " + string.Join(" | ", contextMenu.Items.Select(i => i.Title)));
            var modal = ModalList(activity);
            if (modal != null) text.AppendLine($"  [action mode] {modal.ActionMode.Title}: " + string.Join(" | ", modal.ActionMode.Menu.Items.Select(i => i.Title)));
            lock (NotificationManager.Posted)
                foreach (var posted in NotificationManager.Posted)
                    text.AppendLine($"  [notification {posted.Key}] {Notice(posted.Value)}");
            return text.ToString();
        }

        static string Notice(Notification note)
        {
            var progress = note.ProgressMax > 0 ? $" ({note.Progress}/{note.ProgressMax})" : "";
            return $"{note.Title}: {note.Text}{progress}{(note.Ongoing ? " ongoing" : "")}";
        }

        static string Describe(View view)
        {
            var line = new StringBuilder(view.GetType().Name);
            var id = Resources.IdName(view.Id);
            if (id != null) line.Append(" #" + id);
            if (view is TextView textView && !(view is CheckBox && textView.Text == "")) line.Append($" \"{Shorten(textView.Text)}\"");
            else if (view.ContentDescription != null) line.Append($" ({view.ContentDescription})");
            if (!view.Enabled) line.Append(" [disabled]");
            if (view.Visibility != ViewStates.Visible) line.Append(" [" + view.Visibility.ToString().ToLowerInvariant() + "]");
            if (view is CheckBox box) line.Append(box.Checked ? " [checked]" : " [unchecked]");
            if (view is ProgressBar bar && view.Visibility == ViewStates.Visible) line.Append(bar.Indeterminate ? " [busy]" : $" [{bar.Progress}/{bar.Max}]");
            if (view is AdapterView adapterView && adapterView.Adapter != null)
            {
                var adapter = adapterView.Adapter;
                if (view is Spinner spinner)
                    line.Append($" [{ItemText(adapterView, spinner.SelectedItemPosition)}] of {adapter.Count}");
                else
                    for (int i = 0; i < adapter.Count; i++)
                    {
                        var list = view as AbsListView;
                        var mark = list != null && list.CheckedItemPositions.Get(i) ? "[x] " : "";
                        line.Append($"\n      {i}: {mark}{Shorten(ItemText(adapterView, i)).Replace("\n", " / ")}");
                    }
            }
            return line.ToString();
        }

        static string ItemText(AdapterView view, int position)
        {
            if (position < 0) return "";
            var item = view.Adapter.GetView(position, null, view);
            return string.Join(" / ", item.Tree().OfType<TextView>().Select(t => t.Text));
        }

        static string Shorten(string text)
        {
            text = text ?? "";
            return text.Length > 400 ? text.Substring(0, 400) + "..." : text;
        }
    }
}
