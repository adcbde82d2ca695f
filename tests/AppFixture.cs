using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using SylaVo.DataAccess;
using Xunit;

namespace SylaVo.Tests
{
    // One app a test run, booted on the stand-in over a fresh data folder as the device boots it:
    // the providers, then the MainLauncher activity.
    public class AppFixture : IDisposable
    {
        public readonly string DataDir = Path.Combine(Path.GetTempPath(), "reader-tests-" + Guid.NewGuid().ToString("N"));

        public AppFixture()
        {
            global::Android.App.Application.Start(DataDir);
            Launch();
        }

        public void Launch()
        {
            Looper.PrepareMainLooper();
            Looper.Post(() => Activity.Launch(new Intent(global::Android.App.Application.Instance, global::Android.App.Application.MainLauncher)));
            Settle();
        }

        public Activity Current => Activity.Current;

        public Context Context => Current ?? Activity.BackStack.FirstOrDefault();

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

        public T View<T>(int id) where T : global::Android.Views.View { return Current.FindViewById<T>(id); }

        public void Dispose()
        {
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture> { }
}
