// Stand-in for Android.Views: views and view groups, the layout inflater over the layout XML,
// menus from menu XML, context menus, the action mode, the window and key events.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.OS;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public enum SoftInput { StateVisible = 4 }

    public class View : Java.Lang.Object
    {
        static int nextGeneratedId = 1;

        public View(Context context) { Context = context; }

        public Context Context { get; }
        public int Id { get; set; }
        public ViewGroup Parent { get; internal set; }
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        /// <summary>
        /// A new Binder on each read and never null here; Android gives the window's token, or null
        /// while the view is not attached.
        /// </summary>
        public IBinder WindowToken => new Binder();
        public string ContentDescription { get; set; }
        internal Java.Lang.Object ContextMenuOwner;

        public event EventHandler Click;

        public void SetVisibility(ViewStates visibility) { Visibility = visibility; }

        public static int GenerateViewId() { return System.Threading.Interlocked.Increment(ref nextGeneratedId) - 1; }

        public bool RequestFocus()
        {
            // Always succeeds here; Android returns false for a view that cannot take focus, such
            // as one that is not focusable or not visible.
            if (Context is App.Activity activity) activity.CurrentFocus = this;
            return true;
        }

        public bool PerformClick()
        {
            // This stub refuses disabled or hidden views and returns true even with no Click
            // handler; Android's PerformClick checks neither state and returns whether a listener
            // ran.
            if (!Enabled || Visibility != ViewStates.Visible) return false;
            Click?.Invoke(this, EventArgs.Empty);
            return true;
        }

        public T FindViewById<T>(int id) where T : View { return FindViewById(id) as T; }

        public virtual View FindViewById(int id) { return Id == id ? this : null; }

        // Every view in the tree under this one, itself first.
        public virtual IEnumerable<View> Tree() { yield return this; }
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public int ChildCount => children.Count;
        public View GetChildAt(int index) { return index >= 0 && index < children.Count ? children[index] : null; }

        public void AddView(View child)
        {
            if (child.Parent != null) throw new InvalidOperationException("The specified child already has a parent.");
            child.Parent = this;
            children.Add(child);
        }

        public void RemoveView(View child) { if (children.Remove(child)) child.Parent = null; }

        public void RemoveAllViews() { foreach (var child in children.ToList()) RemoveView(child); }

        public override View FindViewById(int id)
        {
            return Id == id ? this : children.Select(c => c.FindViewById(id)).FirstOrDefault(v => v != null);
        }

        public override IEnumerable<View> Tree() { return new View[] { this }.Concat(children.SelectMany(c => c.Tree())); }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context context;

        public LayoutInflater(Context context) { this.context = context; }

        public View Inflate(int resource, ViewGroup root) { return Inflate(resource, root, root != null); }

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Build(Resources.Xml(resource, "layout"));
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        // Element names are widget classes: a plain name is an Android.Widget class (or View),
        // a dotted one names its package, as android.support.v7.widget.ListViewCompat.
        View Build(XElement element)
        {
            var name = element.Name.LocalName.Split('.').Last();
            // An element naming no known view type throws InvalidOperationException here, where
            // Android throws InflateException.
            var type = typeof(View).Assembly.GetTypes().First(t => t.Name == name && typeof(View).IsAssignableFrom(t));
            var view = (View)Activator.CreateInstance(type, context);
            view.Id = Resources.IdAttr(element);
            var visibility = Resources.Attr(element, "visibility");
            if (visibility != null) view.Visibility = visibility == "gone" ? ViewStates.Gone : visibility == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            view.ContentDescription = Resources.Text(Resources.Attr(element, "contentDescription"));
            if (view is Widget.TextView text) text.Text = Resources.Text(Resources.Attr(element, "text")) ?? "";
            if (view is ViewGroup group)
                foreach (var child in element.Elements()) group.AddView(Build(child));
            return view;
        }
    }

    public class MenuInflater : Java.Lang.Object
    {
        public void Inflate(int menuRes, IMenu menu)
        {
            foreach (var item in Resources.Xml(menuRes, "menu").Elements("item"))
                ((Menu)menu).Add(Resources.IdAttr(item), Resources.Text(Resources.Attr(item, "title")));
        }
    }

    public interface IMenu
    {
        IMenuItem Add(Java.Lang.ICharSequence title);
    }

    public interface IContextMenu : IMenu { }

    public interface IContextMenuContextMenuInfo { }

    public interface IMenuItem
    {
        int ItemId { get; }
        Java.Lang.ICharSequence TitleFormatted { get; }
        IContextMenuContextMenuInfo MenuInfo { get; }
    }

    public class MenuItem : Java.Lang.Object, IMenuItem
    {
        public int ItemId { get; internal set; }
        public string Title { get; internal set; }
        public Java.Lang.ICharSequence TitleFormatted => new Java.Lang.String(Title);
        public IContextMenuContextMenuInfo MenuInfo { get; internal set; }
    }

    // A menu, a context menu or an action mode's menu: its items in order.
    public class Menu : Java.Lang.Object, IContextMenu
    {
        public readonly List<MenuItem> Items = new List<MenuItem>();
        internal IContextMenuContextMenuInfo MenuInfo;

        public IMenuItem Add(Java.Lang.ICharSequence title) { return Add(0, title.ToString()); }

        internal MenuItem Add(int id, string title)
        {
            var item = new MenuItem { ItemId = id, Title = title, MenuInfo = MenuInfo };
            Items.Add(item);
            return item;
        }
    }

    public class ActionMode : Java.Lang.Object
    {
        public readonly Menu Menu = new Menu();
        internal ICallback Callback;
        internal Widget.AbsListView List;

        public string Title { get; set; }
        public MenuInflater MenuInflater => new MenuInflater();

        public void Finish()
        {
            if (List?.ActionMode != this) return;
            List.ActionMode = null;
            Callback.OnDestroyActionMode(this);
            List.ClearChoices();
        }

        public interface ICallback
        {
            bool OnActionItemClicked(ActionMode mode, IMenuItem item);
            bool OnCreateActionMode(ActionMode mode, IMenu menu);
            void OnDestroyActionMode(ActionMode mode);
            bool OnPrepareActionMode(ActionMode mode, IMenu menu);
        }
    }

    public class KeyEvent : Java.Lang.Object { }

    public class Window : Java.Lang.Object
    {
        public SoftInput SoftInputMode { get; private set; }
        public void SetSoftInputMode(SoftInput mode) { SoftInputMode = mode; }
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction { Done = 6, Go = 2, Search = 3 }

    public class InputMethodManager : Java.Lang.Object
    {
        internal static readonly InputMethodManager Instance = new InputMethodManager();
        public bool HideSoftInputFromWindow(IBinder windowToken, int flags) { return true; }
    }
}
