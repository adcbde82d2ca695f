// Stand-in for Android.Widget (and Android.Text, Android.Util): the widgets the app uses, list and
// spinner adapters, the popup menu and toasts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.Text
{
    [Flags]
    public enum InputTypes { ClassText = 1, TextVariationUri = 0x10 }
}

namespace Android.Util
{
    public class SparseBooleanArray : Java.Lang.Object
    {
        readonly SortedDictionary<int, bool> values = new SortedDictionary<int, bool>();
        public int Size() { return values.Count; }
        public int KeyAt(int index) { return values.Keys.ElementAt(index); }
        public bool ValueAt(int index) { return values.Values.ElementAt(index); }
        public bool Get(int key) { return values.TryGetValue(key, out var value) && value; }
        internal void Put(int key, bool value) { values[key] = value; }
        internal void Clear() { values.Clear(); }
    }
}

namespace Android.Widget
{
    public class TextView : View
    {
        IOnEditorActionListener editorActionListener;

        public TextView(Context context) : base(context) { }

        public string Text { get; set; } = "";
        public Text.InputTypes InputType { get; set; }

        public void SetOnEditorActionListener(IOnEditorActionListener listener) { editorActionListener = listener; }

        public bool OnEditorAction(Views.InputMethods.ImeAction action)
        {
            return editorActionListener?.OnEditorAction(this, action, null) ?? false;
        }

        public interface IOnEditorActionListener
        {
            bool OnEditorAction(TextView v, Views.InputMethods.ImeAction actionId, KeyEvent e);
        }
    }

    public class EditText : TextView { public EditText(Context context) : base(context) { } }

    public class Button : TextView { public Button(Context context) : base(context) { } }

    public class CheckBox : Button
    {
        public CheckBox(Context context) : base(context) { Click += (s, e) => Checked = !Checked; }
        public bool Checked { get; set; }
    }

    public class ImageView : View { public ImageView(Context context) : base(context) { } }

    public class ImageButton : ImageView { public ImageButton(Context context) : base(context) { } }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
        public int Progress { get; set; }
        public int Max { get; set; } = 100;
        public bool Indeterminate { get; set; }
        public void SetProgress(int progress, bool animate) { Progress = Math.Max(0, Math.Min(Max, progress)); }
    }

    public class LinearLayout : ViewGroup { public LinearLayout(Context context) : base(context) { } }

    public class FrameLayout : ViewGroup { public FrameLayout(Context context) : base(context) { } }

    public interface IListAdapter
    {
        int Count { get; }
        View GetView(int position, View convertView, ViewGroup parent);
        long GetItemId(int position);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        public abstract int Count { get; }
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public abstract long GetItemId(int position);
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    // Shows each item's text in a copy of the given layout, whose root is a TextView.
    public class ArrayAdapter : BaseAdapter
    {
        readonly Context context;
        readonly int resource;
        readonly IList items;

        public ArrayAdapter(Context context, int resource, IList items)
        {
            this.context = context;
            this.resource = resource;
            this.items = items;
        }

        public override int Count => items.Count;
        public override long GetItemId(int position) { return position; }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A layout whose root is not a TextView throws InvalidCastException here; Android's
            // ArrayAdapter throws IllegalStateException for it.
            var view = (TextView)(convertView ?? new LayoutInflater(context).Inflate(resource, parent, false));
            view.Text = items[position]?.ToString();
            return view;
        }
    }

    public enum ChoiceMode { None = 0, Single = 1, Multiple = 2, MultipleModal = 3 }

    public class AdapterView : ViewGroup
    {
        IListAdapter adapter;

        public AdapterView(Context context) : base(context) { }

        public IListAdapter Adapter
        {
            get => adapter;
            set { adapter = value; OnAdapterChanged(); }
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        protected virtual void OnAdapterChanged() { }

        public bool PerformItemClick(int position)
        {
            if (ItemClick == null) return false;
            ItemClick(this, new ItemClickEventArgs(position));
            return true;
        }

        protected void RaiseItemSelected(int position) { ItemSelected?.Invoke(this, new ItemSelectedEventArgs(position)); }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(int position) { Position = position; }
            public int Position { get; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(int position) { Position = position; }
            public int Position { get; }
        }

        public class AdapterContextMenuInfo : Java.Lang.Object, IContextMenuContextMenuInfo
        {
            public AdapterContextMenuInfo(int position) { Position = position; }
            public int Position { get; }
        }
    }

    // Selection changes are told after the current work on the main thread, as Android tells them
    // at the next layout, and only when the selection differs from the one last told.
    public class Spinner : AdapterView
    {
        int notifiedPosition = -1;
        bool checkPosted;

        public Spinner(Context context) : base(context) { }

        public int SelectedItemPosition { get; private set; } = -1;

        protected override void OnAdapterChanged()
        {
            notifiedPosition = -1;
            SelectedItemPosition = (Adapter?.Count ?? 0) > 0 ? 0 : -1;
            PostSelectionCheck();
        }

        public void SetSelection(int position, bool animate)
        {
            if (Adapter == null || position < 0 || position >= Adapter.Count) return;
            SelectedItemPosition = position;
            PostSelectionCheck();
        }

        void PostSelectionCheck()
        {
            if (checkPosted) return;
            checkPosted = true;
            Looper.Post(() =>
            {
                checkPosted = false;
                if (SelectedItemPosition >= 0 && SelectedItemPosition != notifiedPosition)
                {
                    notifiedPosition = SelectedItemPosition;
                    RaiseItemSelected(SelectedItemPosition);
                }
            });
        }
    }

    public class AbsListView : AdapterView
    {
        IMultiChoiceModeListener multiChoiceModeListener;

        public AbsListView(Context context) : base(context) { }

        public ChoiceMode ChoiceMode { get; set; }
        public Util.SparseBooleanArray CheckedItemPositions { get; } = new Util.SparseBooleanArray();
        public int CheckedItemCount => Enumerable.Range(0, CheckedItemPositions.Size()).Count(CheckedItemPositions.ValueAt);
        public ActionMode ActionMode { get; internal set; }

        public void SetMultiChoiceModeListener(IMultiChoiceModeListener listener) { multiChoiceModeListener = listener; }

        protected override void OnAdapterChanged() { ActionMode?.Finish(); ClearChoices(); }

        internal void ClearChoices() { CheckedItemPositions.Clear(); }

        // In the multi-choice modal mode, checking an item starts the action mode; unchecking the
        // last one ends it.
        public void SetItemChecked(int position, bool value)
        {
            if (ChoiceMode == ChoiceMode.None) return;
            if (ChoiceMode == ChoiceMode.MultipleModal && value && ActionMode == null)
            {
                // OnPrepareActionMode is never called in this stub; Android calls it after
                // OnCreateActionMode when the mode starts.
                var mode = new ActionMode { Callback = multiChoiceModeListener, List = this };
                if (!multiChoiceModeListener.OnCreateActionMode(mode, mode.Menu)) return;
                ActionMode = mode;
            }
            // An unchanged state returns without telling the listener; Android calls
            // OnItemCheckedStateChanged even then.
            if (CheckedItemPositions.Get(position) == value) return;
            // In Single mode this stub keeps earlier positions checked; Android clears them so
            // that at most one stays checked.
            CheckedItemPositions.Put(position, value);
            if (ActionMode != null)
            {
                multiChoiceModeListener.OnItemCheckedStateChanged(ActionMode, position, Adapter.GetItemId(position), value);
                if (CheckedItemCount == 0) ActionMode.Finish();
            }
        }

        // A long press: the action mode in the multi-choice modal mode, else the context menu of
        // whoever registered the list for one.
        public Menu PerformLongPress(int position)
        {
            if (ChoiceMode == ChoiceMode.MultipleModal)
            {
                SetItemChecked(position, true);
                return null;
            }
            if (ContextMenuOwner == null) return null;
            var menu = new Menu { MenuInfo = new AdapterContextMenuInfo(position) };
            if (ContextMenuOwner is Android.Support.V4.App.Fragment fragment) fragment.OnCreateContextMenu(menu, this, menu.MenuInfo);
            else ((Activity)ContextMenuOwner).OnCreateContextMenu(menu, this, menu.MenuInfo);
            return menu;
        }

        public void SelectContextItem(IMenuItem item)
        {
            if (ContextMenuOwner is Android.Support.V4.App.Fragment fragment) fragment.OnContextItemSelected(item);
            else ((Activity)ContextMenuOwner).OnContextItemSelected(item);
        }

        public void SelectActionItem(IMenuItem item)
        {
            // A true result from OnActionItemClicked ends the mode here; on Android it only marks
            // the click as handled, and the mode stays until the app finishes it.
            if (ActionMode != null && multiChoiceModeListener.OnActionItemClicked(ActionMode, item) && ActionMode != null)
                ActionMode.Finish();
        }

        public interface IMultiChoiceModeListener : ActionMode.ICallback
        {
            void OnItemCheckedStateChanged(ActionMode mode, int position, long id, bool @checked);
        }
    }

    public class ListView : AbsListView { public ListView(Context context) : base(context) { } }

    public class PopupMenu : Java.Lang.Object
    {
        readonly Context context;

        public PopupMenu(Context context, View anchor) { this.context = context; }

        public IMenu Menu { get; } = new Views.Menu();
        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;

        public void Show() { ((Activity)context).Shown.Add(this); }

        public void Select(IMenuItem item)
        {
            ((Activity)context).Shown.Remove(this);
            MenuItemClick?.Invoke(this, new MenuItemClickEventArgs(item));
        }

        public class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(IMenuItem item) { Item = item; }
            public IMenuItem Item { get; }
        }
    }

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        public static readonly List<string> Shown = new List<string>();
        string text;

        public static Toast MakeText(Context context, int resId, ToastLength duration) { return new Toast { text = context.GetString(resId) }; }

        /// <summary>
        /// Show only records the text in Shown, under its lock; nothing is displayed and the
        /// duration is ignored.
        /// </summary>
        public void Show() { lock (Shown) Shown.Add(text); }
    }
}
