/*
 * Wraps an Android content provider behind a database interface covering translations, books,
 * chapters, verses, verse texts, apps, passage picks and per-app pick records. Each read builds a
 * content URI, a projection, a selection and a sort order, and gets a cursor from GetCursor.
 * GetCursor creates a CursorLoader on the UI thread and then loads it on the calling thread; the
 * reader maps each row to a data object by column name. Writes go straight to the ContentResolver,
 * except that creates for translations, books, chapters, verses and texts are queued while a batch
 * is open and applied together by CommitBatch. One shared instance is made by Initialize, which
 * must receive an Activity context before any query runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

using Android.App;
using Android.Content;
using Android.Database;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;

using SylaVo.DataAccess;
using SylaVo.DataAccess.Models.Data;
using SylaVo.Data.SqlContentProvider.Models;

namespace SylaVo.Data.SqlContentProvider
{
    /// <summary>
    /// Android.Content.ContentProvider database implementation.
    /// </summary>
    public class MiroviaSqlCpDatabase : IMiroviaDatabase
    {
        /// <summary>
        /// Database content authority.
        /// </summary>
        public const string Authority = "com.sylavo.reader.MiroviaDataProvider";

        /// <summary>
        /// Content package root
        /// </summary>
        private const string Root = "com.sylavo.reader.";

        /// <summary>
        /// Application wide database lock
        /// </summary>
        private static readonly object DbLock = new object();

        /// <summary>
        /// Content batch operations
        /// </summary>
        private readonly IList<ContentProviderOperation> batchOperations;

        /// <summary>
        /// Database context
        /// </summary>
        private Context context;

        /// <summary>
        /// Whether a batch is in progress
        /// </summary>
        private bool isBatchInProgress;

        /// <summary>
        /// Initializes a new instance of the <see cref="MiroviaSqlCpDatabase"/> class.
        /// </summary>
        private MiroviaSqlCpDatabase()
        {
           // A new instance starts with no batch open, so every create writes immediately until
           // BeginBatch is called.
           this.isBatchInProgress = false;
           // The queue is created once and reused for the life of the instance; EndBatch empties
           // it in place instead of replacing it.
           this.batchOperations = new List<ContentProviderOperation>();
        }

        /// <summary>
        /// Gets application wide IMiroviaDatabase instance.
        /// </summary>
        /// <value>The application IMiroviaDatabase instance.</value>
        public static MiroviaSqlCpDatabase AppSystemDb { get; private set; }

        /// <summary>
        /// Initialize singleton database instance.
        /// </summary>
        /// <param name="context">Context.</param>
        public static void Initialize(Context context)
        {
            // The lock makes creating the instance and assigning its context atomic when several
            // threads call Initialize at the same moment; no other member of this class takes
            // DbLock.
            lock (DbLock)
            {
                // Only the first call creates the instance, so later calls keep any open batch and
                // its queued operations. The context is replaced on every call, so all later
                // queries use the context from the most recent caller. GetCursor casts that
                // context to Activity, so it must be one.
                if (AppSystemDb == null)
                {
                    // Until this line has run once, AppSystemDb is null and any access through it
                    // throws.
                    AppSystemDb = new MiroviaSqlCpDatabase();
                }

                // Set context
                AppSystemDb.context = context;
            }
        }

        /// <summary>
        /// Determines whether a translation name exists.
        /// </summary>
        /// <returns><c>true</c>, if name exists, <c>false</c> otherwise.</returns>
        /// <param name="name">Translation name string.</param>
        public bool TranslationNameExists(string name)
        {
            // The name is sent as a bound argument instead of being spliced into the SQL, so
            // quotes or other special characters in it need no escaping. For the name "Foo", the
            // selection is "name = ?" with arguments ["Foo"].
            var selection = string.Format("{0} = ?", TranslationConstants.Name);
            var selectionArgs = new[] { name };
            // With a selection and no ID, ReadTranslation queries the whole translation table and
            // keeps the first matching row, so the check is true when one or more rows match.
            // Creates queued in an open batch are not yet in the provider, so they are not seen
            // here.
            ITranslationData translation = this.ReadTranslation(selection: selection, selectionArgs: selectionArgs);
            return translation != null;
        }

        /// <summary>
        /// Determines whether a translation abbreviation exists.
        /// </summary>
        /// <returns><c>true</c>, if a translation abbreviation exists, <c>false</c> otherwise.</returns>
        /// <param name="abbrev">Translation abbreviation string.</param>
        public bool TranslationAbbrevExists(string abbrev)
        {
            // Same lookup as the name check, matched on the "abbrev" column, so duplicate
            // abbreviations still give a single true.
            var selection = string.Format("{0} = ?", TranslationConstants.Abbrev);
            var selectionArgs = new[] { abbrev };
            ITranslationData translation = this.ReadTranslation(selection: selection, selectionArgs: selectionArgs);
            return translation != null;
        }

        /// <summary>
        /// Determines whether a translation OSIS URL exists.
        /// </summary>
        /// <returns><c>true</c>, if a translation OSIS URL exits, <c>false</c> otherwise.</returns>
        /// <param name="osisUrl">OSIS URL string.</param>
        public bool TranslationsOsisUrlExists(string osisUrl)
        {
            // Matches on the "osis_url" column with a bound argument; a null URL becomes a null
            // argument, which the provider receives as is.
            var selection = string.Format("{0} = ?", TranslationConstants.OsisUrl);
            var selectionArgs = new[] { osisUrl };
            ITranslationData translation = this.ReadTranslation(selection: selection, selectionArgs: selectionArgs);
            return translation != null;
        }

        /// <summary>
        /// Create a translation.
        /// </summary>
        /// <returns>The translation.</returns>
        /// <param name="name">Name string.</param>
        /// <param name="abbrev">Abbreviation string.</param>
        /// <param name="info">Info string.</param>
        /// <param name="osisUrl">OSIS URL string.</param>
        /// <param name="pickTime">Pick time Unix epoch seconds.</param>
        public ITranslationData CreateTranslation(string name, string abbrev, string info, string osisUrl, long pickTime)
        {
            // The row's _id is never set here; the provider assigns it, and it is read back from
            // the URI that Insert returns.
            var translationValues = new ContentValues();
            translationValues.Put(TranslationConstants.Name, name);
            translationValues.Put(TranslationConstants.Abbrev, abbrev);
            translationValues.Put(TranslationConstants.Info, info);
            translationValues.Put(TranslationConstants.OsisUrl, osisUrl);
            translationValues.Put(TranslationConstants.PickTime, pickTime);

            ITranslationData translation = null;
            // While a batch is open, the insert is only queued and the method returns null,
            // because the row does not exist yet and cannot be read back. Callers that need the
            // new ID must create outside a batch.
            if (this.isBatchInProgress)
            {
                var batchInsert = ContentProviderOperation.NewInsert(TranslationConstants.ContentUri).WithValues(translationValues);
                this.batchOperations.Add(batchInsert.Build());
            }
            else
            {
                // Insert a new translation
                Android.Net.Uri newTranslationUri = this.context.ContentResolver.Insert(TranslationConstants.ContentUri, translationValues);
                // The new ID is taken from the last segment of the returned URI; for example, a
                // URI ending in /translation/42 gives 42. If Insert returns null, or the segment
                // is not an integer, this line throws. The row is then read back by ID, so the
                // result reflects the values the provider actually stored.
                var newTranslationId = int.Parse(newTranslationUri.LastPathSegment);

                // Read new translation
                translation = this.ReadTranslation(translationId: newTranslationId);
            }

            return translation;
        }

        /// <summary>
        /// Reads the translations.
        /// </summary>
        /// <returns>The translations.</returns>
        public IReadOnlyCollection<ITranslationData> ReadTranslations()
        {
            // No filter is given, so every translation is returned, newest pick time first. The
            // default limit of -1 ends up in "LIMIT -1", which SQLite treats as no limit.
            return this.ReadTranslations(null, null);
        }

        /// <summary>
        /// Reads the translation.
        /// </summary>
        /// <returns>The translation.</returns>
        /// <param name="translationId">Translation identifier.</param>
        public ITranslationData ReadTranslation(int translationId)
        {
            // The ID is appended to the content URI instead of being put in a selection; the
            // result is null when the provider returns no row.
            return this.ReadTranslation(translationId, null, null);
        }

        /// <summary>
        /// Reads the last translation.
        /// </summary>
        /// <returns>The last translation.</returns>
        public ITranslationData ReadLastTranslation()
        {
            // The private reader sorts by pick_time descending, so a limit of 1 gives the most
            // recently picked translation. The result is null when the table is empty.
            return this.ReadTranslations(null, null, limit: 1).FirstOrDefault();
        }

        /// <summary>
        /// Reads the book translation.
        /// </summary>
        /// <returns>The book translation.</returns>
        /// <param name="bookId">Book identifier.</param>
        public ITranslationData ReadBookTranslation(int bookId)
        {
            // Two lookups: the book supplies its translation ID, which is then read. A missing
            // book returns null without making the second query.
            BookData book = this.ReadBook(bookId, null, null);
            if (book == null)
            {
                return null;
            }

            return this.ReadTranslation(translationId: book.TranslationId);
        }

        /// <summary>
        /// Reads the text translation.
        /// </summary>
        /// <returns>The text translation.</returns>
        /// <param name="textId">Text identifier.</param>
        public ITranslationData ReadTextTranslation(int textId)
        {
            // The text row carries the translation ID. A missing text returns null, and a text
            // whose translation was deleted also yields null from the second read.
            TextData text = this.ReadText(textId, null, null);
            if (text == null)
            {
                return null;
            }

            return this.ReadTranslation(translationId: text.TranslationId);
        }

        /// <summary>
        /// Updates the translation.
        /// </summary>
        /// <returns>The translation.</returns>
        /// <param name="translationId">Translation identifier.</param>
        /// <param name="pickTime">Pick time Unix epoch seconds.</param>
        public int UpdateTranslation(int translationId, long pickTime)
        {
            // Targets one row by appending the ID to the translation content URI; for example, ID
            // 7 gives the URI with "/7" at the end. Only pick_time is written, and the other
            // columns keep their values.
            Android.Net.Uri uri = Android.Net.Uri.WithAppendedPath(TranslationConstants.ContentUri, translationId.ToString());
            var translationValues = new ContentValues();
            translationValues.Put(TranslationConstants.PickTime, pickTime);
            // Returns the provider's count of updated rows, which is 0 when the ID does not exist.
            // Updates are never queued, even while a batch is open.
            return context.ContentResolver.Update(uri, translationValues, null, null);
        }

        /// <summary>
        /// Deletes the translation.
        /// </summary>
        /// <param name="translationId">Translation identifier.</param>
        public void DeleteTranslation(int translationId)
        {
            // Deletes run at once whether or not a batch is open. Nothing in this method removes
            // the books or texts that refer to the translation.
            Android.Net.Uri uri = Android.Net.Uri.WithAppendedPath(TranslationConstants.ContentUri, translationId.ToString());
            this.context.ContentResolver.Delete(uri, null, null);
        }

        /// <summary>
        /// Determines if a book exist.
        /// </summary>
        /// <returns><c>true</c>, if the book exist, <c>false</c> otherwise.</returns>
        /// <param name="translationId">Translation identifier.</param>
        /// <param name="bookNumber">Book number.</param>
        public bool TranslationBookExists(int translationId, int bookNumber)
        {
            // Matches on both translation ID and book number. For example, translation 2 and book
            // 5 give the arguments ["2","5"] against "translation_id = ? AND number = ?".
            var selection = string.Format(
                "{0} = ? AND {1} = ?", 
                BookConstants.TranslationId, BookConstants.Number);
            var selectionArgs = new[] { translationId.ToString(), bookNumber.ToString() };
            IBookData book = this.ReadBook(selection: selection, selectionArgs: selectionArgs);
            return book != null;
        }

        /// <summary>
        /// Creates a book.
        /// </summary>
        /// <returns>The book.</returns>
        /// <param name="translationId">Translation identifier.</param>
        /// <param name="number">Book number.</param>
        /// <param name="name">Book name string.</param>
        public IBookData CreateBook(int translationId, int number, string name)
        {
            // The book is tied to its translation by translation_id. The number is the book's
            // position within that translation, separate from the row's _id.
            var bookValues = new ContentValues();
            bookValues.Put(BookConstants.TranslationId, translationId);
            bookValues.Put(BookConstants.Number, number);
            bookValues.Put(BookConstants.Name, name);

            IBookData book = null;
            // While a batch is open, the insert is queued and null is returned. Existence checks
            // made during the same batch will not see this book.
            if (this.isBatchInProgress)
            {
                var batchInsert = ContentProviderOperation.NewInsert(BookConstants.ContentUri).WithValues(bookValues);
                this.batchOperations.Add(batchInsert.Build());
            }
            else
            {
                // Insert a new book
                Android.Net.Uri newBookUri = this.context.ContentResolver.Insert(BookConstants.ContentUri, bookValues);
                // The ID comes from the returned URI's last segment, as in CreateTranslation. A
                // null URI or a non-numeric segment throws before the read-back happens.
                var newBookId = int.Parse(newBookUri.LastPathSegment);

                // Read new book
                book = this.ReadBook(bookId: newBookId);
            }

            return book;
        }

        /// <summary>
        /// Reads the books.
        /// </summary>
        /// <returns>The books.</returns>
        public IReadOnlyCollection<IBookData> ReadBooks()
        {
            // Returns every book in every translation, in ascending _id order, because ReadBooks
            // passes the ID column as the sort order.
            return this.ReadBooks(null, null);
        }

        /// <summary>
        /// Reads the book.
        /// </summary>
        /// <returns>The book.</returns>
        /// <param name="bookId">Book identifier.</param>
        public IBookData ReadBook(int bookId)
        {
            // The ID goes into the URI path; the result is null when no book has that ID.
            return this.ReadBook(bookId, null, null);
        }

        /// <summary>
        /// Reads the translation books.
        /// </summary>
        /// <returns>The translation books.</returns>
        /// <param name="translationId">Translation identifier.</param>
        public IReadOnlyCollection<IBookData> ReadTranslationBooks(int translationId)
        {
            // The results come back in _id order, which is the order the rows were inserted, not
            // necessarily book-number order.
            var selection = string.Format(
                "{0} = ?", 
                BookConstants.TranslationId);
            var selectionArgs = new[] { translationId.ToString() };
            return this.ReadBooks(selection: selection, selectionArgs: selectionArgs);
        }

        /// <summary>
        /// Reads the translation book.
        /// </summary>
        /// <returns>The translation book.</returns>
        /// <param name="translationId">Translation identifier.</param>
        /// <param name="bookNumber">Book number.</param>
        public IBookData ReadTranslationBook(int translationId, int bookNumber)
        {
            // No sort order is passed, so if several rows share the same translation and number,
            // the first row the provider returns is used.
            var selection = string.Format(
                "{0} = ? AND {1} = ?", 
                BookConstants.TranslationId, BookConstants.Number);
            var selectionArgs = new[] { translationId.ToString(), bookNumber.ToString() };
            return this.ReadBook(selection: selection, selectionArgs: selectionArgs);
        }

        /// <summary>
        /// Deletes the range of books by ID.
        /// </summary>
        /// <param name="beginBookId">Book identifier.</param>
        /// <param name="endBookId">End book identifier.</param>
        public void DeleteBooks(int beginBookId, int endBookId)
        {
            // The ID range is inclusive: begin 10 and end 12 remove IDs 10, 11 and 12. A begin
            // greater than the end matches nothing. Row IDs are compared here, not book numbers.
            Android.Net.Uri uri = MiroviaSqlCpDatabase.BookConstants.ContentUri;
            var selection = string.Format(
                "{0} >= ? AND {0} <= ?", 
                MiroviaSqlCpDatabase.BookConstants.Id);
            var selectionArgs = new[] { beginBookId.ToString(), endBookId.ToString() };
            this.context.ContentResolver.Delete(uri, selection, selectionArgs);
        }

        /// <summary>
        /// Deletes the book.
        /// </summary>
        /// <param name="bookId">Book identifier.</param>
        public void DeleteBook(int bookId)
        {
            // Removes a single book by appending its ID to the URI; an unknown ID deletes nothing
            // and raises no error.
            Android.Net.Uri uri = Android.Net.Uri.WithAppendedPath(MiroviaSqlCpDatabase.BookConstants.ContentUri, bookId.ToString());
            this.context.ContentResolver.Delete(uri, null, null);
        }

        /// <summary>
        /// Determines whether a book chapter exists.
        /// </summary>
        /// <returns><c>true</c>, if a book contains the chapter, <c>false</c> otherwise.</returns>
        /// <param name="bookNumber">Book number.</param>
        /// <param name="chapterNumber">Chapter number.</param>
        public bool BookChapterExists(int bookNumber, int chapterNumber)
        {
            // Chapters are keyed by book number, not by book row ID, so the check is true if any
            // chapter row carries that book number and chapter number.
            var selection = string.Format(
                "{0} = ? AND {1} = ?", 
                ChapterConstants.BookNumber, ChapterConstants.Number);
            var selectionArgs = new[] { bookNumber.ToString(), chapterNumber.ToString() };
            IChapterData chapter = this.ReadChapter(selection: selection, selectionArgs: selectionArgs);
            return chapter != null;
        }

        /// <summary>
        /// Creates the chapter.
        /// </summary>
        /// <returns>The chapter.</returns>
        /// <param name="bookNumber">Book number.</param>
        /// <param name="number">Chapter number.</param>
        public IChapterData CreateChapter(int bookNumber, int number)
        {
            // Only the book number and chapter number are stored; the row ID is assigned by the
            // provider.
            var chapterValues = new ContentValues();
            chapterValues.Put(ChapterConstants.BookNumber, bookNumber);
            chapterValues.Put(ChapterConstants.Number, number);

            IChapterData chapter = null;
            // A queued chapter is invisible to reads until CommitBatch applies it, and null is
            // returned in the meantime.
            if (this.isBatchInProgress)
            {
                var batchInsert = ContentProviderOperation.NewInsert(ChapterConstants.ContentUri).WithValues(chapterValues);
                this.batchOperations.Add(batchInsert.Build());
            }
            else
            {
                // Insert new chapter
                Android.Net.Uri newChapterUri = this.context.ContentResolver.Insert(ChapterConstants.ContentUri, chapterValues);
                // The new chapter ID is parsed from the URI segment and read back; a URI ending in
                // /chapter/58 gives 58.
                var newChapterId = int.Parse(newChapterUri.LastPathSegment);

                // Read it
                chapter = this.ReadChapter(chapterId: newChapterId);
            }

            return chapter;
        }

        /// <summary>
        /// Reads the chapters.
        /// </summary>
        /// <returns>The chapters.</returns>
        public IReadOnlyCollection<IChapterData> ReadChapters()
        {
            // Returns every chapter row, in ascending _id order.
            return this.ReadChapters(null, null);
        }

        /// <summary>
        /// Reads the chapter.
        /// </summary>
        /// <returns>The chapter.</returns>
        /// <param name="chapterId">Chapter identifier.</param>
        public IChapterData ReadChapter(int chapterId)
        {
            // The ID goes into the URI path; the result is null when no chapter has that ID.
            return this.ReadChapter(chapterId, null, null);
        }

        /// <summary>
        /// Reads the book chapters in order.
        /// </summary>
        /// <returns>The book chapters.</returns>
        /// <param name="bookNumber">Book number.</param>
        public IReadOnlyCollection<IChapterData> ReadBookChapters(int bookNumber)
        {
            // The order comes from the _id sort in ReadChapters, not from the chapter number, so
            // chapters come back in the order their IDs were assigned.
            var selection = string.Format(
                "{0} = ?", 
                ChapterConstants.BookNumber);
            var selectionArgs = new[] { bookNumber.ToString() };
            return this.ReadChapters(selection: selection, selectionArgs: selectionArgs);
        }

        /// <summary>
        /// Reads the book chapter.
        /// </summary>
        /// <returns>The book chapter.</returns>
        /// <param name="bookNumber">Book number.</param>
        /// <param name="chapterNumber">Chapter number.</param>
        public IChapterData ReadBookChapter(int bookNumber, int chapterNumber)
        {
            // The same two-column match as BookChapterExists, but the row itself is returned, or
            // null if none matches.
            var selection = string.Format(
                "{0} = ? AND {1} = ?", 
                ChapterConstants.BookNumber, ChapterConstants.Number);
            var selectionArgs = new[] { bookNumber.ToString(), chapterNumber.ToString() };
            return this.ReadChapter(selection: selection, selectionArgs: selectionArgs);
        }

        /// <summary>
        /// Reads the verse chapter.
        /// </summary>
        /// <returns>The verse chapter.</returns>
        /// <param name="verseId">Verse identifier.</param>
        public IChapterData ReadVerseChapter(int verseId)
        {
            // The verse supplies the ID of its chapter row. A missing verse returns null without
            // making the chapter query.
            VerseData verse = this.ReadVerse(verseId, null, null);
            if (verse == null)
            {
                return null;
            }

            return this.ReadChapter(chapterId: verse.ChapterId);
        }

        /// <summary>
        /// Determines if a chapter contains the verse.
        /// </summary>
        /// <returns><c>true</c>, if a chapter contains the verse, <c>false</c> otherwise.</returns>
        /// <param name="chapterId">Chapter identifier.</param>
        /// <param name="verseNumber">Verse number.</param>
        public bool ChapterVerseExists(int chapterId, int verseNumber)
        {
            // The verse is matched by its chapter's row ID plus the verse number; for example,
            // chapter 58 and verse 4 give the arguments ["58","4"].
            var selection = string.Format(
                "{0} = ? AND {1} = ?", 
                VerseConstants.ChapterId, VerseConstants.Number);
            var selectionArgs = new[] { chapterId.ToString(), verseNumber.ToString() };
            IVerseData verse = this.ReadVerse(selection: selection, selectionArgs: selectionArgs);
            return verse != null;
        }

        /// <summary>
        /// Creates the verse.
        /// </summary>
        /// <returns>The verse.</returns>
        /// <param name="chapterId">Chapter identifier.</param>
        /// <param name="number">Verse number.</param>
        public IVerseData CreateVerse(int chapterId, int number)
        {
            // A verse links to its chapter by chapter row ID, unlike chapters, which link to books
            // by book number.
            var verseValues = new ContentValues();
            verseValues.Put(VerseConstants.ChapterId, chapterId);
            verseValues.Put(VerseConstants.Number, number);

            IVerseData verse = null;
            // A queued verse has no ID yet, so the method returns null, and any texts for it need
            // a verse ID obtained some other way.
            if (this.isBatchInProgress)
            {
                var batchInsert = ContentProviderOperation.NewInsert(VerseConstants.ContentUri).WithValues(verseValues);
                this.batchOperations.Add(batchInsert.Build());
            }
            else
            {
                // Insert a new verse
                Android.Net.Uri newVerseUri = this.context.ContentResolver.Insert(VerseConstants.ContentUri, verseValues);
                // The new verse ID is parsed from the returned URI and then read back by ID.
                var newVerseId = int.Parse(newVerseUri.LastPathSegment);

                // Read the new verse
                verse = this.ReadVerse(verseId: newVerseId);
            }

            return verse;
        }

        /// <summary>
        /// Reads the verses.
        /// </summary>
        /// <returns>The verses.</returns>
        public IReadOnlyCollection<IVerseData> ReadVerses()
        {
            // Returns every verse row, in ascending _id order.
            return this.ReadVerses(null, null);
        }

        /// <summary>
        /// Reads the verses in a range, inclusive.
        /// </summary>
        /// <returns>The verses.</returns>
        /// <param name="beginVerseId">Begin verse identifier.</param>
        /// <param name="endVerseId">End verse identifier.</param>
        public IEnumerable<IVerseData> ReadVerses(int beginVerseId, int endVerseId)
        {
            // The ID range is inclusive: 100 to 105 returns the verses with IDs 100 through 105,
            // in ascending order. The declared return type is IEnumerable, but the value is the
            // read-only list built by the private reader.
            var selection = string.Format(
                "{0} >= ? AND {0} <= ?", 
                VerseConstants.Id);
            var selectionArgs = new[] { beginVerseId.ToString(), endVerseId.ToString() };
            return this.ReadVerses(selection: selection, selectionArgs: selectionArgs);
        }

        /// <summary>
        /// Reads the verse.
        /// </summary>
        /// <returns>The verse.</returns>
        /// <param name="verseId">Verse identifier.</param>
        public IVerseData ReadVerse(int verseId)
        {
            // The ID goes into the URI path; the result is null when no verse has that ID.
            return this.ReadVerse(verseId, null, null);
        }

        /// <summary>
        /// Reads the verse.
        /// </summary>
        /// <returns>The verse.</returns>
        /// <param name="bookNumber">Book number.</param>
        /// <param name="chapterNumber">Chapter number.</param>
        /// <param name="verseNumber">Verse number.</param>
        public IVerseData ReadVerse(int bookNumber, int chapterNumber, int verseNumber)
        {
            // Looks up the verse in two steps: first the chapter row from the book and chapter
            // numbers, then the verse within that chapter row.
            IVerseData verse = null;
            var chapterSelection = string.Format(
                "{0} = ? AND {1} = ?",
                ChapterConstants.BookNumber, ChapterConstants.Number);
            var chapterSelectionArgs = new[] { bookNumber.ToString(), chapterNumber.ToString() };
            // No sort order is passed, so if several chapter rows share the same book and chapter
            // numbers, the first one the provider returns is used.
            ChapterData chapter = this.ReadChapter(selection: chapterSelection, selectionArgs: chapterSelectionArgs);
            if (chapter != null)
            {
                var verseSelection = string.Format(
                    "{0} = ? AND {1} = ?",
                    VerseConstants.ChapterId, VerseConstants.Number);
                // The chapter's row ID, not its number, keys the verse lookup. For example, book
                // 1, chapter 3 resolving to chapter row 58 gives the arguments ["58", verse
                // number].
                var verseSelectionArgs = new[] { chapter.Id.ToString(), verseNumber.ToString() };
                verse = this.ReadVerse(selection: verseSelection, selectionArgs: verseSelectionArgs);
            }

            // Null when either the chapter or the verse is missing.
            return verse;
        }

        /// <summary>
        /// Reads chapter verses in order.
        /// </summary>
        /// <returns>The chapter verses.</returns>
        /// <param name="chapterId">Chapter identifier.</param>
        public IReadOnlyCollection<IVerseData> ReadChapterVerses(int chapterId)
        {
            // Returns all verses of one chapter row in _id order, which matches verse order only
            // if the verses were inserted in that order.
            var selection = string.Format(
                "{0} = ?", 
                VerseConstants.ChapterId);
            var selectionArgs = new[] { chapterId.ToString() };
            return this.ReadVerses(selection: selection, selectionArgs: selectionArgs);
        }

        /// <summary>
        /// Reads the chapter verse.
        /// </summary>
        /// <returns>The chapter verse.</returns>
        /// <param name="chapterId">Chapter identifier.</param>
        /// <param name="verseNumber">Verse number.</param>
        public IVerseData ReadChapterVerse(int chapterId, int verseNumber)
        {
            // Returns the first verse row with this chapter ID and verse number, or null.
            var selection = string.Format(
                "{0} = ? AND {1} = ?", 
                VerseConstants.ChapterId, VerseConstants.Number);
            var selectionArgs = new[] { chapterId.ToString(), verseNumber.ToString() };
            return this.ReadVerse(selection: selection, selectionArgs: selectionArgs);
        }

        /// <summary>
        /// Reads the text verse.
        /// </summary>
        /// <returns>The text verse.</returns>
        /// <param name="textId">Text identifier.</param>
        public IVerseData ReadTextVerse(int textId)
        {
            // The text supplies the verse ID; a missing text returns null without making the verse
            // query.
            TextData text = this.ReadText(textId, null, null);
            if (text == null)
            {
                return null;
            }

            // Goes through the public ReadVerse(int), which appends the ID to the URI.
            return this.ReadVerse(text.VerseId);
        }

        /// <summary>
        /// Determines if translation contains verse text.
        /// </summary>
        /// <returns><c>true</c>, if verse text exists, <c>false</c> otherwise.</returns>
        public bool TranslationVerseTextExists(
            int translationId, 
            int verseId)
        {
            // Returns true when the translation has one or more text rows for this verse ID.
            var selection = string.Format(
                "{0} = ? AND {1} = ?", 
                TextConstants.TranslationId, TextConstants.VerseId);
            var selectionArgs = new[] { translationId.ToString(), verseId.ToString() };
            ITextData text = this.ReadText(selection: selection, selectionArgs: selectionArgs);
            return text != null;
        }

        /// <summary>
        /// Creates the text.
        /// </summary>
        /// <returns>The text.</returns>
        /// <param name="translationId">Translation identifier.</param>
        /// <param name="verseId">Verse identifier.</param>
        /// <param name="text">Verse text.</param>
        public ITextData CreateText(
            int translationId, 
            int verseId, 
            string text)
        {
            // The text row joins a verse and a translation; both IDs are stored as plain integer
            // columns.
            var textValues = new ContentValues();
            textValues.Put(TextConstants.VerseId, verseId);
            textValues.Put(TextConstants.TranslationId, translationId);
            textValues.Put(TextConstants.Text, text);

            ITextData textData = null;
            // Queued texts return null. A bulk import therefore usually needs the verse IDs to
            // exist already, because verses created in the same batch have no IDs yet.
            if (this.isBatchInProgress)
            {
                var batchInsert = ContentProviderOperation.NewInsert(TextConstants.ContentUri).WithValues(textValues);
                this.batchOperations.Add(batchInsert.Build());
            }
            else
            {
                // Insert a new text
                Android.Net.Uri newTextUri = this.context.ContentResolver.Insert(TextConstants.ContentUri, textValues);
                // The new text ID is parsed from the returned URI and then read back.
                var newTextId = int.Parse(newTextUri.LastPathSegment);

                // Read the new text
                textData = this.ReadText(textId: newTextId);
            }

            return textData;
        }

        /// <summary>
        /// Reads the text passages.
        /// </summary>
        /// <returns>The texts.</returns>
        /// <param name="textFilter">Text filter.</param>
        public IReadOnlyCollection<ITextData> ReadTexts(TextFilterData textFilter = null)
        {
            // Selection
            var selections = new List<string>();
            // Selections and arguments are built as two parallel lists. Each clause is added
            // together with its own arguments, so placeholders and values stay in the same order.
            var selectionArgs = new List<string>();

            // Filter
            if (textFilter != null)
            {
                // Translation 
                if (textFilter.TranslationId.HasValue)
                {
                    // The translation filter adds one equality clause and one argument.
                    selections.Add(MiroviaSqlCpDatabase.TextConstants.TranslationId + " = ?");
                    selectionArgs.Add(textFilter.TranslationId.Value.ToString());
                }

                // Begin verse
                if (textFilter.BeginVerseId.HasValue)
                {
                    // The begin bound is inclusive, because the clause uses greater-than-or-equal.
                    selections.Add(MiroviaSqlCpDatabase.TextConstants.VerseId + " >= ?");
                    selectionArgs.Add(textFilter.BeginVerseId.Value.ToString());
                }

                // End verse
                if (textFilter.EndVerseId.HasValue)
                {
                    // The end bound is inclusive too. For example, translation 3 with verses 10 to
                    // 20 becomes "translation_id = ? AND verse_id >= ? AND verse_id <= ?" with the
                    // arguments ["3","10","20"].
                    selections.Add(MiroviaSqlCpDatabase.TextConstants.VerseId + " <= ?");
                    selectionArgs.Add(textFilter.EndVerseId.Value.ToString());
                }

                // Text query
                if (textFilter.TextQuery != null)
                {
                    // Generate the query
                    var queryGenerator = new MiroviaSqlTextQueryGenerator(MiroviaSqlCpDatabase.TextConstants.Text);
                    // The query object writes its SQL fragment and its parameters into the
                    // generator, which is given the text column name to search.
                    textFilter.TextQuery.GenerateQuery(queryGenerator);

                    // Add query and parameters
                    selections.Add(queryGenerator.Query);
                    // The generator's parameters go after the earlier arguments, just as its
                    // fragment is joined after the earlier clauses. A null filter, or a filter
                    // with no values set, passes a null selection and null arguments, which
                    // returns every text in _id order.
                    selectionArgs.AddRange(queryGenerator.Parameters);
                }
            }

            // Read texts
            return this.ReadTexts(
                selections.Any() ? string.Join(" AND ", selections) : null,
                selectionArgs.Any() ? selectionArgs.ToArray() : null);
        }

        /// <summary>
        /// Reads the text.
        /// </summary>
        /// <returns>The text.</returns>
        /// <param name="textId">Text identifier.</param>
        public ITextData ReadText(int textId)
        {
            // The ID goes into the URI path; the result is null when no text has that ID.
            return this.ReadText(textId, null, null);
        }

        /// <summary>
        /// Reads the translation verse text.
        /// </summary>
        /// <returns>The translation verse text.</returns>
        /// <param name="translationId">Translation identifier.</param>
        /// <param name="verseId">Verse identifier.</param>
        public ITextData ReadTranslationVerseText(int translationId, int verseId)
        {
            // The placeholders are verse first and then translation, and the arguments follow the
            // same order. Changing one list without the other would match the wrong rows.
            var selection = string.Format(
                "{0} = ? AND {1} = ?", 
                TextConstants.VerseId, TextConstants.TranslationId);
            var selectionArgs = new[] { verseId.ToString(), translationId.ToString() };
            return this.ReadText(selection: selection, selectionArgs: selectionArgs);
        }

        /// <summary>
        /// Deletes the text range by ID.
        /// </summary>
        /// <param name="beginTextId">Begin text identifier.</param>
        /// <param name="endTextId">End text identifier.</param>
        public void DeleteTexts(int beginTextId, int endTextId)
        {
            // The text ID range is inclusive on both ends; a begin greater than the end matches
            // nothing.
            Android.Net.Uri uri = MiroviaSqlCpDatabase.TextConstants.ContentUri;
            var selection = string.Format(
                "{0} >= ? AND {0} <= ?", 
                MiroviaSqlCpDatabase.TextConstants.Id);
            var selectionArgs = new[] { beginTextId.ToString(), endTextId.ToString() };
            this.context.ContentResolver.Delete(uri, selection, selectionArgs);
        }

        /// <summary>
        /// Deletes the text passage.
        /// </summary>
        /// <param name="textId">Text identifier.</param>
        public void DeleteText(int textId)
        {
            // Removes one text by appending its ID to the URI.
            Android.Net.Uri uri = Android.Net.Uri.WithAppendedPath(MiroviaSqlCpDatabase.TextConstants.ContentUri, textId.ToString());
            this.context.ContentResolver.Delete(uri, null, null);
        }

        /// <summary>
        /// Determines whether the specified App name exists.
        /// </summary>
        /// <returns><c>true</c>, if app name exists, <c>false</c> otherwise.</returns>
        /// <param name="name">Name string.</param>
        public bool AppNameExists(string name)
        {
            // Delegates to the name lookup and reports whether it found a row.
            IAppData app = this.ReadApp(name);
            return app != null;
        }

        /// <summary>
        /// Determines whether the specified App package exists.
        /// </summary>
        /// <returns><c>true</c>, if app package exists, <c>false</c> otherwise.</returns>
        /// <param name="name">Name string.</param>
        public bool AppPackageExists(string name)
        {
            // The value passed as name is compared against the package column, not the name
            // column.
            var selection = string.Format(
                "{0} = ?", 
                AppConstants.Package);
            var selectionArgs = new[] { name };
            AppData app = this.ReadApp(selection: selection, selectionArgs: selectionArgs);
            return app != null;
        }

        /// <summary>
        /// Creates an app.
        /// </summary>
        /// <returns>The app.</returns>
        /// <param name="name">Name string.</param>
        /// <param name="package">Package string.</param>
        public IAppData CreateApp(string name, string package)
        {
            // App creation ignores any open batch: the insert happens immediately and the stored
            // row is returned.
            var appValues = new ContentValues();
            appValues.Put(AppConstants.Name, name);
            appValues.Put(AppConstants.Package, package);

            // Insert a new app
            Android.Net.Uri newAppUri = this.context.ContentResolver.Insert(AppConstants.ContentUri, appValues);
            // The new app ID is parsed from the last URI segment; a null URI or a non-numeric
            // segment throws.
            var newAppId = int.Parse(newAppUri.LastPathSegment);

            // Read the new app data
            return this.ReadApp(appId: newAppId);
        }

        /// <summary>
        /// Reads the apps.
        /// </summary>
        /// <returns>The apps.</returns>
        public IReadOnlyCollection<IAppData> ReadApps()
        {
            // The result is sorted by name descending, with "LIMIT -1", which means no limit.
            return this.ReadApps(null, null);
        }

        /// <summary>
        /// Reads the app.
        /// </summary>
        /// <returns>The app.</returns>
        /// <param name="appId">App identifier.</param>
        public IAppData ReadApp(int appId)
        {
            // The ID goes into the URI path; the result is null when no app has that ID.
            return this.ReadApp(appId, null, null);
        }

        /// <summary>
        /// Reads the app.
        /// </summary>
        /// <returns>The app.</returns>
        /// <param name="name">Name string.</param>
        public IAppData ReadApp(string name)
        {
            // Matches the exact name with a bound argument and returns the first match, or null.
            var selection = string.Format(
                "{0} = ?", 
                AppConstants.Name);
            var selectionArgs = new[] { name };
            return this.ReadApp(selection: selection, selectionArgs: selectionArgs);
        }

        /// <summary>
        /// Deletes the app.
        /// </summary>
        /// <param name="appId">App identifier.</param>
        public void DeleteApp(int appId)
        {
            // Removes one app by ID at once; nothing here removes its app passage pick rows.
            Android.Net.Uri uri = Android.Net.Uri.WithAppendedPath(AppConstants.ContentUri, appId.ToString());
            this.context.ContentResolver.Delete(uri, null, null);
        }

        /// <summary>
        /// Creates the passage pick.
        /// </summary>
        /// <returns>The passage pick database identifier.</returns>
        /// <param name="hash">Pick hash number.</param>
        /// <param name="passageId">Passage identifier string.</param>
        public IPassagePickData CreatePassagePick(int hash, string passageId)
        {
            // Passage picks are never queued; each call inserts one row at once and reads it back.
            var passagePickValues = new ContentValues();
            passagePickValues.Put(PassagePickConstants.Hash, hash);
            passagePickValues.Put(PassagePickConstants.PassageId, passageId);

            // Insert a new passage pick
            Android.Net.Uri newPassagePickUri = this.context.ContentResolver.Insert(PassagePickConstants.ContentUri, passagePickValues);
            // The new ID is parsed from the returned URI, and the stored row is returned.
            var newPassagePickId = int.Parse(newPassagePickUri.LastPathSegment);

            // Read it
            return this.ReadPassagePick(passagePickId: newPassagePickId);
        }

        /// <summary>
        /// Reads the passage picks.
        /// </summary>
        /// <returns>The passage picks.</returns>
        public IReadOnlyCollection<IPassagePickData> ReadPassagePicks()
        {
            // No sort order is passed, so the provider's default order decides the sequence.
            return this.ReadPassagePicks(null, null);
        }

        /// <summary>
        /// Reads the recent passage picks.
        /// </summary>
        /// <returns>The recent passage picks.</returns>
        /// <param name="appId">App identifier.</param>
        /// <param name="offset">Offset.</param>
        /// <param name="limit">Limit.</param>
        public IReadOnlyCollection<IPassagePickData> ReadRecentPassagePicks(int appId, int offset = 0, int limit = -1)
        {
            // Filters the app passage pick rows to one app; the private reader orders them by
            // pick_time descending and applies the offset and limit.
            var selection = string.Format(
                "{0} = ?",
                AppPassagePickConstants.AppId);
            var selectionArgs = new[] { appId.ToString() };
            // Each app pick row costs one more provider query to load its passage pick, so a page
            // of 20 makes 21 queries. Rows whose passage pick no longer exists become null entries
            // in the list.
            return new List<IPassagePickData>(this.ReadAppPassagePicks(selection: selection, selectionArgs: selectionArgs, offset: offset, limit: limit)
                .Select(appPassagePick => this.ReadPassagePick(appPassagePick.PassagePickId))).AsReadOnly();
        }

        /// <summary>
        /// Reads the passage pick.
        /// </summary>
        /// <returns>The passage pick.</returns>
        /// <param name="passagePickId">Passage pick identifier.</param>
        public IPassagePickData ReadPassagePick(int passagePickId)
        {
            // The ID goes into the URI path; the result is null when no passage pick has that ID.
            return this.ReadPassagePick(passagePickId, null, null);
        }

        /// <summary>
        /// Reads the passage pick.
        /// </summary>
        /// <returns>The passage pick.</returns>
        /// <param name="hash">Pick hash number.</param>
        /// <param name="passageId">Passage identifier string.</param>
        public IPassagePickData ReadPassagePick(int hash, string passageId)
        {
            // Only the hash goes to the provider; the passage ID is compared in memory with
            // ordinal string equality, which separates rows that share a hash. For example, with
            // two rows of hash 91 and passage IDs "a" and "b", asking for "b" loads both and
            // returns the second.
            var selection = string.Format(
                "{0} = ?", 
                PassagePickConstants.Hash);
            var selectionArgs = new[] { hash.ToString() };
            return this.ReadPassagePicks(selection: selection, selectionArgs: selectionArgs)
                .FirstOrDefault(p => p.PassageId == passageId);
        }

        /// <summary>
        /// Reads the last passage pick.
        /// </summary>
        /// <returns>The last passage pick.</returns>
        /// <param name="appId">Application identifier.</param>
        public IPassagePickData ReadLastPassagePick(int appId)
        {
            // Uses the same filter as ReadRecentPassagePicks, with the page fixed to offset 0 and
            // limit 1.
            var selection = string.Format(
                "{0} = ?",
                AppPassagePickConstants.AppId);
            var selectionArgs = new[] { appId.ToString() };
            // The newest pick for the app is loaded through the private reader; FirstOrDefault
            // gives null when the app has no picks, or when the single pick's row is gone.
            return new List<PassagePickData>(this.ReadAppPassagePicks(selection: selection, selectionArgs: selectionArgs, offset: 0, limit: 1)
                .Select(appPassagePick => this.ReadPassagePick(appPassagePick.PassagePickId, null, null))).FirstOrDefault();
        }

        /// <summary>
        /// Deletes the passage pick.
        /// </summary>
        /// <param name="passagePickId">Passage pick identifier.</param>
        public void DeletePassagePick(int passagePickId)
        {
            // Deletes the passage pick by ID at once; nothing here removes the app passage pick
            // rows that point to it.
            Android.Net.Uri uri = Android.Net.Uri.WithAppendedPath(PassagePickConstants.ContentUri, passagePickId.ToString());
            this.context.ContentResolver.Delete(uri, null, null);
        }

        /// <summary>
        /// Creates the app passage pick.
        /// </summary>
        /// <returns>The app passage pick.</returns>
        /// <param name="passagePickId">Passage pick identifier.</param>
        /// <param name="appId">App identifier.</param>
        /// <param name="pickTime">Pick time.</param>
        public IAppPassagePickData CreateAppPassagePick(int passagePickId, int appId, long pickTime)
        {
            // Records that an app picked a passage at a given time. The pick time is what the
            // recent and last queries sort on.
            var appPassagePickValues = new ContentValues();
            appPassagePickValues.Put(AppPassagePickConstants.PassagePickId, passagePickId);
            appPassagePickValues.Put(AppPassagePickConstants.AppId, appId);
            appPassagePickValues.Put(AppPassagePickConstants.PickTime, pickTime);

            // Insert a new app passage pick
            Android.Net.Uri newAppPassagePickUri = this.context.ContentResolver.Insert(AppPassagePickConstants.ContentUri, appPassagePickValues);
            // The new ID is parsed from the returned URI, and the stored row is read back.
            var newAppPassagePickId = int.Parse(newAppPassagePickUri.LastPathSegment);

            // Read it
            return this.ReadAppPassagePick(appPassagePickId: newAppPassagePickId);
        }

        /// <summary>
        /// Reads the app passage picks.
        /// </summary>
        /// <returns>The app passage picks.</returns>
        public IReadOnlyCollection<IAppPassagePickData> ReadAppPassagePicks()
        {
            // Uses the defaults offset 0 and limit -1, giving the sort "pick_time DESC LIMIT 0,
            // -1", which returns every row, newest first.
            return this.ReadAppPassagePicks(null, null);
        }

        /// <summary>
        /// Reads the app passage pick.
        /// </summary>
        /// <returns>The app passage pick.</returns>
        /// <param name="appPassagePickId">App passage pick identifier.</param>
        public IAppPassagePickData ReadAppPassagePick(int appPassagePickId)
        {
            // The ID goes into the URI path; the result is null when no row has that ID.
            return this.ReadAppPassagePick(appPassagePickId, null, null);
        }

        /// <summary>
        /// Deletes the passage pick.
        /// </summary>
        /// <param name="appPassagePickId">Passage pick identifier.</param>
        public void DeleteAppPassagePick(int appPassagePickId)
        {
            // Removes one app passage pick record at once, leaving the passage pick itself in
            // place.
            Android.Net.Uri uri = Android.Net.Uri.WithAppendedPath(AppPassagePickConstants.ContentUri, appPassagePickId.ToString());
            this.context.ContentResolver.Delete(uri, null, null);
        }

        #region Batch Operations

        /// <summary>
        /// Begins a batch operation.
        /// </summary>
        public void BeginBatch()
        {
            // Note the batch operation
            this.isBatchInProgress = true;
        }

        /// <summary>
        /// Commits a batch operation.
        /// </summary>
        public void CommitBatch()
        {
            // Does nothing when no batch is open, so a second commit is harmless. If ApplyBatch
            // throws, EndBatch is not reached, and the queue and the open flag stay as they were.
            if (this.isBatchInProgress)
            {
                // All queued operations are sent to this authority's provider in the order they
                // were queued.
                this.context.ContentResolver.ApplyBatch(Authority, this.batchOperations);

                // Batch committed
                this.EndBatch();
            }
        }

        /// <summary>
        /// Ends a batch operation.
        /// </summary>
        public void EndBatch()
        {
            // Clear batch operations
            this.batchOperations.Clear();

            // Not committed
            this.isBatchInProgress = false;
        }

        #endregion

        /// <summary>
        /// Every reader in this class gets its cursor here and must Close it after reading.
        /// Arguments go unchanged to the CursorLoader, so a null selection, null arguments or a
        /// null sort order each leave that part of the query to the provider's defaults.
        /// </summary>
        private ICursor GetCursor(
            Android.Net.Uri uri, 
            string[] projection,
            string selection,
            string[] selectionArgs,
            string sortOrder)
        {
            // CursorLoader's must be loaded from the main thread
            CursorLoader loader = null;
            // The event blocks the calling thread until the UI thread has either built the loader
            // or caught the failure.
            var mre = new ManualResetEvent(false);
            // The context must be an Activity. Any other context makes this null, and the next
            // line then throws a NullReferenceException.
            var activity = this.context as Activity;
            Exception exception = null;
            // Android runs the action at once when the caller is already on the UI thread, and
            // posts it otherwise, so a call from the UI thread does not block forever on the wait
            // below.
            activity.RunOnUiThread(() =>
            {
                try
                {
                    // Constructing the loader only stores the query; nothing runs against the
                    // provider yet.
                    loader = new CursorLoader(activity, uri, projection, selection, selectionArgs, sortOrder);
                }
                catch (Exception e)
                {
                    exception = e;
                }
                // Set is reached after both success and failure, because the catch takes every
                // Exception, so WaitOne always returns.
                mre.Set();
            });
            mre.WaitOne();

            // A failure captured on the UI thread is raised again on the calling thread, so
            // callers see it as a normal exception.
            if (exception != null)
            {
                throw exception;
            }

            // LoadInBackground runs the query synchronously on the calling thread, so a call from
            // the UI thread does database work there. A null or non-cursor result becomes a
            // PlatformNotSupportedException.
            return loader.LoadInBackground() as ICursor ?? throw new PlatformNotSupportedException();
        }

        #region Translation Queries

        /// <summary>
        /// Reads the translations.
        /// </summary>
        /// <returns>The translations.</returns>
        /// <param name="selection">Selection string.</param>
        /// <param name="selectionArgs">Selection string arguments.</param>
        private IReadOnlyCollection<ITranslationData> ReadTranslations(
            string selection, 
            string[] selectionArgs,
            int limit = -1)
        {
            // Used by both the full listing and the latest-only read, which differ only in the
            // limit.
            Android.Net.Uri uri = TranslationConstants.ContentUri;
            var projection = new[]
            {
                TranslationConstants.Id,
                TranslationConstants.Name,
                TranslationConstants.Abbrev,
                TranslationConstants.Info,
                TranslationConstants.OsisUrl,
                TranslationConstants.PickTime
            };

            // The limit travels inside the sort-order string: the default gives "pick_time DESC
            // LIMIT -1", and ReadLastTranslation gives "pick_time DESC LIMIT 1".
            ICursor cursor = this.GetCursor(uri, projection, selection, selectionArgs, string.Format("{0} DESC LIMIT {1}", TranslationConstants.PickTime, limit));

            var translations = new List<ITranslationData>();
            // MoveToFirst is false on an empty result, which gives an empty list. Otherwise, the
            // loop reads rows until MoveToNext reports the end.
            if (cursor.MoveToFirst())
            {
                bool hasMoreData = true;
                while (hasMoreData)
                {
                    // Columns are found by name, so the projection order can change without
                    // breaking these reads, as long as each named column stays in the projection.
                    translations.Add(new TranslationData(
                        cursor.GetInt(cursor.GetColumnIndex(TranslationConstants.Id)), 
                        cursor.GetString(cursor.GetColumnIndex(TranslationConstants.Name)), 
                        cursor.GetString(cursor.GetColumnIndex(TranslationConstants.Abbrev)), 
                        cursor.GetString(cursor.GetColumnIndex(TranslationConstants.Info)),
                        cursor.GetString(cursor.GetColumnIndex(TranslationConstants.OsisUrl)), 
                        cursor.GetLong(cursor.GetColumnIndex(TranslationConstants.PickTime))));
                    hasMoreData = cursor.MoveToNext();
                }
            }

            // The cursor is closed before returning, so the caller gets a plain list that does not
            // depend on the cursor.
            cursor.Close();

            // Satisfy requirement IReadOnlyCollection
            return translations.AsReadOnly();
        }

        /// <summary>
        /// Reads the translation.
        /// </summary>
        /// <returns>The translation.</returns>
        /// <param name="selection">Selection string.</param>
        /// <param name="selectionArgs">Selection string arguments.</param>
        private TranslationData ReadTranslation(int? translationId = null, string selection = null, string[] selectionArgs = null)
        {
            // Uri
            Android.Net.Uri uri = TranslationConstants.ContentUri;
            // An ID selects a single-row URI. A selection can be combined with it, or used alone
            // with the table URI.
            if (translationId.HasValue)
            {
                uri = Android.Net.Uri.WithAppendedPath(uri, translationId.ToString());
            }

            var projection = new[]
            {
                TranslationConstants.Id,
                TranslationConstants.Name,
                TranslationConstants.Abbrev,
                TranslationConstants.Info,
                TranslationConstants.OsisUrl,
                TranslationConstants.PickTime
            };

            // No sort order is passed, so when a selection matches several rows, the first row in
            // the provider's order wins.
            ICursor cursor = this.GetCursor(uri, projection, selection, selectionArgs, null);
            TranslationData translation = null;
            // Only the first row is read; any further matches are ignored.
            if (cursor.MoveToFirst())
            {
                translation = new TranslationData(
                    cursor.GetInt(cursor.GetColumnIndex(TranslationConstants.Id)), 
                    cursor.GetString(cursor.GetColumnIndex(TranslationConstants.Name)),
                    cursor.GetString(cursor.GetColumnIndex(TranslationConstants.Abbrev)), 
                    cursor.GetString(cursor.GetColumnIndex(TranslationConstants.Info)), 
                    cursor.GetString(cursor.GetColumnIndex(TranslationConstants.OsisUrl)), 
                    cursor.GetLong(cursor.GetColumnIndex(TranslationConstants.PickTime)));
            }

            // The cursor is closed on both the found and not-found paths, and null is returned
            // when no row came back.
            cursor.Close();
            return translation;
        }

        #endregion

        #region Book Queries

        /// <summary>
        /// Reads the books.
        /// </summary>
        /// <returns>The books.</returns>
        /// <param name="selection">Selection string.</param>
        /// <param name="selectionArgs">Selection string arguments.</param>
        private IReadOnlyCollection<IBookData> ReadBooks(string selection, string[] selectionArgs)
        {
            // The shared list reader behind ReadBooks, ReadTranslationBooks and similar callers.
            Android.Net.Uri uri = BookConstants.ContentUri;
            var projection = new string[]
            {
                BookConstants.Id,
                BookConstants.TranslationId,
                BookConstants.Number,
                BookConstants.Name
            };

            // Passing the ID column as the sort order gives ascending _id order.
            ICursor cursor = this.GetCursor(uri, projection, selection, selectionArgs, BookConstants.Id);

            var books = new List<IBookData>();
            // An empty cursor leaves the list empty; otherwise every row becomes a BookData.
            if (cursor.MoveToFirst())
            {
                bool hasMoreData = true;
                while (hasMoreData)
                {
                    books.Add(new BookData(
                        cursor.GetInt(cursor.GetColumnIndex(BookConstants.Id)), 
                        cursor.GetInt(cursor.GetColumnIndex(BookConstants.TranslationId)), 
                        cursor.GetInt(cursor.GetColumnIndex(BookConstants.Number)), 
                        cursor.GetString(cursor.GetColumnIndex(BookConstants.Name))));
                    hasMoreData = cursor.MoveToNext();
                }
            }

            // The cursor is closed before the read-only wrapper is returned.
            cursor.Close();

            // Satisfy requirement IReadOnlyCollection
            return books.AsReadOnly();
        }

        /// <summary>
        /// Reads the book.
        /// </summary>
        /// <returns>The book.</returns>
        /// <param name="selection">Selection string.</param>
        /// <param name="selectionArgs">Selection string arguments.</param>
        private BookData ReadBook(int? bookId = null, string selection = null, string[] selectionArgs = null)
        {
            // Uri
            Android.Net.Uri uri = BookConstants.ContentUri;
            // The concrete BookData type is returned, so the internal callers can read
            // TranslationId directly.
            if (bookId.HasValue)
            {
                uri = Android.Net.Uri.WithAppendedPath(uri, bookId.ToString());
            }

            var projection = new[]
            {
                BookConstants.Id,
                BookConstants.TranslationId,
                BookConstants.Number,
                BookConstants.Name
            };

            // No sort order is passed, so multiple matches resolve to the provider's first row.
            ICursor cursor = this.GetCursor(uri, projection, selection, selectionArgs, null);
            BookData book = null;
            if (cursor.MoveToFirst())
            {
                book = new BookData(
                    cursor.GetInt(cursor.GetColumnIndex(BookConstants.Id)), 
                    cursor.GetInt(cursor.GetColumnIndex(BookConstants.TranslationId)), 
                    cursor.GetInt(cursor.GetColumnIndex(BookConstants.Number)), 
                    cursor.GetString(cursor.GetColumnIndex(BookConstants.Name)));
            }

            cursor.Close();
            return book;
        }

        #endregion

        #region Chapter Queries

        /// <summary>
        /// Reads the chapters.
        /// </summary>
        /// <returns>The chapters.</returns>
        /// <param name="selection">Selection string.</param>
        /// <param name="selectionArgs">Selection string arguments.</param>
        private IReadOnlyCollection<IChapterData> ReadChapters(string selection, string[] selectionArgs)
        {
            // The chapter projection has only three columns: id, book number and chapter number.
            Android.Net.Uri uri = ChapterConstants.ContentUri;
            var projection = new[]
            {
                ChapterConstants.Id,
                ChapterConstants.BookNumber,
                ChapterConstants.Number
            };

            // Chapters are listed in ascending _id order.
            ICursor cursor = this.GetCursor(uri, projection, selection, selectionArgs, ChapterConstants.Id);

            var chapters = new List<IChapterData>();
            if (cursor.MoveToFirst())
            {
                bool hasMoreData = true;
                while (hasMoreData)
                {
                    chapters.Add(new ChapterData(
                        cursor.GetInt(cursor.GetColumnIndex(ChapterConstants.Id)),
                        cursor.GetInt(cursor.GetColumnIndex(ChapterConstants.BookNumber)),
                        cursor.GetInt(cursor.GetColumnIndex(ChapterConstants.Number))));
                    hasMoreData = cursor.MoveToNext();
                }
            }

            // The cursor is closed after the last row is read.
            cursor.Close();

            // Satisfy requirement IReadOnlyCollection
            return chapters.AsReadOnly();
        }

        /// <summary>
        /// Reads the chapter.
        /// </summary>
        /// <returns>The chapter.</returns>
        /// <param name="selection">Selection string.</param>
        /// <param name="selectionArgs">Selection string arguments.</param>
        private ChapterData ReadChapter(int? chapterId = null, string selection = null, string[] selectionArgs = null)
        {
            // Uri
            Android.Net.Uri uri = ChapterConstants.ContentUri;
            // An ID selects a single-row URI; without one, the selection alone decides which
            // chapter is found.
            if (chapterId.HasValue)
            {
                uri = Android.Net.Uri.WithAppendedPath(uri, chapterId.ToString());
            }

            var projection = new[]
            {
                ChapterConstants.Id,
                ChapterConstants.BookNumber,
                ChapterConstants.Number
            };

            // No sort order, so the first matching row in the provider's order is used.
            ICursor cursor = this.GetCursor(uri, projection, selection, selectionArgs, null);
            ChapterData chapter = null;
            if (cursor.MoveToFirst())
            {
                chapter = new ChapterData(
                    cursor.GetInt(cursor.GetColumnIndex(ChapterConstants.Id)),
                    cursor.GetInt(cursor.GetColumnIndex(ChapterConstants.BookNumber)),
                    cursor.GetInt(cursor.GetColumnIndex(ChapterConstants.Number)));
            }

            cursor.Close();
            return chapter;
        }

        #endregion

        #region Verse Queries

        /// <summary>
        /// Reads the verses.
        /// </summary>
        /// <returns>The verses.</returns>
        /// <param name="selection">Selection string.</param>
        /// <param name="selectionArgs">Selection string arguments.</param>
        private IReadOnlyCollection<IVerseData> ReadVerses(string selection, string[] selectionArgs)
        {
            // Verse rows hold only their chapter row ID and verse number; the text lives in the
            // text table.
            Android.Net.Uri uri = VerseConstants.ContentUri;
            var projection = new[]
            {
                VerseConstants.Id,
                VerseConstants.ChapterId,
                VerseConstants.Number
            };

            // Verses are listed in ascending _id order, which ReadVerses(begin, end) relies on for
            // its ascending range.
            ICursor cursor = this.GetCursor(uri, projection, selection, selectionArgs, VerseConstants.Id);

            var verses = new List<IVerseData>();
            if (cursor.MoveToFirst())
            {
                bool hasMoreData = true;
                while (hasMoreData)
                {
                    verses.Add(new VerseData(
                        cursor.GetInt(cursor.GetColumnIndex(VerseConstants.Id)),
                        cursor.GetInt(cursor.GetColumnIndex(VerseConstants.ChapterId)),
                        cursor.GetInt(cursor.GetColumnIndex(VerseConstants.Number))));
                    hasMoreData = cursor.MoveToNext();
                }
            }

            // The cursor is closed before the read-only list is returned.
            cursor.Close();

            // Satisfy requirement IReadOnlyCollection
            return verses.AsReadOnly();
        }

        /// <summary>
        /// Reads the verse.
        /// </summary>
        /// <returns>The verse.</returns>
        /// <param name="selection">Selection string.</param>
        /// <param name="selectionArgs">Selection string arguments.</param>
        private VerseData ReadVerse(int? verseId = null, string selection = null, string[] selectionArgs = null)
        {
            // Uri
            Android.Net.Uri uri = VerseConstants.ContentUri;
            // An ID selects a single-row URI; otherwise the selection decides which verse is
            // found.
            if (verseId.HasValue)
            {
                uri = Android.Net.Uri.WithAppendedPath(uri, verseId.ToString());
            }

            var projection = new[]
            {
                VerseConstants.Id,
                VerseConstants.ChapterId,
                VerseConstants.Number
            };

            // No sort order, so the first matching verse in the provider's order is used.
            ICursor cursor = this.GetCursor(uri, projection, selection, selectionArgs, null);
            VerseData verse = null;
            if (cursor.MoveToFirst())
            {
                verse = new VerseData(
                    cursor.GetInt(cursor.GetColumnIndex(VerseConstants.Id)),
                    cursor.GetInt(cursor.GetColumnIndex(VerseConstants.ChapterId)),
                    cursor.GetInt(cursor.GetColumnIndex(VerseConstants.Number)));
            }

            cursor.Close();
            return verse;
        }

        #endregion

        #region Text Queries

        /// <summary>
        /// Reads the texts.
        /// </summary>
        /// <returns>The texts.</returns>
        /// <param name="selection">Selection string.</param>
        /// <param name="selectionArgs">Selection string arguments.</param>
        private IReadOnlyCollection<ITextData> ReadTexts(string selection, string[] selectionArgs)
        {
            // Backs ReadTexts, which may pass a joined filter selection or null.
            Android.Net.Uri uri = TextConstants.ContentUri;
            var projection = new[]
            {
                TextConstants.Id,
                TextConstants.VerseId,
                TextConstants.TranslationId,
                TextConstants.Text
            };

            // Texts are listed in ascending _id order, whichever filter is used.
            ICursor cursor = this.GetCursor(uri, projection, selection, selectionArgs, TextConstants.Id);

            var texts = new List<ITextData>();
            if (cursor.MoveToFirst())
            {
                bool hasMoreData = true;
                while (hasMoreData)
                {
                    texts.Add(new TextData(
                        cursor.GetInt(cursor.GetColumnIndex(TextConstants.Id)),
                        cursor.GetInt(cursor.GetColumnIndex(TextConstants.VerseId)),
                        cursor.GetInt(cursor.GetColumnIndex(TextConstants.TranslationId)),
                        cursor.GetString(cursor.GetColumnIndex(TextConstants.Text))));
                    hasMoreData = cursor.MoveToNext();
                }
            }

            // The cursor is closed after the last row, leaving a detached list.
            cursor.Close();

            // Satisfy requirement IReadOnlyCollection
            return texts.AsReadOnly();
        }

        /// <summary>
        /// Reads the text.
        /// </summary>
        /// <returns>The text.</returns>
        /// <param name="selection">Selection string.</param>
        /// <param name="selectionArgs">Selection string arguments.</param>
        private TextData ReadText(int? textId = null, string selection = null, string[] selectionArgs = null)
        {
            // Uri
            Android.Net.Uri uri = TextConstants.ContentUri;
            // An ID selects a single-row URI; otherwise the selection decides which text is found.
            if (textId.HasValue)
            {
                uri = Android.Net.Uri.WithAppendedPath(uri, textId.ToString());
            }

            var projection = new[]
            {
                TextConstants.Id,
                TextConstants.VerseId,
                TextConstants.TranslationId,
                TextConstants.Text
            };

            // No sort order, so if several rows match the same translation and verse, the
            // provider's first row is used.
            ICursor cursor = this.GetCursor(uri, projection, selection, selectionArgs, null);
            TextData text = null;
            if (cursor.MoveToFirst())
            {
                text = new TextData(
                    cursor.GetInt(cursor.GetColumnIndex(TextConstants.Id)),
                    cursor.GetInt(cursor.GetColumnIndex(TextConstants.VerseId)),
                    cursor.GetInt(cursor.GetColumnIndex(TextConstants.TranslationId)),
                    cursor.GetString(cursor.GetColumnIndex(TextConstants.Text)));
            }

            cursor.Close();
            return text;
        }

        #endregion

        #region App Queries

        /// <summary>
        /// Reads the apps.
        /// </summary>
        /// <returns>The apps.</returns>
        /// <param name="selection">Selection string.</param>
        /// <param name="selectionArgs">Selection string arguments.</param>
        private IReadOnlyCollection<IAppData> ReadApps(
            string selection, 
            string[] selectionArgs,
            int limit = -1)
        {
            // Used with the default limit only, so every matching app is returned.
            Android.Net.Uri uri = AppConstants.ContentUri;
            var projection = new[]
            {
                AppConstants.Id,
                AppConstants.Name,
                AppConstants.Package
            };

            // Sorts by name descending, with "LIMIT -1", which means no limit.
            ICursor cursor = this.GetCursor(uri, projection, selection, selectionArgs, string.Format("{0} DESC LIMIT {1}", AppConstants.Name, limit));

            var apps = new List<IAppData>();
            if (cursor.MoveToFirst())
            {
                bool hasMoreData = true;
                while (hasMoreData)
                {
                    apps.Add(new AppData(
                        cursor.GetInt(cursor.GetColumnIndex(AppConstants.Id)),
                        cursor.GetString(cursor.GetColumnIndex(AppConstants.Name)),
                        cursor.GetString(cursor.GetColumnIndex(AppConstants.Package))));
                    hasMoreData = cursor.MoveToNext();
                }
            }

            // The cursor is closed before the read-only list is returned.
            cursor.Close();

            // Satisfy requirement IReadOnlyCollection
            return apps.AsReadOnly();
        }

        /// <summary>
        /// Reads the app.
        /// </summary>
        /// <returns>The app.</returns>
        /// <param name="selection">Selection string.</param>
        /// <param name="selectionArgs">Selection string arguments.</param>
        private AppData ReadApp(int? appId = null, string selection = null, string[] selectionArgs = null)
        {
            // Uri
            Android.Net.Uri uri = AppConstants.ContentUri;
            // An ID selects a single-row URI; otherwise the selection decides which app is found.
            if (appId.HasValue)
            {
                uri = Android.Net.Uri.WithAppendedPath(uri, appId.ToString());
            }

            var projection = new[]
            {
                AppConstants.Id,
                AppConstants.Name,
                AppConstants.Package
            };

            // No sort order, so duplicate names or packages resolve to the provider's first row.
            ICursor cursor = this.GetCursor(uri, projection, selection, selectionArgs, null);
            AppData app = null;
            if (cursor.MoveToFirst())
            {
                app = new AppData(
                    cursor.GetInt(cursor.GetColumnIndex(AppConstants.Id)),
                    cursor.GetString(cursor.GetColumnIndex(AppConstants.Name)),
                    cursor.GetString(cursor.GetColumnIndex(AppConstants.Package)));
            }

            cursor.Close();
            return app;
        }

        #endregion

        #region PassagePick Queries

        /// <summary>
        /// Reads the passage picks.
        /// </summary>
        /// <returns>The passage picks.</returns>
        /// <param name="selection">Selection string.</param>
        /// <param name="selectionArgs">Selection string arguments.</param>
        private IReadOnlyCollection<PassagePickData> ReadPassagePicks(
            string selection, 
            string[] selectionArgs)
        {
            // The concrete PassagePickData type is returned so that ReadPassagePick(hash,
            // passageId) can filter it in memory.
            Android.Net.Uri uri = PassagePickConstants.ContentUri;
            var projection = new[]
            {
                PassagePickConstants.Id,
                PassagePickConstants.Hash,
                PassagePickConstants.PassageId
            };

            // No sort order is passed, so the row order is whatever the provider returns.
            ICursor cursor = this.GetCursor(uri, projection, selection, selectionArgs, null);

            var passagePicks = new List<PassagePickData>();
            if (cursor.MoveToFirst())
            {
                bool hasMoreData = true;
                while (hasMoreData)
                {
                    passagePicks.Add(new PassagePickData(
                        cursor.GetInt(cursor.GetColumnIndex(PassagePickConstants.Id)),
                        cursor.GetInt(cursor.GetColumnIndex(PassagePickConstants.Hash)),
                        cursor.GetString(cursor.GetColumnIndex(PassagePickConstants.PassageId))));
                    hasMoreData = cursor.MoveToNext();
                }
            }

            // The cursor is closed before the read-only list is returned.
            cursor.Close();

            // Satisfy requirement IReadOnlyCollection
            return passagePicks.AsReadOnly();
        }

        /// <summary>
        /// Reads the passage pick.
        /// </summary>
        /// <returns>The passage pick.</returns>
        /// <param name="selection">Selection string.</param>
        /// <param name="selectionArgs">Selection string arguments.</param>
        private PassagePickData ReadPassagePick(int? passagePickId = null, string selection = null, string[] selectionArgs = null)
        {
            // Uri
            Android.Net.Uri uri = PassagePickConstants.ContentUri;
            // An ID selects a single-row URI; otherwise the selection decides which pick is found.
            if (passagePickId.HasValue)
            {
                uri = Android.Net.Uri.WithAppendedPath(uri, passagePickId.ToString());
            }

            var projection = new[]
            {
                PassagePickConstants.Id,
                PassagePickConstants.Hash,
                PassagePickConstants.PassageId
            };

            // No sort order, so the first matching row in the provider's order is used.
            ICursor cursor = this.GetCursor(uri, projection, selection, selectionArgs, null);
            PassagePickData passagePick = null;
            if (cursor.MoveToFirst())
            {
                passagePick = new PassagePickData(
                    cursor.GetInt(cursor.GetColumnIndex(PassagePickConstants.Id)),
                    cursor.GetInt(cursor.GetColumnIndex(PassagePickConstants.Hash)),
                    cursor.GetString(cursor.GetColumnIndex(PassagePickConstants.PassageId)));
            }

            cursor.Close();
            return passagePick;
        }

        #endregion

        #region AppPassagePick Queries

        /// <summary>
        /// Reads the app passage picks.
        /// </summary>
        /// <returns>The app passage picks.</returns>
        /// <param name="selection">Selection string.</param>
        /// <param name="selectionArgs">Selection string arguments.</param>
        private IReadOnlyCollection<AppPassagePickData> ReadAppPassagePicks(
            string selection, 
            string[] selectionArgs,
            int offset = 0,
            int limit = -1)
        {
            // Serves both paging calls and the full listing; pick time is read as a long.
            Android.Net.Uri uri = AppPassagePickConstants.ContentUri;
            var projection = new[]
            {
                AppPassagePickConstants.Id,
                AppPassagePickConstants.PassagePickId,
                AppPassagePickConstants.AppId,
                AppPassagePickConstants.PickTime
            };

            // SQLite reads "LIMIT a, b" as skip a and return b rows, so offset 20 with limit 10
            // gives "pick_time DESC LIMIT 20, 10", the third page of ten, newest first.
            ICursor cursor = this.GetCursor(uri, projection, selection, selectionArgs, string.Format("{0} DESC LIMIT {1}, {2}", AppPassagePickConstants.PickTime, offset, limit));

            var passagePicks = new List<AppPassagePickData>();
            if (cursor.MoveToFirst())
            {
                bool hasMoreData = true;
                while (hasMoreData)
                {
                    passagePicks.Add(new AppPassagePickData(
                        cursor.GetInt(cursor.GetColumnIndex(AppPassagePickConstants.Id)),
                        cursor.GetInt(cursor.GetColumnIndex(AppPassagePickConstants.PassagePickId)),
                        cursor.GetInt(cursor.GetColumnIndex(AppPassagePickConstants.AppId)),
                        cursor.GetLong(cursor.GetColumnIndex(AppPassagePickConstants.PickTime))));
                    hasMoreData = cursor.MoveToNext();
                }
            }

            // The cursor is closed before the read-only list is returned.
            cursor.Close();

            // Satisfy requirement IReadOnlyCollection
            return passagePicks.AsReadOnly();
        }

        /// <summary>
        /// Reads the app passage pick.
        /// </summary>
        /// <returns>The app passage pick.</returns>
        /// <param name="selection">Selection string.</param>
        /// <param name="selectionArgs">Selection string arguments.</param>
        private AppPassagePickData ReadAppPassagePick(int? appPassagePickId = null, string selection = null, string[] selectionArgs = null)
        {
            // Uri
            Android.Net.Uri uri = AppPassagePickConstants.ContentUri;
            // An ID selects a single-row URI; otherwise the selection decides which record is
            // found.
            if (appPassagePickId.HasValue)
            {
                uri = Android.Net.Uri.WithAppendedPath(uri, appPassagePickId.ToString());
            }

            var projection = new[]
            {
                AppPassagePickConstants.Id,
                AppPassagePickConstants.PassagePickId,
                AppPassagePickConstants.AppId,
                AppPassagePickConstants.PickTime
            };

            // No sort order, so the first matching row in the provider's order is used.
            ICursor cursor = this.GetCursor(uri, projection, selection, selectionArgs, null);
            AppPassagePickData appPassagePick = null;
            if (cursor.MoveToFirst())
            {
                appPassagePick = new AppPassagePickData(
                    cursor.GetInt(cursor.GetColumnIndex(AppPassagePickConstants.Id)),
                    cursor.GetInt(cursor.GetColumnIndex(AppPassagePickConstants.PassagePickId)),
                    cursor.GetInt(cursor.GetColumnIndex(AppPassagePickConstants.AppId)),
                    cursor.GetLong(cursor.GetColumnIndex(AppPassagePickConstants.PickTime)));
            }

            cursor.Close();
            return appPassagePick;
        }

        #endregion

        #region Models

        /// <summary>
        /// Column names, content URI and MIME types for the translation table, shared by every
        /// translation query and write in this class.
        /// </summary>
        public static class TranslationConstants
        {
            public const string BasePath = "translation";

            public static readonly Android.Net.Uri ContentUri = Android.Net.Uri.Parse("content://" + Authority + "/" + BasePath);

            /// <summary>
            /// The directory MIME type, built from Android's cursor directory base type, describes
            /// a result with many rows.
            /// </summary>
            public static readonly string AllTranslationsMimeType = ContentResolver.CursorDirBaseType + @"/vnd.com.sylavo.reader.translation";

            /// <summary>
            /// The item MIME type, built from Android's cursor item base type, describes a
            /// single-row result.
            /// </summary>
            public static readonly string OneTranslationMimeType = ContentResolver.CursorItemBaseType + @"/vnd.com.sylavo.reader.translation";

            /// <summary>
            /// BaseColumns.Id is the standard "_id" column, which single-row URIs and range deletes
            /// match against.
            /// </summary>
            public static readonly string Id = BaseColumns.Id;

            public static readonly string Count = "_count";

            public static readonly string Name = "name";

            public static readonly string Abbrev = "abbrev";

            public static readonly string Info = "info";

            public static readonly string OsisUrl = "osis_url";

            /// <summary>
            /// Holds the pick time written by CreateTranslation and UpdateTranslation, and the
            /// column that ReadTranslations sorts on.
            /// </summary>
            public static readonly string PickTime = "pick_time";
        }

        /// <summary>
        /// Column names and URIs for books, which are linked to translations by translation_id.
        /// </summary>
        public static class BookConstants
        {
            public const string BasePath = "book";

            public static readonly Android.Net.Uri ContentUri = Android.Net.Uri.Parse("content://" + Authority + "/" + BasePath);

            public static readonly string AllBooksMimeType = ContentResolver.CursorDirBaseType + @"/vnd.com.sylavo.reader.book";

            public static readonly string OneBookMimeType = ContentResolver.CursorItemBaseType + @"/vnd.com.sylavo.reader.book";

            public static readonly string Id = BaseColumns.Id;

            public static readonly string Count = "_count";

            /// <summary>
            /// Links a book to its translation's row ID.
            /// </summary>
            public static readonly string TranslationId = "translation_id";

            public static readonly string Number = "number";

            public static readonly string Name = "name";
        }

        /// <summary>
        /// Column names and URIs for chapters, which are linked to books by book number rather than
        /// by book row ID.
        /// </summary>
        public static class ChapterConstants
        {
            public const string BasePath = "chapter";

            public static readonly Android.Net.Uri ContentUri = Android.Net.Uri.Parse("content://" + Authority + "/" + BasePath);

            public static readonly string AllChaptersMimeType = ContentResolver.CursorDirBaseType + @"/vnd.com.sylavo.reader.chapter";

            public static readonly string OneChapterMimeType = ContentResolver.CursorItemBaseType + @"/vnd.com.sylavo.reader.chapter";

            public static readonly string Id = BaseColumns.Id;

            public static readonly string Count = "_count";

            /// <summary>
            /// Holds a book number, not a book row ID, so book-chapter lookups match on number.
            /// </summary>
            public static readonly string BookNumber = "book_number";

            public static readonly string Number = "number";
        }

        /// <summary>
        /// Column names and URIs for verses, which are linked to chapters by chapter row ID.
        /// </summary>
        public static class VerseConstants
        {
            public const string BasePath = "verse";

            public static readonly Android.Net.Uri ContentUri = Android.Net.Uri.Parse("content://" + Authority + "/" + BasePath);

            public static readonly string AllVersesMimeType = ContentResolver.CursorDirBaseType + @"/vnd.com.sylavo.reader.verse";

            public static readonly string OneVerseMimeType = ContentResolver.CursorItemBaseType + @"/vnd.com.sylavo.reader.verse";

            public static readonly string Id = BaseColumns.Id;

            public static readonly string Count = "_count";

            /// <summary>
            /// Holds the chapter's row ID, which ReadVerse(book, chapter, verse) resolves first.
            /// </summary>
            public static readonly string ChapterId = "chapter_id";

            public static readonly string Number = "number";
        }

        /// <summary>
        /// Column names and URIs for verse texts, each tied to one verse and one translation.
        /// </summary>
        public static class TextConstants
        {
            public const string BasePath = "text";

            public static readonly Android.Net.Uri ContentUri = Android.Net.Uri.Parse("content://" + Authority + "/" + BasePath);

            public static readonly string AllTextsMimeType = ContentResolver.CursorDirBaseType + @"/vnd.com.sylavo.reader.text";

            public static readonly string OneTextMimeType = ContentResolver.CursorItemBaseType + @"/vnd.com.sylavo.reader.text";

            public static readonly string Id = BaseColumns.Id;

            public static readonly string Count = "_count";

            public static readonly string VerseId = "verse_id";

            public static readonly string TranslationId = "translation_id";

            /// <summary>
            /// The column searched by the text query generator in ReadTexts.
            /// </summary>
            public static readonly string Text = "text";
        }

        /// <summary>
        /// Column names and URIs for apps, which store a display name and a package string.
        /// </summary>
        public static class AppConstants
        {
            public const string BasePath = "app";

            public static readonly Android.Net.Uri ContentUri = Android.Net.Uri.Parse("content://" + Authority + "/" + BasePath);

            public static readonly string AllAppsMimeType = ContentResolver.CursorDirBaseType + @"/vnd.com.sylavo.reader.app";

            public static readonly string OneAppMimeType = ContentResolver.CursorItemBaseType + @"/vnd.com.sylavo.reader.app";

            public static readonly string Id = BaseColumns.Id;

            public static readonly string Count = "_count";

            public static readonly string Name = "name";

            public static readonly string Package = "package";
        }

        /// <summary>
        /// Column names and URIs for passage picks, which ReadPassagePick(hash, passageId) looks up
        /// by hash.
        /// </summary>
        public static class PassagePickConstants
        {
            public const string BasePath = "passage_pick";

            public static readonly Android.Net.Uri ContentUri = Android.Net.Uri.Parse("content://" + Authority + "/" + BasePath);

            public static readonly string AllPassagePicksMimeType = ContentResolver.CursorDirBaseType + @"/vnd.com.sylavo.reader.passage_pick";

            public static readonly string OnePassagePickMimeType = ContentResolver.CursorItemBaseType + @"/vnd.com.sylavo.reader.passage_pick";

            public static readonly string Id = BaseColumns.Id;

            public static readonly string Count = "_count";

            public static readonly string Hash = "hash";

            public static readonly string PassageId = "passage_id";
        }

        /// <summary>
        /// Column names and URIs for records that tie a passage pick to an app at a given pick
        /// time.
        /// </summary>
        public static class AppPassagePickConstants
        {
            public const string BasePath = "app_passage_pick";

            public static readonly Android.Net.Uri ContentUri = Android.Net.Uri.Parse("content://" + Authority + "/" + BasePath);

            public static readonly string AllAppPassagePicksMimeType = ContentResolver.CursorDirBaseType + @"/vnd.com.sylavo.reader.app_passage_pick";

            public static readonly string OneAppPassagePickMimeType = ContentResolver.CursorItemBaseType + @"/vnd.com.sylavo.reader.app_passage_pick";

            public static readonly string Id = BaseColumns.Id;

            public static readonly string Count = "_count";

            public static readonly string AppId = "app_id";

            public static readonly string PassagePickId = "passage_pick_id";

            /// <summary>
            /// Sorted descending by the recent and last passage pick queries.
            /// </summary>
            public static readonly string PickTime = "pick_time";
        }

        #endregion
    }
}
