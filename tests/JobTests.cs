/*
 * Drives the reader app's screens through the shared AppFixture and checks what they show against
 * the fixture's repository and the texts OsisServer generated. The fixture, its repository and the
 * static ReaderManager are shared across the collection. Pick changes the selection in the manager
 * and then launches the app again, so the main screen shows the new selection. The other helpers
 * tap through to the translation list, read views, or run a search and wait for its outcome.
 * Several assertions expect exactly one translation, so the tests that add one remove it again.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using SylaVo.Application.Android.Reader;
using SylaVo.BusinessLogic.BusinessObjects;
using SylaVo.BusinessLogic.Reader;
using SylaVo.Data.SqlContentProvider;
using Xunit;
using static SylaVo.BusinessLogic.Constants;
using R = SylaVo.Application.Android.Reader.Resource;

namespace SylaVo.Tests
{
    // Jobs 2 to 10, used through the app's screens on the stand-in as the device uses them.
    [Collection("App")]
    public class JobTests
    {
        readonly AppFixture app;

        /// <summary>
        /// Runs before every test, because xUnit creates a fresh instance for each test, so every
        /// test first asks the fixture for the test translation.
        /// </summary>
        public JobTests(AppFixture app)
        {
            this.app = app;
            app.EnsureTestBible();
        }

        /// <summary>
        /// The manager the running app reads its selection from; tests set SelectedPassages and
        /// SelectedTranslation on it directly instead of going through the screens.
        /// </summary>
        static ReaderManager Manager => ReaderManager.AppManager;

        string PickText => app.View<Button>(R.Id.btnSelectPassage).Text;

        string PassageText => app.View<TextView>(R.Id.lblPassageText).Text;

        /// <summary>
        /// Builds the row's view afresh, with no recycled view, and joins the text of every
        /// TextView in it with " / ". A search hit reads "Genesis 1:3 / And God said, Let there be
        /// light", and a row with one label, such as a spinner entry, is just that label.
        /// </summary>
        static string Item(AdapterView list, int position)
        {
            return string.Join(" / ", list.Adapter.GetView(position, null, list).Tree().OfType<TextView>().Select(t => t.Text));
        }

        /// <summary>
        /// Sets the passages first and only then finishes the current screen and launches again, so
        /// the screen that comes up is built after the new selection is in place. It ends on Home,
        /// which the tests call whenever they need the main screen's views.
        /// </summary>
        void Pick(params Passage[] passages)
        {
            Manager.SelectedPassages = passages;
            app.Current.Finish();
            app.Settle();
            app.Launch();
            app.Home();
        }

        /// <summary>
        /// A passage inside one chapter, from verse begin to verse end; Verses(Book.RUTH, 1, 1, 2)
        /// is shown as "Ruth 1:1-2".
        /// </summary>
        static Passage Verses(Book book, int chapter, int begin, int end)
        {
            return new Passage(new Reference(book, chapter, begin), new Reference(book, chapter, end));
        }

        /// <summary>
        /// Taps the pick button, then the first button on the screen that opens; the tests then
        /// take the first ListView as the translation list.
        /// </summary>
        void OpenTranslations()
        {
            app.Tap(app.View<Button>(R.Id.btnSelectPassage));
            app.Tap(app.Nth<Button>(0));
        }

        [Fact]
        public void AddingATranslationImportsEveryVerseWithProgress()
        {
            // At least one progress notice must carry a count past zero out of 100, so a run that
            // only ever reported zero progress fails here; the last notice is the finished one.
            Assert.Contains(app.ImportNotifications, n => n.StartsWith("Test Bible ") && n.EndsWith("/100 ongoing") && !n.Contains(" 0/"));
            Assert.Equal("Translation added 0/0", app.ImportNotifications.Last());
            var translation = app.Repo.GetTranslations().Single();
            Assert.Equal(31102, app.Repo.GetTexts(translation, null, null).Count);
            // Verse id 3 holds Gen.1.3, the only verse OsisServer.VerseText gives real wording, so
            // this checks that the text landed on the right verse.
            Assert.Equal("And God said, Let there be light", app.Repo.GetTexts(translation, app.Repo.GetVerse(3), app.Repo.GetVerse(3)).Single().Text);
            OpenTranslations();
            Assert.Equal("Test Bible (TB)", Item(app.Nth<ListView>(0), 0));
        }

        [Theory]
        [InlineData("missing.xml", "Invalid URI")]
        [InlineData("short.xml", "Invalid OSIS data")]
        [InlineData("", "The URI is empty")]
        public void AFailedAddShowsTheErrorAndLeavesNoTranslation(string path, string message)
        {
            // An empty path is passed on as an empty URI; any other name is fetched from the local
            // server, where missing.xml answers 404 and short.xml lacks its last verse.
            var seen = app.AddThroughTheList(path == "" ? "" : app.Server.Root + path);
            Assert.StartsWith("Adding the translation failed", seen.Last());
            Assert.Equal("Error", app.Dialog.Title);
            // For missing.xml, the dialog is checked for the fetch-failure text rather than the
            // inline message.
            Assert.Contains(path == "missing.xml" ? "Failed to get OSIS data" : message, app.Dialog.Message);
            // The failed add must leave the test translation as the only one.
            Assert.Equal("TB", app.Repo.GetTranslations().Single().Abbrev);
        }

        [Fact]
        public void SelectingATranslationReadsThePickInIt()
        {
            // new Passage(false) is the pick shown as Genesis 1:1.
            Pick(new Passage(false));
            OpenTranslations();
            // Chooses the first translation row, then the screen's second button; reading comes
            // back with the translation's abbreviation in the title.
            app.Nth<ListView>(0).PerformItemClick(0);
            app.Settle();
            app.Tap(app.Nth<Button>(1));
            app.Home();
            Assert.Equal("Genesis 1:1 (TB)", PickText);
            // Each verse is written as its number, a space, its text and a trailing space.
            Assert.Equal("1 text of Gen.1.1 ", PassageText);
            Assert.NotNull(app.Repo.GetApp(ReaderManager.ReaderAppName));

            // A second translation that holds only Genesis and a text for verse id 1 shows the
            // same passage reading differently per translation. It is removed at the end, so later
            // tests see one translation again.
            var other = app.Repo.AddTranslation("Other", "OTH", "", new Uri("http://127.0.0.1/other"));
            app.Repo.AddBook(other, Book.GENESIS, "Genesis");
            app.Repo.AddText(other, 1, "other text");
            var passage = new Passage(false);
            Assert.Equal("1 text of Gen.1.1 ", passage.GetText(Manager.SelectedTranslation));
            Assert.Equal("1 other text ", passage.GetText(other));
            app.Repo.RemoveTranslation(other);
        }

        [Fact]
        public void ViewingATranslationShowsItsNameInfoAndUrl()
        {
            OpenTranslations();
            var list = app.Nth<ListView>(0);
            list.SelectContextItem(list.PerformLongPress(0).Items.Single(i => i.Title == "View"));
            app.Settle();
            Assert.IsType<ViewTranslationActivity>(app.Current);
            var labels = app.Current.ContentView.Tree().OfType<TextView>().Select(t => t.Text).ToList();
            Assert.Equal(new[] { "Name", "Test Bible (TB)", "Information", "Made for the tests", "OSIS URL", app.Server.Root + "good.xml" }, labels);
        }

        [Fact]
        public void DeletingATranslationRemovesItAndTheOnlyOneIsRefused()
        {
            app.Repo.AddTranslation("Second", "SECOND", "", new Uri("http://127.0.0.1/second"));
            OpenTranslations();
            var list = app.Nth<ListView>(0);
            // The row is found by its text rather than by position, so the test does not depend on
            // the list's order.
            var second = Enumerable.Range(0, list.Adapter.Count).Single(i => Item(list, i) == "Second (SECOND)");
            list.SelectContextItem(list.PerformLongPress(second).Items.Single(i => i.Title == "Delete"));
            Assert.Equal("Delete this translation?", app.Dialog.Message);
            app.Dialog.Click("Delete");
            app.Settle();
            Assert.Contains("Translation deleted", Toast.Shown);
            list = app.Nth<ListView>(0);
            Assert.Equal(new[] { "Test Bible (TB)" }, Enumerable.Range(0, list.Adapter.Count).Select(i => Item(list, i)));

            // Deleting the last remaining translation is refused with a dialog, and the repository
            // still holds it.
            list.SelectContextItem(list.PerformLongPress(0).Items.Single(i => i.Title == "Delete"));
            app.Dialog.Click("Delete");
            app.Settle();
            Assert.Equal("The only translation cannot be deleted.", app.Dialog.Message);
            Assert.Single(app.Repo.GetTranslations());
        }

        [Fact]
        public void NextAndPrevReadWholeChaptersWithProgressAndStopAtTheEnds()
        {
            Pick(new Passage(false));
            var sawProgress = false;
            // Clicks, then waits until the loading bar has been seen visible and then gone.
            // Because sawProgress is never reset, after the first press has shown the bar, later
            // presses only wait until the bar is not visible.
            void Press(int id)
            {
                app.View<Button>(id).PerformClick();
                app.Until(() =>
                {
                    sawProgress |= app.View<ProgressBar>(R.Id.prgPassageLoading).Visibility == ViewStates.Visible;
                    return sawProgress && app.View<ProgressBar>(R.Id.prgPassageLoading).Visibility != ViewStates.Visible;
                });
                app.Home();
            }
            // A verse pick at Genesis 1:1 still allows going back, but once Next has read the
            // whole of Genesis 1, Prev is disabled at the first chapter.
            Assert.True(app.View<Button>(R.Id.btnPrevChapter).Enabled);
            Press(R.Id.btnNextChapter);
            Assert.Equal("Genesis 1 (TB)", PickText);
            // Next from a verse pick reads the whole chapter, which ends at verse 31.
            Assert.EndsWith("31 text of Gen.1.31 ", PassageText);
            Press(R.Id.btnNextChapter);
            Assert.Equal("Genesis 2 (TB)", PickText);
            Press(R.Id.btnPrevChapter);
            Assert.Equal("Genesis 1 (TB)", PickText);
            Assert.True(sawProgress);
            Assert.False(app.View<Button>(R.Id.btnPrevChapter).Enabled);

            // Revelation 22 is the last chapter, so Next is disabled while Prev stays enabled.
            Pick(Verses(Book.REVELATION, 22, 1, 21));
            Assert.False(app.View<Button>(R.Id.btnNextChapter).Enabled);
            Assert.True(app.View<Button>(R.Id.btnPrevChapter).Enabled);
        }

        [Fact]
        public void SelectedPassagesAreStoredSortedAndMergedAndCancelKeepsTheOld()
        {
            Pick(new Passage(false));
            app.Tap(app.View<Button>(R.Id.btnSelectPassage));
            // Each passage row has six spinners in tree order: start book, chapter and verse, then
            // the same for the end. Spinner 5 is the first row's end verse, and position 1 picks
            // verse 2.
            app.Nth<Spinner>(5).SetSelection(1, false); app.Settle();                // Genesis 1:1-2
            // Adds a second row, spinners 6 to 11. Positions 42, 2 and 15 give John 3:16, and the
            // end verse follows the start to 16.
            app.Tap(app.Nth<Android.Support.Design.Widget.FloatingActionButton>(0));
            app.Nth<Spinner>(6).SetSelection(42, false); app.Settle();               // John ...
            app.Nth<Spinner>(7).SetSelection(2, false); app.Settle();                // ... 3 ...
            app.Nth<Spinner>(8).SetSelection(15, false); app.Settle();               // ... 16, the end moved along
            Assert.Equal("16", Item(app.Nth<Spinner>(11), app.Nth<Spinner>(11).SelectedItemPosition));
            // A third row, spinners 12 to 17, gives Genesis 1:2-3, which overlaps the first row.
            app.Tap(app.Nth<Android.Support.Design.Widget.FloatingActionButton>(0));
            app.Nth<Spinner>(14).SetSelection(1, false); app.Settle();               // Genesis 1:2 ...
            app.Nth<Spinner>(17).SetSelection(2, false); app.Settle();               // ... to 1:3
            app.Tap(app.Nth<Android.Support.Design.Widget.FloatingActionButton>(0));
            // A fourth row makes 24 spinners; removing it leaves 18, which is three rows.
            Assert.Equal(24, app.Current.ContentView.Tree().OfType<Spinner>().Count());
            app.Tap(app.Nth<ImageButton>(4));                                  // the fourth passage's remove
            Assert.Equal(18, app.Current.ContentView.Tree().OfType<Spinner>().Count());
            app.Tap(app.Nth<Button>(2));                                       // OK
            app.Home();
            // The stored pick is sorted, and the overlapping Genesis 1:1-2 and 1:2-3 are merged
            // into 1:1-3; separate passages are joined by a newline in the text.
            Assert.Equal("Genesis 1:1-3; John 3:16 (TB)", PickText);
            Assert.Equal("1 text of Gen.1.1 2 text of Gen.1.2 3 And God said, Let there be light \n16 text of John.3.16 ", PassageText);

            // Changing the book and then cancelling leaves the earlier pick untouched.
            app.Tap(app.View<Button>(R.Id.btnSelectPassage));
            app.Nth<Spinner>(0).SetSelection(5, false); app.Settle();
            app.Tap(app.Nth<Button>(1));                                       // Cancel
            app.Home();
            Assert.Equal("Genesis 1:1-3; John 3:16 (TB)", PickText);

            // A translation with only Genesis and John limits the book spinner to those two, so
            // position 1 is John; John has 21 chapters, and the end book follows the start book.
            // The finally block removes this translation and puts SelectedTranslation back to
            // null.
            var partial = app.Repo.AddTranslation("Partial", "PART", "", new Uri("http://127.0.0.1/partial"));
            app.Repo.AddBook(partial, Book.GENESIS, "Genesis");
            app.Repo.AddBook(partial, Book.JOHN, "John");
            Manager.SelectedTranslation = partial;
            try
            {
                app.Tap(app.View<Button>(R.Id.btnSelectPassage));
                app.Nth<Spinner>(0).SetSelection(1, false); app.Settle();        // the second book it has
                Assert.Equal("John", Item(app.Nth<Spinner>(0), app.Nth<Spinner>(0).SelectedItemPosition));
                Assert.Equal(21, app.Nth<Spinner>(1).Adapter.Count);
                Assert.Equal("John", Item(app.Nth<Spinner>(3), app.Nth<Spinner>(3).SelectedItemPosition));
            }
            finally
            {
                app.Home();
                app.Repo.RemoveTranslation(partial);
                Manager.SelectedTranslation = null;
            }
        }

        [Fact]
        public void ARecentPassageFillsTheSelectScreen()
        {
            // Two picks in a row make Ruth 1:1-2 a recent passage, with Genesis 1:1 the newest at
            // the top of the list.
            Pick(Verses(Book.RUTH, 1, 1, 2));
            Pick(new Passage(false));
            app.Tap(app.View<Button>(R.Id.btnSelectPassage));
            app.Tap(app.Nth<ImageButton>(0));
            Assert.IsType<SelectRecentPassageActivity>(app.Current);
            var list = app.Nth<ListView>(0);
            Assert.Equal("Genesis 1:1", Item(list, 0));
            var ruth = Enumerable.Range(0, list.Adapter.Count).Single(i => Item(list, i) == "Ruth 1:1-2");
            // Choosing a recent passage returns to the select screen filled with it, and its OK
            // button reads it.
            list.PerformItemClick(ruth);
            app.Settle();
            Assert.IsType<SelectPassageActivity>(app.Current);
            Assert.Equal("Ruth", Item(app.Nth<Spinner>(0), app.Nth<Spinner>(0).SelectedItemPosition));
            app.Tap(app.Nth<Button>(2));
            app.Home();
            Assert.Equal("Ruth 1:1-2 (TB)", PickText);
        }

        /// <summary>
        /// Types the query, flips the mode box only when it differs from the wanted mode, and
        /// submits through the keyboard's search action. It then waits for either a dialog (no
        /// results or an error) or a non-empty result list.
        /// </summary>
        void Search(string query, bool advanced)
        {
            var box = app.View<EditText>(R.Id.txtSearchQuery);
            box.Text = query;
            if (app.View<CheckBox>(R.Id.chkSearchMode).Checked != advanced) app.Tap(app.View<CheckBox>(R.Id.chkSearchMode));
            box.OnEditorAction(Android.Views.InputMethods.ImeAction.Search);
            app.Until(() => app.Dialog != null || app.View<ListView>(R.Id.lstSearchResults).Adapter?.Count > 0);
        }

        [Fact]
        public void SearchFindsVersesInTheRangeAndReadsTheChosenHits()
        {
            Pick(new Passage(false));
            app.Tap(app.View<ImageButton>(R.Id.btnSearch));
            // The upper-case query still matches the lower-case "light" in Gen.1.3, and no other
            // verse.
            Search("LIGHT", false);
            var hits = app.View<ListView>(R.Id.lstSearchResults);
            Assert.Equal(new[] { "Genesis 1:3 / And God said, Let there be light" }, Enumerable.Range(0, hits.Adapter.Count).Select(i => Item(hits, i)));
            hits.PerformItemClick(0);
            app.Home();
            Assert.Equal("Genesis 1:3 (TB)", PickText);

            app.Tap(app.View<ImageButton>(R.Id.btnSearch));
            // In advanced mode, the wildcard word and the quoted phrase match Gen.1.3 and
            // John.3.16, giving two results.
            Search("(li?ht OR \"of John.3.16\") NOT Exod*", true);
            hits = app.View<ListView>(R.Id.lstSearchResults);
            Assert.Equal(2, hits.Adapter.Count);
            // A long press starts the action mode; Select all marks both hits, and Select reads
            // them together.
            hits.PerformLongPress(0);
            hits.SelectActionItem(hits.ActionMode.Menu.Items.Single(i => i.Title == "Select all"));
            Assert.Equal("2 selected", hits.ActionMode.Title);
            hits.SelectActionItem(hits.ActionMode.Menu.Items.Single(i => i.Title == "Select"));
            app.Home();
            Assert.Equal("Genesis 1:3; John 3:16 (TB)", PickText);

            app.Tap(app.View<ImageButton>(R.Id.btnSearch));
            Search("zebra", false);
            Assert.Equal("No results", app.Dialog.Title);
            app.Dialog.Click("OK");
            // A trailing AND is malformed in advanced mode and ends in the Error dialog rather
            // than in no results.
            Search("light AND", true);
            Assert.Equal("Error", app.Dialog.Title);

            // Starts a search and finishes the screen at once, then pumps the looper for up to
            // five seconds; the finished screen must not show anything when the search ends.
            var left = app.Current;                                            // leaving while it searches
            left.Shown.Clear();
            app.View<EditText>(R.Id.txtSearchQuery).Text = "zebra";
            app.View<EditText>(R.Id.txtSearchQuery).OnEditorAction(Android.Views.InputMethods.ImeAction.Search);
            left.Finish();
            Looper.PumpUntil(() => left.Shown.Any(), TimeSpan.FromSeconds(5));
            Assert.Empty(left.Shown);
        }

        [Fact]
        public void LaunchingAnAppTheDeviceLacksStoresThePickAndRemovesIt()
        {
            Pick(new Passage(false));
            // An app the device does not have; the launch menu must list it but not the reader
            // itself.
            app.Repo.AddApp("Other", "com.example.other");
            app.Tap(app.View<ImageButton>(R.Id.btnLaunchApp));
            var menu = Assert.IsType<PopupMenu>(app.Current.Shown.Last());
            var titles = ((Menu)menu.Menu).Items.Select(i => i.Title).ToList();
            Assert.Contains("Other", titles);
            Assert.DoesNotContain("Reader", titles);
            // The id is read before selecting, because choosing an app the device lacks deletes it
            // from the repository.
            var other = app.Repo.GetApp("Other").Id;
            menu.Select(((Menu)menu.Menu).Items.Single(i => i.Title == "Other"));
            app.Settle();
            Assert.Null(app.Repo.GetApp("Other"));
            // The pick is still stored under the removed app's id, and no dialog is shown.
            var stored = app.Context.ContentResolver.Query(MiroviaSqlCpDatabase.AppPassagePickConstants.ContentUri, null, "app_id = ?", new[] { other.ToString() }, null);
            Assert.True(stored.MoveToFirst());
            Assert.Null(app.Dialog);
        }
    }
}
