// Stand-in for Android's activities: one task (a stack of activities), their lifecycle as Android
// calls it, results between them, and what each shows (views, dialogs, menus). Starting and
// finishing run on the main thread after the current work, as Android posts them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1 }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    public partial class Activity : Context
    {
        public static readonly List<Activity> BackStack = new List<Activity>();
        public static Activity Current => BackStack.LastOrDefault();
        public static bool TaskEnded { get; private set; }

        // The dialogs and popup menus shown over this activity, the last on top.
        public readonly List<Java.Lang.Object> Shown = new List<Java.Lang.Object>();
        readonly FrameLayout content;
        Activity caller;
        int requestCode = -1;
        Result resultCode = Result.Canceled;
        Intent resultData;

        public Activity() { content = new FrameLayout(this); }

        public Intent Intent { get; set; }
        public string Title { get; set; }
        public bool IsResumed { get; private set; }
        public bool IsFinishing { get; private set; }
        public bool IsDestroyed { get; private set; }
        public ViewGroup ContentView => content;
        public View CurrentFocus { get; internal set; }
        public Window Window { get; } = new Window();
        public LayoutInflater LayoutInflater => new LayoutInflater(this);
        public MenuInflater MenuInflater => new MenuInflater();

        /// <summary>
        /// The base lifecycle methods here do nothing and check nothing, so an override that skips
        /// its base call still works, unlike Android, which throws SuperNotCalledException when
        /// OnCreate, OnStart, OnResume, OnPause, OnStop or OnDestroy leaves out the base call.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo) { }
        public virtual bool OnContextItemSelected(IMenuItem item) { return false; }

        public void SetContentView(int layoutResID)
        {
            content.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, content, true);
        }

        public T FindViewById<T>(int id) where T : View { return content.FindViewById<T>(id); }

        public void SetTitle(int titleId) { Title = GetString(titleId); }

        public void RegisterForContextMenu(View view) { view.ContextMenuOwner = this; }

        public void StartActivity(Type type) { StartActivity(new Intent(this, type)); }

        public void StartActivity(Intent intent) { StartActivityForResult(intent, -1); }

        public void StartActivityForResult(Type type, int requestCode) { StartActivityForResult(new Intent(this, type), requestCode); }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            // Only a missing component throws here. Every intent without one throws, even an
            // ActionView intent with a URI, which Android would resolve to another app through
            // intent filters.
            if (intent.Component == null) throw new ActivityNotFoundException("No Activity found to handle " + intent);
            // A new task of an app whose task is running brings that task forward: nothing to show here.
            if (intent.Flags.HasFlag(ActivityFlags.NewTask) && BackStack.Any(a => a.GetType() == intent.Component)) return;
            Looper.Post(() => Launch(intent, this, requestCode));
        }

        // Starts the activity the intent names on top of the task.
        public static Activity Launch(Intent intent, Activity caller = null, int requestCode = -1)
        {
            var previous = Current;
            previous?.PerformPause();
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            activity.caller = caller;
            activity.requestCode = requestCode;
            activity.Title = intent.Component.GetCustomAttribute<ActivityAttribute>()?.Label ?? intent.Component.Name;
            TaskEnded = false;
            BackStack.Add(activity);
            activity.OnCreate(null);
            if (!activity.IsFinishing)
            {
                activity.OnStart();
                activity.PerformResume();
            }
            previous?.OnStop();
            return activity;
        }

        public void SetResult(Result resultCode, Intent data)
        {
            this.resultCode = resultCode;
            resultData = data;
        }

        public void Finish()
        {
            IsFinishing = true;
            Looper.Post(() =>
            {
                if (IsDestroyed) return;
                var wasTop = Current == this;
                if (IsResumed) PerformPause();
                BackStack.Remove(this);
                var below = Current;
                if (wasTop && below != null)
                {
                    below.OnStart();
                    if (below == caller && requestCode >= 0) below.OnActivityResult(requestCode, resultCode, resultData);
                    below.PerformResume();
                }
                PerformDestroy();
                if (BackStack.Count == 0) TaskEnded = true;
            });
        }

        public void Recreate()
        {
            Looper.Post(() =>
            {
                if (IsDestroyed) return;
                var index = BackStack.IndexOf(this);
                if (IsResumed) PerformPause();
                PerformDestroy();
                var fresh = (Activity)Activator.CreateInstance(GetType());
                fresh.Intent = Intent;
                fresh.caller = caller;
                fresh.requestCode = requestCode;
                fresh.Title = Title;
                BackStack[index] = fresh;
                // OnCreate gets null here, as in Launch. Android instead passes a recreated
                // activity the bundle its predecessor filled in OnSaveInstanceState.
                fresh.OnCreate(null);
                fresh.OnStart();
                if (Current == fresh) fresh.PerformResume();
            });
        }

        public void FinishAndRemoveTask()
        {
            IsFinishing = true;
            Looper.Post(() =>
            {
                foreach (var activity in BackStack.AsEnumerable().Reverse().ToList())
                {
                    if (activity.IsResumed) activity.PerformPause();
                    activity.PerformDestroy();
                }
                BackStack.Clear();
                TaskEnded = true;
            });
        }

        void PerformResume()
        {
            IsResumed = true;
            OnResume();
        }

        void PerformPause()
        {
            IsResumed = false;
            OnPause();
        }

        void PerformDestroy()
        {
            OnStop();
            (this as Support.V4.App.FragmentActivity)?.SupportFragmentManager.DestroyAll();
            Shown.Clear();
            IsDestroyed = true;
            OnDestroy();
        }

        // Runs at once on the main thread; from another thread it waits its turn in the main queue.
        public void RunOnUiThread(Action action)
        {
            if (Looper.IsMainThread) action();
            else Looper.Post(action);
        }
    }

    // System services: notifications (kept for the device to show), the activity manager and the
    // input method.
    public class Notification : Java.Lang.Object
    {
        public string Title, Text;
        public int SmallIcon, Progress, ProgressMax;
        public bool Ongoing, Indeterminate;
    }

    public enum NotificationImportance { Low = 2, Default = 3 }

    public class NotificationChannel : Java.Lang.Object
    {
        /// <summary>
        /// The importance argument is dropped, where Android keeps it on the channel.
        /// </summary>
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; }
        public string Id { get; }
        public string Name { get; }
    }

    // The system shows notifications apart from the app, so the device hears of each at once.
    public class NotificationManager : Java.Lang.Object
    {
        internal static readonly NotificationManager Instance = new NotificationManager();
        public static readonly SortedDictionary<int, Notification> Posted = new SortedDictionary<int, Notification>();
        public static event Action<int, Notification> Notified;

        /// <summary>
        /// Nothing is registered here, where Android records the channel with the system for the
        /// app's notifications to use.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel) { }

        public void Notify(int id, Notification notification)
        {
            lock (Posted) Posted[id] = notification;
            Notified?.Invoke(id, notification);
        }
    }

    public class ActivityManager : Java.Lang.Object
    {
        internal static readonly ActivityManager Instance = new ActivityManager();

        // The device runs no other app, so there is no background process to end.
        public void KillBackgroundProcesses(string packageName) { }
    }
}
