using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Widget;
using SylaVo.Application.Android.Reader;
using SylaVo.DataAccess;
using Xunit;
using AlertDialog = Android.Support.V7.App.AlertDialog;
using R = SylaVo.Application.Android.Reader.Resource;

namespace SylaVo.Tests
{
    // One app a test run, booted on the stand-in over a fresh data folder as the device boots it:
    // the providers, then the MainLauncher activity.
    public class AppFixture : IDisposable
    {
        public readonly string DataDir = Path.Combine(Path.GetTempPath(), "reader-tests-" + Guid.NewGuid().ToString("N"));
        public readonly OsisServer Server = new OsisServer(Path.Combine(AppContext.BaseDirectory, "Assets", "Bible.sqlite3"));
        public readonly List<string> ImportNotifications = new List<string>();
        bool imported;

        // What the first start showed and stored, before any test used the app.
        public readonly string StartPassageText;
        public readonly string StartAppPackage;

        public AppFixture()
        {
            global::Android.App.Application.Start(DataDir);
            Launch();
            StartPassageText = View<TextView>(R.Id.lblPassageText).Text;
            StartAppPackage = Repo.GetApp(SylaVo.BusinessLogic.Reader.ReaderManager.ReaderAppName)?.Package;
        }

        public void Launch()
        {
            Looper.PrepareMainLooper();
            Looper.Post(() => Activity.Launch(new Intent(global::Android.App.Application.Instance, global::Android.App.Application.MainLauncher)));
            Settle();
        }

        public Activity Current => Activity.Current;

        public Context Context => Current;

        public MiroviaRepository Repo
        {
            get { Looper.PrepareMainLooper(); return MiroviaRepository.AppSystemRepo; }
        }

        // Runs the main thread until it has been idle for a moment.
        public void Settle() { Looper.PrepareMainLooper(); Looper.RunPending(300); }

        public void Until(Func<bool> condition, int seconds = 60)
        {
            Assert.True(Looper.PumpUntil(condition, TimeSpan.FromSeconds(seconds)), "timed out");
            Settle();
        }

        public T View<T>(int id) where T : View { return Current.FindViewById<T>(id); }

        // The n-th view of a type on the current screen, as the device numbers them.
        public T Nth<T>(int n) where T : View { return Current.ContentView.Tree().OfType<T>().ElementAt(n); }

        public void Tap(View view) { Assert.True(view.PerformClick(), "not enabled"); Settle(); }

        public AlertDialog Dialog => Current.Shown.LastOrDefault() as AlertDialog;

        // Back to the main screen, with no dialog open.
        public void Home()
        {
            Settle();
            Current.Shown.Clear();
            while (!(Current is MainActivity)) { Current.Finish(); Settle(); }
            Until(() => View<ProgressBar>(R.Id.prgPassageLoading).Visibility != ViewStates.Visible);
        }

        // Adds a translation from the list screen as the user does: +, the URL, Add. Returns the
        // notification texts seen while it ran.
        public List<string> AddThroughTheList(string url)
        {
            Home();
            Tap(View<Button>(R.Id.btnSelectPassage));
            Tap(Nth<Button>(0));
            Tap(Nth<FloatingActionButton>(0));
            ((EditText)Dialog.View).Text = url;
            var seen = new List<string>();
            Action<int, Notification> record = (id, note) => seen.Add($"{note.Text} {note.Progress}/{note.ProgressMax}{(note.Ongoing ? " ongoing" : "")}");
            NotificationManager.Notified += record;
            Dialog.Click("Add");
            Until(() => seen.Any() && !seen.Last().EndsWith("ongoing"), 300);
            NotificationManager.Notified -= record;
            return seen;
        }

        // The translation the jobs read, imported once through the list screen.
        public void EnsureTestBible()
        {
            if (!imported) ImportNotifications.AddRange(AddThroughTheList(Server.Root + "good.xml"));
            imported = true;
            Home();
        }

        public void Dispose()
        {
            Server.Dispose();
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture> { }
}
