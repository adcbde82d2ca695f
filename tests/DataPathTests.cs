/*
 * Checks the repository and the exported content provider against the SQLite file that the shared
 * AppFixture booted: creating and upgrading the schema, adding and removing translations, verse
 * lookup, text search, passage picks and calls from other apps. All tests share one booted app
 * through the "App" collection, so each adds its own uniquely named rows and removes its
 * translations. Scalar reads the database file on its own connection, beside the repository, to
 * check what actually reached the file.
 */
using System;
using System.Linq;
using Android.Content;
using Microsoft.Data.Sqlite;
using SylaVo.BusinessLogic;
using SylaVo.Data.SqlContentProvider;
using SylaVo.DataAccess;
using SylaVo.DataAccess.TextQueryParser;
using Xunit;
using static SylaVo.BusinessLogic.Constants;

namespace SylaVo.Tests
{
    // The data path: repository over MiroviaSqlCpDatabase over the content provider over SQLite.
    [Collection("App")]
    public class DataPathTests
    {
        readonly AppFixture app;
        readonly MiroviaRepository repo;

        public DataPathTests(AppFixture app)
        {
            this.app = app;
            repo = app.Repo;
        }

        /// <summary>
        /// Opens an unpooled connection, so the file is released when it is disposed, and returns
        /// the first column of the first row. When no row comes back, Convert.ToInt64 turns the
        /// null into 0.
        /// </summary>
        static long Scalar(string path, string sql)
        {
            using var connection = new SqliteConnection("Data Source=" + path + ";Pooling=False");
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = sql;
            return Convert.ToInt64(command.ExecuteScalar());
        }

        int AddTranslation(string name, params string[] genesis1Texts)
        {
            var translation = repo.AddTranslation(name, name.ToUpperInvariant(), "info", new Uri("http://127.0.0.1/" + name));
            repo.AddBook(translation, Book.GENESIS, "Genesis");
            var chapter = repo.GetBookChapter(Book.GENESIS, 1);
            for (int n = 0; n < genesis1Texts.Length; n++)
                repo.AddText(translation, repo.GetChapterVerse(chapter, n + 1).Id, genesis1Texts[n]);
            return translation.Id;
        }

        [Fact]
        public void FirstOpenCopiesTheAssetAndAddsTheAppTables()
        {
            var path = app.Context.GetDatabasePath("MiroviaData.sqlite3").Path;
            // The first repository call opens the database, which is the step the test name says
            // copies the asset.
            repo.AddApp("Stored", "com.example.stored");
            Assert.Equal(3, Scalar(path, "PRAGMA user_version"));
            Assert.Equal(31102, Scalar(path, "SELECT count(*) FROM verse"));
            Assert.Contains(repo.GetApps(), a => a.Package == "com.example.stored");
        }

        [Fact]
        public void VersionOneDatabaseIsUpgradedToVersionThree()
        {
            var path = app.Context.GetDatabasePath("Version1.sqlite3").Path;
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            // Builds a version-1 schema by hand: no pick_time, text without a foreign key, and
            // xref tables. The closing SELECT 0 gives ExecuteScalar a row to return.
            Scalar(path, "CREATE TABLE translation (_id INTEGER PRIMARY KEY, name TEXT, abbrev TEXT, info TEXT, osis_url TEXT); " +
                "CREATE TABLE text (_id INTEGER PRIMARY KEY, verse_id INTEGER, translation_id INTEGER, text TEXT); " +
                "CREATE TABLE xref (_id INTEGER PRIMARY KEY); CREATE TABLE xref_verse (_id INTEGER PRIMARY KEY); PRAGMA user_version = 1; SELECT 0");
            // Asking for the writable database is what opens the file and runs the upgrade. The
            // SELECT only touches it.
            new MiroviaSqlConnection(app.Context, "Version1.sqlite3").WritableDatabase.ExecSQL("SELECT 1");
            Assert.Equal(3, Scalar(path, "PRAGMA user_version"));
            Assert.Equal(1, Scalar(path, "SELECT count(*) FROM pragma_table_info('translation') WHERE name = 'pick_time'"));
            Assert.Equal(0, Scalar(path, "SELECT count(*) FROM sqlite_master WHERE name LIKE 'xref%'"));
            Assert.Equal(3, Scalar(path, "SELECT count(*) FROM sqlite_master WHERE name IN ('app', 'passage_pick', 'app_passage_pick')"));
            Assert.Equal(1, Scalar(path, "SELECT count(*) FROM sqlite_master WHERE name = 'text' AND sql LIKE '%REFERENCES verse%'"));
        }

        [Fact]
        public void TranslationsAreAddedPickedRefusedTwiceAndRemovedAlone()
        {
            var first = AddTranslation("First", "a", "b");
            var second = AddTranslation("Second", "c");
            // Reading the second translation is what makes it the last one, as the next assert
            // requires.
            repo.GetTranslation(second);
            Assert.Equal(second, repo.GetLastTranslation().Id);
            // Each of these three adds collides with First on one field only: the name, the
            // abbreviation FIRST, or the URL ending /First. So name, abbreviation and URL are each
            // unique on their own.
            Assert.Throws<InvalidOperationException>(() => repo.AddTranslation("First", "X1", "i", new Uri("http://127.0.0.1/x1")));
            Assert.Throws<InvalidOperationException>(() => repo.AddTranslation("X2", "FIRST", "i", new Uri("http://127.0.0.1/x2")));
            Assert.Throws<InvalidOperationException>(() => repo.AddTranslation("X3", "X3", "i", new Uri("http://127.0.0.1/First")));

            repo.RemoveTranslation(first);
            Assert.Null(repo.GetTranslation(first));
            // Passing null for translation and range reads texts across all translations, so this
            // checks that First's texts went with it.
            Assert.DoesNotContain(repo.GetTexts(null, null, null), t => t.Text == "a" || t.Text == "b");
            var kept = repo.GetTranslation(second);
            Assert.Equal("Genesis", kept.GetBook(Book.GENESIS).Name);
            Assert.Equal("c", repo.GetTexts(kept, repo.GetVerse(1), repo.GetVerse(1)).Single().Text);
            repo.RemoveTranslation(second);

            // The barrier releases all four adds at once so they race. They share the name "Twin"
            // but differ in abbreviation and URL, so only the name can collide. LongRunning gives
            // each task its own thread, so all four can reach the barrier together.
            var together = new System.Threading.Barrier(4);
            var twins = Enumerable.Range(0, 4).Select(n => System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                together.SignalAndWait();
                try { return repo.AddTranslation("Twin", "TWIN" + n, "i", new Uri("http://127.0.0.1/twin" + n)).Id; }
                catch (InvalidOperationException) { return 0; }
            }, System.Threading.Tasks.TaskCreationOptions.LongRunning)).ToList();
            // Waits by pumping the main looper through the fixture instead of blocking on the
            // tasks.
            app.Until(() => twins.All(t => t.IsCompleted));
            // Exactly one add may win; the others' InvalidOperationException became 0. The winner
            // is removed so later tests can use the name again.
            repo.RemoveTranslation(Assert.Single(twins, t => t.Result != 0).Result);
        }

        [Fact]
        public void BooksChaptersAndVersesComeFromTheAsset()
        {
            var john3 = repo.GetBookChapter(Book.JOHN, 3);
            Assert.Equal(36, john3.Verses.Count);
            var john316 = repo.GetChapterVerse(john3, 16);
            Assert.Equal(16, john316.Number);
            Assert.Equal(john316.Id, repo.GetVerse(Book.JOHN, 3, 16).Id);
            Assert.Equal(22, repo.GetBookChapter(Book.REVELATION, 22).Number);
            // This id equals the verse count asserted in the first test, and GetVerses(1, 31)
            // holds 31 rows.
            Assert.Equal(31102, repo.GetChapterVerse(repo.GetBookChapter(Book.REVELATION, 22), 21).Id);
            Assert.Equal(31, repo.GetVerses(1, 31).Count);
        }

        [Theory]
        [InlineData("light", false, "2")]
        [InlineData("LIGHT", false, "2")]
        [InlineData("l?ght", true, "2")]
        [InlineData("dark* OR waters", true, "1,3")]
        [InlineData("the NOT light", true, "1,3")]
        [InlineData("\"the waters\"", false, "3")]
        public void TextSearchFindsTheVersesOfTheQuery(string query, bool advanced, string verses)
        {
            // The hash in the name gives each case its own name, abbreviation and URL, which must
            // be unique. Verse 1 is "darkness upon the deep", 2 is "let there be light" and 3 is
            // "moved upon the waters". So "dark* OR waters" matches 1 and 3, and "the NOT light"
            // keeps 1 and 3 but drops 2.
            var translation = AddTranslation("Search" + Math.Abs(query.GetHashCode()), "darkness upon the deep", "let there be light", "moved upon the waters");
            var entity = repo.GetTranslation(translation);
            var term = new QueryParser(new TextQueryLexer(query, advanced)).Parse();
            var hits = repo.GetTexts(entity, repo.GetVerse(1), repo.GetVerse(3), term);
            Assert.Equal(verses, string.Join(",", hits.Select(t => t.Verse.Number)));
            // "waters" is only in verse 3, so a range of verse 2 alone must find nothing. This
            // shows the range bounds the search.
            Assert.Empty(repo.GetTexts(entity, repo.GetVerse(2), repo.GetVerse(2), new QueryParser(new TextQueryLexer("waters", false)).Parse()));
            repo.RemoveTranslation(translation);
        }

        [Fact]
        public void APassagePickedTwiceKeepsOneRowAndRecentPicksAreAtMostTen()
        {
            var app = repo.AddApp("Picker", "com.example.picker");
            var first = repo.AddPassagePick(1, "p1", app);
            // Picking the same passage for the same app again returns the existing row rather than
            // a new one.
            Assert.Equal(first.Id, repo.AddPassagePick(1, "p1", app).Id);
            // With p1 that makes twelve distinct picks, two more than the recent list may hold.
            for (int n = 2; n <= 12; n++) repo.AddPassagePick(n, "p" + n, app);
            var recent = repo.GetRecentPassagePicks(app);
            Assert.Equal(10, recent.Count);
            Assert.Equal(10, recent.Select(p => p.Id).Distinct().Count());
            Assert.Single(repo.GetPassagePicks(), p => p.PassageId == "p1");
        }

        // Job 11: another app calls the exported provider through its ContentResolver.
        [Fact]
        public void TheProviderAnswersOtherAppsAndRefusesUnsupportedCalls()
        {
            var resolver = app.Context.ContentResolver;
            var translation = repo.AddTranslation("Provided", "PRV", "i", new Uri("http://127.0.0.1/provided")).Id;
            var translations = MiroviaSqlCpDatabase.TranslationConstants.ContentUri;
            var one = Android.Net.Uri.WithAppendedPath(translations, translation.ToString());
            // Queries the whole translation table through the resolver, with a selection and its
            // argument.
            var all = resolver.Query(translations, new[] { "_id", "name" }, "abbrev = ?", new[] { "PRV" }, null);
            Assert.True(all.MoveToFirst());
            Assert.Equal(translation, all.GetInt(all.GetColumnIndex("_id")));
            var picked = new ContentValues();
            picked.Put("pick_time", 4102444800L);
            // The id in the item URI selects a single row, so exactly one row is updated.
            Assert.Equal(1, resolver.Update(one, picked, null, null));
            var read = resolver.Query(one, null, null, null, null);
            Assert.True(read.MoveToFirst());
            Assert.Equal(4102444800L, read.GetLong(read.GetColumnIndex("pick_time")));
            Assert.Equal("Provided", read.GetString(read.GetColumnIndex("name")));
            var neighbour = repo.AddTranslation("Neighbour", "NBR", "i", new Uri("http://127.0.0.1/neighbour")).Id;
            // The selection matches both translations, but the id in the item URI narrows the
            // result to this one row.
            var mine = resolver.Query(one, null, "abbrev = ? OR abbrev = ?", new[] { "NBR", "PRV" }, null);
            Assert.True(mine.MoveToFirst());
            Assert.Equal(translation, mine.GetInt(mine.GetColumnIndex("_id")));
            Assert.False(mine.MoveToNext());
            repo.RemoveTranslation(neighbour);

            var appValues = new ContentValues();
            appValues.Put("name", "Caller");
            appValues.Put("package", "com.example.caller");
            // The returned URI ends in the new row's id, which the repository can then read and
            // the resolver can delete.
            var inserted = resolver.Insert(MiroviaSqlCpDatabase.AppConstants.ContentUri, appValues);
            Assert.Equal("Caller", repo.GetApp(int.Parse(inserted.LastPathSegment)).Name);
            Assert.Equal(1, resolver.Delete(inserted, null, null));
            Assert.Null(repo.GetApp("Caller"));
            repo.RemoveTranslation(translation);

            var values = new ContentValues();
            values.Put("number", 1);
            // Verses cannot be updated, apps cannot be updated and chapters cannot be deleted
            // through the provider. Each attempt throws InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => resolver.Update(MiroviaSqlCpDatabase.VerseConstants.ContentUri, values, null, null));
            Assert.Throws<InvalidOperationException>(() => resolver.Update(MiroviaSqlCpDatabase.AppConstants.ContentUri, values, null, null));
            Assert.Throws<InvalidOperationException>(() => resolver.Delete(MiroviaSqlCpDatabase.ChapterConstants.ContentUri, null, null));
            // An item URI gives the cursor.item type and a table URI gives the cursor.dir type.
            Assert.Equal("vnd.android.cursor.item/vnd.com.sylavo.reader.verse",
                resolver.GetType(Android.Net.Uri.WithAppendedPath(MiroviaSqlCpDatabase.VerseConstants.ContentUri, "7")));
            Assert.Equal("vnd.android.cursor.dir/vnd.com.sylavo.reader.translation", resolver.GetType(translations));
            // A path the provider does not route is refused with ArgumentException, both by query
            // and by GetType.
            var unknown = Android.Net.Uri.Parse("content://" + MiroviaSqlCpDatabase.Authority + "/xref");
            Assert.Throws<ArgumentException>(() => resolver.Query(unknown, null, null, null, null));
            Assert.Throws<ArgumentException>(() => resolver.GetType(unknown));
        }
    }
}
