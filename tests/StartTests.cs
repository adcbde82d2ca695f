/*
 * Checks the state a fresh start leaves: the database file in the data directory, the package and
 * passage the start was given, and the main screen with its buttons and title. The second test
 * raises a fatal error on the main screen and ends the task by closing its dialog. It then starts
 * the application again on the same data directory and finds that an app added beforehand is still
 * stored.
 */
using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.Widget;
using SylaVo.Application.Android.Reader;
using SylaVo.BusinessLogic.Reader;
using Xunit;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace SylaVo.Tests
{
    // Job 1: the first start copies the Bible database, registers the app and shows the main screen.
    [Collection("App")]
    public class StartTests
    {
        readonly AppFixture app;

        public StartTests(AppFixture app) { this.app = app; app.Settle(); }

        [Fact]
        public void FirstStartCopiesTheDatabaseRegistersTheAppAndShowsTheMainScreen()
        {
            Assert.True(File.Exists(Path.Combine(app.DataDir, "databases", "MiroviaData.sqlite3")));
            Assert.Equal("com.sylavo.reader", app.StartAppPackage);
            Assert.Equal("", app.StartPassageText);
            var main = Assert.IsType<MainActivity>(Activity.BackStack.First());
            Assert.NotNull(main.FindViewById<Button>(Resource.Id.btnSelectPassage));
            Assert.NotNull(main.FindViewById<ImageButton>(Resource.Id.btnSearch));
            Assert.Equal("Reader", main.Title);
        }

        [Fact]
        public void ClosingAFatalErrorEndsTheAppAndAStartAgainKeepsTheData()
        {
            app.Repo.AddApp("Marker", "com.example.marker");
            var main = (MainActivity)Activity.BackStack.First();
            // Passing true makes the error fatal, which shows the "Fatal error" dialog; its OK
            // ends the task.
            main.ShowError(new InvalidOperationException("broken"), true);
            var dialog = Assert.IsType<AlertDialog>(main.Shown.Last());
            Assert.Equal("Fatal error", dialog.Title);
            dialog.Click("OK");
            app.Settle();
            Assert.True(Activity.TaskEnded);

            // Reuses the same data directory, so the Marker app added before the fatal error must
            // still be in the repository.
            global::Android.App.Application.Start(app.DataDir);
            app.Launch();
            Assert.IsType<MainActivity>(app.Current);
            Assert.Single(app.Repo.GetApps(), a => a.Name == "Marker");
        }
    }
}
