// Stand-in for the Xamarin Android support libraries: fragments and their transactions, the
// AppCompat activity and alert dialog, notification builder and the support widgets.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.Support.V4.App
{
    using View = Android.Views.View;

    public class Fragment : Java.Lang.Object
    {
        FragmentManager childFragmentManager;

        public Bundle Arguments { get; set; }
        public FragmentActivity Activity { get; internal set; }
        public Context Context => Activity;
        public View View { get; internal set; }
        public bool IsResumed { get; private set; }
        internal int ContainerId;

        public FragmentManager ChildFragmentManager => childFragmentManager ??= new FragmentManager(Activity, this);

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) { return null; }
        public virtual void OnResume() { }
        public virtual void OnDestroyView() { }
        public virtual void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo) { }
        public virtual bool OnContextItemSelected(IMenuItem item) { return false; }

        public void RegisterForContextMenu(View view) { view.ContextMenuOwner = this; }

        internal void PerformResume()
        {
            IsResumed = true;
            OnResume();
        }

        internal void PerformDestroyView()
        {
            childFragmentManager?.DestroyAll();
            childFragmentManager = null;
            // IsResumed goes false here without any OnPause call; the support library pauses a
            // fragment before calling OnDestroyView.
            IsResumed = false;
            View?.Parent?.RemoveView(View);
            OnDestroyView();
            View = null;
        }
    }

    // Transactions run on the main thread after the current work, as Android runs commits.
    public class FragmentManager : Java.Lang.Object
    {
        readonly FragmentActivity activity;
        readonly Fragment parent;
        readonly List<Fragment> added = new List<Fragment>();
        bool destroyed;

        internal FragmentManager(FragmentActivity activity, Fragment parent)
        {
            this.activity = activity;
            this.parent = parent;
        }

        public FragmentTransaction BeginTransaction() { return new FragmentTransaction(this); }

        internal void Execute(List<Action<FragmentManager>> operations)
        {
            // Work for a destroyed manager is dropped silently here; the support library throws
            // IllegalStateException when a transaction is committed to a destroyed one.
            if (destroyed) return;
            foreach (var operation in operations) operation(this);
        }

        internal void Replace(int containerViewId, Fragment fragment)
        {
            var root = parent == null ? activity.ContentView : parent.View;
            if (!(root?.FindViewById(containerViewId) is ViewGroup container))
                throw new ArgumentException($"No view found for id 0x{containerViewId:x} for fragment {fragment.GetType().Name}");
            foreach (var old in added.Where(f => f.ContainerId == containerViewId).ToList()) Remove(old);
            fragment.Activity = activity;
            fragment.ContainerId = containerViewId;
            added.Add(fragment);
            // Only OnCreateView runs here, with a null saved state, and then OnResume if resumed;
            // the support library also runs OnAttach, OnCreate, OnViewCreated, OnActivityCreated
            // and OnStart.
            fragment.View = fragment.OnCreateView(activity.LayoutInflater, container, null);
            if (fragment.View != null) container.AddView(fragment.View);
            if (activity.IsResumed && (parent == null || parent.IsResumed)) fragment.PerformResume();
        }

        internal void Remove(Fragment fragment)
        {
            if (added.Remove(fragment)) fragment.PerformDestroyView();
        }

        internal void DestroyAll()
        {
            destroyed = true;
            foreach (var fragment in added.ToList()) Remove(fragment);
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager manager;
        readonly List<Action<FragmentManager>> operations = new List<Action<FragmentManager>>();

        internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment)
        {
            operations.Add(m => m.Replace(containerViewId, fragment));
            return this;
        }

        public FragmentTransaction Remove(Fragment fragment)
        {
            operations.Add(m => m.Remove(fragment));
            return this;
        }

        public int Commit()
        {
            Looper.Post(() => manager.Execute(operations));
            // Always 0 here; the support library returns a negative number when the transaction
            // was not added to the back stack.
            return 0;
        }
    }

    public class FragmentActivity : Activity
    {
        FragmentManager supportFragmentManager;
        public FragmentManager SupportFragmentManager => supportFragmentManager ??= new FragmentManager(this, null);
    }

    public static class NotificationCompat
    {
        public class Builder : Java.Lang.Object
        {
            readonly Notification values = new Notification();

            /// <summary>
            /// The context and channel id are ignored in this stub; the support library keeps the
            /// channel id for the built notification.
            /// </summary>
            public Builder(Context context, string channelId) { }

            public Builder SetContentTitle(string title) { values.Title = title; return this; }
            public Builder SetContentText(string text) { values.Text = text; return this; }
            public Builder SetSmallIcon(int icon) { values.SmallIcon = icon; return this; }
            public Builder SetOngoing(bool ongoing) { values.Ongoing = ongoing; return this; }

            public Builder SetProgress(int max, int progress, bool indeterminate)
            {
                values.ProgressMax = max;
                values.Progress = progress;
                values.Indeterminate = indeterminate;
                return this;
            }

            public Notification Build()
            {
                return new Notification
                {
                    Title = values.Title, Text = values.Text, SmallIcon = values.SmallIcon, Ongoing = values.Ongoing,
                    ProgressMax = values.ProgressMax, Progress = values.Progress, Indeterminate = values.Indeterminate
                };
            }
        }
    }
}

namespace Android.Support.V7.App
{
    using View = Android.Views.View;

    public class AppCompatActivity : V4.App.FragmentActivity { }

    public class AlertDialog : Java.Lang.Object, IDialogInterface
    {
        readonly Activity owner;
        IDialogInterfaceOnDismissListener dismissListener;

        AlertDialog(Activity owner) { this.owner = owner; }

        public string Title { get; private set; }
        public string Message { get; private set; }
        public View View { get; private set; }
        public readonly List<(string Label, int Which, EventHandler<DialogClickEventArgs> Handler)> Buttons =
            new List<(string, int, EventHandler<DialogClickEventArgs>)>();

        public void Show() { owner.Shown.Add(this); }

        public void Dismiss()
        {
            if (owner.Shown.Remove(this)) dismissListener?.OnDismiss(this);
        }

        // A button runs its handler, then closes the dialog.
        public void Click(string label)
        {
            var button = Buttons.First(b => string.Equals(b.Label, label, StringComparison.OrdinalIgnoreCase));
            button.Handler?.Invoke(this, new DialogClickEventArgs(button.Which));
            Dismiss();
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog dialog;

            /// <summary>
            /// Only an Activity works as the context here, as the cast throws for any other; the
            /// support library accepts any Context.
            /// </summary>
            public Builder(Context context) { dialog = new AlertDialog((Activity)context); }

            public Builder SetTitle(int titleId) { dialog.Title = dialog.owner.GetString(titleId); return this; }
            public Builder SetTitle(string title) { dialog.Title = title; return this; }
            /// <summary>
            /// The icon is ignored in this stub.
            /// </summary>
            public Builder SetIcon(int iconId) { return this; }
            public Builder SetMessage(int messageId) { dialog.Message = dialog.owner.GetString(messageId); return this; }
            public Builder SetMessage(string message) { dialog.Message = message; return this; }
            public Builder SetView(View view) { dialog.View = view; return this; }
            public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener listener) { dialog.dismissListener = listener; return this; }

            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.Buttons.Add((dialog.owner.GetString(textId), -1, handler));
                return this;
            }

            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.Buttons.Add((dialog.owner.GetString(textId), -2, handler));
                return this;
            }

            public AlertDialog Create() { return dialog; }

            public AlertDialog Show()
            {
                dialog.Show();
                return dialog;
            }
        }
    }
}

namespace Android.Support.V7.Widget
{
    public class ListViewCompat : ListView { public ListViewCompat(Context context) : base(context) { } }
}

namespace Android.Support.V4.Widget
{
    public class NestedScrollView : FrameLayout { public NestedScrollView(Context context) : base(context) { } }
}

namespace Android.Support.Design.Widget
{
    public class FloatingActionButton : ImageButton { public FloatingActionButton(Context context) : base(context) { } }
}

// Namespaces the code imports without naming a type of theirs.
namespace Android.Support.V4.View { internal static class Namespace { } }

namespace Android.Support.Design.Internal { internal static class Namespace { } }
