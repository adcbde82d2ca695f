/*
 * Gives the program one shared repository, created once through Initialize over a database
 * interface. Every row it reads comes back wrapped in an entity that holds a reference to this
 * repository, plus parent entities when the caller already has them. Adding, removing, batch
 * control and GetTranslation, which stamps an access time, all run inside a WriteLockScope on one
 * static lock. Add methods call their Validate method inside that same hold, so the check and the
 * insert stay together. Other reads go straight to the database, except chapter, verse and text
 * lookups by key, which first try per-instance caches that only the Cache methods fill.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using Microsoft.Extensions.Caching.Memory;
using SylaVo.BusinessLogic;
using SylaVo.DataAccess.Models.Data;
using SylaVo.DataAccess.Models.Entities;
using SylaVo.DataAccess.TextQueryParser;

namespace SylaVo.DataAccess
{
    /// <summary>
    /// Repository over an IMiroviaDatabase that wraps each stored row in an entity bound to this
    /// repository, checks new rows before they are created, and keeps chapters, verses and texts in
    /// size-limited in-memory caches.
    /// </summary>
    public class MiroviaRepository
    {
        /// <summary>
        /// Shared by every instance because it is static. Writes hold it alone, so a check and the
        /// insert after it are not split by another write; recursion is allowed, so a write may
        /// call another write. Reads take no part: each read waits for the main thread to build its
        /// loader, so a read holding it would deadlock with a write on the main thread.
        /// </summary>
        private static readonly ReaderWriterLockSlim RepoRwLock =
            new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        /// <summary>
        /// Holds the write lock for the length of a using block.
        /// </summary>
        private sealed class WriteLockScope : IDisposable
        {
            /// <summary>
            /// Blocks until no other thread holds the lock. Because recursion is allowed, a thread
            /// already inside a write scope can enter again, and it must exit once for each entry,
            /// which Dispose does.
            /// </summary>
            public WriteLockScope() { RepoRwLock.EnterWriteLock(); }

            /// <summary>
            /// The exit has to happen on the thread that entered. Each scope in this class is
            /// created and disposed within one method, so that holds.
            /// </summary>
            public void Dispose() { RepoRwLock.ExitWriteLock(); }
        }

        /// <summary>
        /// Guards only the one-time creation in Initialize and is separate from RepoRwLock.
        /// </summary>
        private static readonly object RepoLock = new object();
        
        private readonly IMiroviaDatabase db;
        /// <summary>
        /// Keyed by chapter id. CacheChapter fills it and GetChapter reads it.
        /// </summary>
        private readonly MemoryCache chapterCache;
        /// <summary>
        /// Keyed by verse id. CacheVerse fills it and GetVerse(int) reads it.
        /// </summary>
        private readonly MemoryCache verseCache;
        /// <summary>
        /// Keyed by a (translation id, verse id) Tuple. Tuple compares by value, so a newly built
        /// key finds an entry stored under another instance.
        /// </summary>
        private readonly MemoryCache textCache;
        
        /// <summary>
        /// Protected, so outside code reaches the shared instance through Initialize. Each instance
        /// owns its three caches, while the write lock is shared by all instances.
        /// </summary>
        protected MiroviaRepository(IMiroviaDatabase db)
        {
            this.db = db;
            // Every Set in this class gives an entry Size 1, so the limit of 1024 caps each cache
            // at 1024 entries.
            this.chapterCache = new MemoryCache(
                new MemoryCacheOptions() { SizeLimit = 1024 });
            this.verseCache = new MemoryCache(
                new MemoryCacheOptions() { SizeLimit = 1024 });
            this.textCache = new MemoryCache(
                new MemoryCacheOptions() { SizeLimit = 1024 });
        }
        
        /// <summary>
        /// Null until Initialize has run.
        /// </summary>
        public static MiroviaRepository AppSystemRepo { get; private set; }
        public static void Initialize(IMiroviaDatabase db)
        {
            // The lock makes concurrent first calls create just one instance. The first database
            // passed wins, and later calls with another database leave the instance unchanged.
            lock (RepoLock)
            {
                if (AppSystemRepo == null)
                {
                    AppSystemRepo = new MiroviaRepository(db);
                }
            }
        }
        
        public TranslationEntity AddTranslation(string name, string abbrev, string info, Uri osisUrl)
        {
            using (new WriteLockScope())
            {
                // Validation runs inside the lock, so no other write can add a matching name,
                // abbreviation or URL between the check and CreateTranslation.
                this.ValidateTranslation(name, abbrev, info, osisUrl);
                var translationData =
                    this.db.CreateTranslation(name, abbrev, info, osisUrl.ToString(), 0);
                return new TranslationEntity(this, translationData);
            }
        }
        
        public ReadOnlyCollection<TranslationEntity> GetTranslations()
        {
            var translations = this.db.ReadTranslations();
            // A null result from the database becomes an empty list, so callers never receive
            // null.
            return (translations
                        ?.Select(translationData => new TranslationEntity(this, translationData))
                        .ToList() ?? new List<TranslationEntity>())
                .AsReadOnly();
        }

        public TranslationEntity GetTranslation(int translationId)
        {
            // Takes the write lock even though it is a lookup, because it first writes the current
            // epoch time into the translation row.
            using (new WriteLockScope())
            {
                TranslationEntity translation = null;
                // Only an update of exactly one row counts as found. For an unknown id no rows
                // change, and null is returned without a read.
                if (this.db.UpdateTranslation(translationId, Helpers.EpochNow) == 1)
                {
                    var translationData = this.db.ReadTranslation(translationId);
                    translation = new TranslationEntity(this, translationData);
                }
                return translation;
            }
        }
        
        public TranslationEntity GetLastTranslation()
        {
            var translationData = this.db.ReadLastTranslation();
            return translationData != null ? new TranslationEntity(this, translationData) : null;
        }
        
        public void RemoveTranslation(TranslationEntity translationEntity)
        {
            this.RemoveTranslation(translationEntity.Id);
        }
        
        public void RemoveTranslation(int translationId)
        {
            // GetTranslation both checks existence and stamps the time, taking and releasing the
            // write lock itself. An unknown id makes the whole call do nothing.
            if (this.GetTranslation(translationId) != null)
            {
                using (new WriteLockScope())
                {
                    // Books are looked up by number within the translation. Book 1 shows whether
                    // the translation has any books, and the last book is found by walking down
                    // from NumBooks.
                    var lastBookNum = Constants.NumBooks;
                    var firstBook = this.db.ReadTranslationBook(translationId, 1);
                    if (firstBook != null)
                    {
                        var lastBook = this.db.ReadTranslationBook(translationId, lastBookNum);
                        // The walk ends because book 1 was found above, so it stops at 1 at the
                        // latest. For example, with books 1 to 39 present the loop ends at
                        // lastBookNum 39.
                        while (lastBook == null)
                        {
                            lastBookNum--;
                            lastBook = this.db.ReadTranslationBook(translationId, lastBookNum);
                        }
                        
                        // Looks for a text of this translation at verse id 1. Without one, the
                        // translation is treated as having no texts, and only its books and its
                        // own row are deleted.
                        var firstText = this.db.ReadTranslationVerseText(translationId, 1);
                        if (firstText != null)
                        {
                            // The upper verse id comes from the final chapter of the last book
                            // found. Chapters are read by book number, not by translation.
                            var chapters = this.db.ReadBookChapters(lastBookNum);
                            var lastBookLastChapterId = chapters.Last().Id;
                            var verses = this.db.ReadChapterVerses(lastBookLastChapterId);
                            var lastBookLastVerseId = verses.Last().Id;
                            var lastText = this.db.ReadTranslationVerseText(translationId, lastBookLastVerseId);
                            // Steps down one verse id at a time until a text of this translation
                            // exists. The text found at verse id 1 bounds the walk.
                            while (lastText == null)
                            {
                                lastBookLastVerseId--;
                                lastText = this.db.ReadTranslationVerseText(translationId, lastBookLastVerseId);
                            }
                            // Deletes every text whose id lies from the first found text to the
                            // last, so the translation's texts are expected to occupy one
                            // consecutive run of ids.
                            this.db.DeleteTexts(firstText.Id, lastText.Id);
                        }
                        
                        // The same range rule applies to books, running from book 1's row id to
                        // the last book's row id.
                        this.db.DeleteBooks(firstBook.Id, lastBook.Id);
                    }
                    // Runs after texts and books are gone, and also runs when the translation had
                    // no books.
                    this.db.DeleteTranslation(translationId);
                }
            }
        }
        
        public void AddBook(TranslationEntity translationEntity, Constants.Book book, string name)
        {
            using (new WriteLockScope())
            {
                // The check and the insert share one lock hold. The new book is not returned to
                // the caller.
                this.ValidateBook(translationEntity, book, name);
                this.db.CreateBook(translationEntity.Id, (int) book, name);
            }
        }

        public ReadOnlyCollection<BookEntity> GetBooks()
        {
            var books = this.db.ReadBooks();
            return (books
                        ?.Select(bookData => new BookEntity(this, bookData, null))
                        .ToList() ?? new List<BookEntity>())
                .AsReadOnly();
        }

        public BookEntity GetBook(int bookId)
        {
            var bookData = this.db.ReadBook(bookId);
            // No translation is attached as the parent here, unlike GetTranslationBook.
            return bookData != null ? new BookEntity(this, bookData, null) : null;
        }
        
        public void RemoveBook(BookEntity bookEntity)
        {
            this.RemoveBook(bookEntity.Id);
        }
        
        public void RemoveBook(int bookId)
        {
            using (new WriteLockScope())
            {
                // Deletes directly, with no existence lookup first.
                this.db.DeleteBook(bookId);
            }
        }
        
        public void AddChapter(Constants.Book book, int number)
        {
            using (new WriteLockScope())
            {
                // Book number must be in range, chapter number at least 1, and the pair must not
                // exist yet.
                this.ValidateChapter(book, number);
                // Chapters belong to a book number rather than a translation, so one chapter row
                // serves every translation.
                this.db.CreateChapter((int) book, number);
            }
        }

        public ReadOnlyCollection<ChapterEntity> GetChapters()
        {
            var chapters = this.db.ReadChapters();
            return (chapters
                        ?.Select(chapterData => new ChapterEntity(this, chapterData))
                        .ToList() ?? new List<ChapterEntity>())
                .AsReadOnly();
        }

        public ChapterEntity GetChapter(int chapterId)
        {
            // On a miss the database row is wrapped and returned but not stored; only CacheChapter
            // adds entries. A null row gives null.
            if (!this.chapterCache.TryGetValue(chapterId, out ChapterEntity chapterEntity))
            {
                var chapterData = this.db.ReadChapter(chapterId);
                chapterEntity = chapterData != null ? new ChapterEntity(this, chapterData) : null;
            }
            return chapterEntity;
        }

        public void AddVerse(int chapterId, int number)
        {
            using (new WriteLockScope())
            {
                // Only ranges are checked here (chapterId at least 1, number at least 0), with no
                // lookup for an existing verse.
                this.ValidateVerse(chapterId, number);
                this.db.CreateVerse(chapterId, number);
            }
        }

        public ReadOnlyCollection<VerseEntity> GetVerses()
        {
            var verses = this.db.ReadVerses();
            return (verses
                        ?.Select(verseData => new VerseEntity(this, verseData, null))
                        .ToList() ?? new List<VerseEntity>())
                .AsReadOnly();
        }

        public VerseEntity GetVerse(int verseId)
        {
            // Works like GetChapter: a miss is read from the database and not cached.
            if (!this.verseCache.TryGetValue(verseId, out VerseEntity verseEntity))
            {
                var verseData = this.db.ReadVerse(verseId);
                // The chapter argument is null, so no parent chapter is attached, unlike
                // GetChapterVerses.
                verseEntity = verseData != null ? new VerseEntity(this, verseData, null) : null;
            }
            return verseEntity;
        }

        public VerseEntity GetVerse(Constants.Book book, int chapterNumber, int verseNumber)
        {
            // Finds the verse by book, chapter and verse number in one query, without using the
            // verse cache.
            var verseData = this.db.ReadVerse((int) book, chapterNumber, verseNumber);
            return verseData != null ? new VerseEntity(this, verseData, null) : null;
        }
        
        public void AddText(TranslationEntity translationEntity, int verseId, string text)
        {
            using (new WriteLockScope())
            {
                // Checks the translation, the verse id and that the text is non-empty. There is no
                // lookup for an existing text on the same verse.
                this.ValidateText(translationEntity, verseId, text);
                this.db.CreateText(translationEntity.Id, verseId, text);
            }
        }

        public ReadOnlyCollection<TextEntity> GetTexts(
            TranslationEntity translationEntity, VerseEntity begin, VerseEntity end,
            IQueryTerm searchQuery = null)
        {
            // The filter is null only when there is no translation, no complete verse range and no
            // query. For example, translation null, begin set, end null and query null gives a
            // null filter, and begin is ignored. Adding a translation builds a filter with
            // BeginVerseId set and EndVerseId null.
            var filter = translationEntity == null && (begin == null || end == null) && searchQuery == null
                ? null
                : new TextFilterData()
                {
                    TranslationId = translationEntity?.Id,
                    BeginVerseId = begin?.Id,
                    EndVerseId = end?.Id,
                    TextQuery = searchQuery
                };
            var textDataList = this.db.ReadTexts(filter);
            // Both parent slots are null because the rows can span many translations and verses.
            return (textDataList
                        ?.Select(textData => new TextEntity(this, textData, null, null))
                        .ToList() ?? new List<TextEntity>())
                .AsReadOnly();
        }
        
        public TextEntity GetText(int textId)
        {
            var textData = this.db.ReadText(textId);
            return textData != null ? new TextEntity(this, textData, null, null) : null;
        }
        
        public void RemoveText(TextEntity textEntity)
        {
            this.RemoveText(textEntity.Id);
        }
        
        public void RemoveText(int textId)
        {
            // The text is loaded first so its translation and verse ids can build the cache key.
            // An unknown id does nothing.
            var textEntity = this.GetText(textId);
            if (textEntity != null)
            {
                using (new WriteLockScope())
                {
                    // The cached copy goes too, so a lookup by translation and verse misses it.
                    this.textCache.Remove(new Tuple<int, int>(textEntity.Translation.Id, textEntity.Verse.Id));
                    // The row is deleted after its cache entry, inside the same lock hold.
                    this.db.DeleteText(textId);
                }
            }
        }

        public AppEntity AddApp(string name, string package)
        {
            using (new WriteLockScope())
            {
                // Name and package must each be non-empty and not already used, with name checks
                // first.
                this.ValidateApp(name, package);
                var appData = this.db.CreateApp(name, package);
                return new AppEntity(this, appData);
            }
        }

        public ReadOnlyCollection<AppEntity> GetApps()
        {
            var apps = this.db.ReadApps();
            return (apps?.Select(appData => new AppEntity(this, appData)).ToList() 
                       ?? new List<AppEntity>())
                .AsReadOnly();
        }

        public AppEntity GetApp(int appId)
        {
            var appData = this.db.ReadApp(appId);
            return appData != null ? new AppEntity(this, appData) : null;
        }
        
        public AppEntity GetApp(string name)
        {
            var appData = this.db.ReadApp(name);
            return appData != null ? new AppEntity(this, appData) : null;
        }
        
        public void RemoveApp(AppEntity appEntity)
        {
            this.RemoveApp(appEntity.Id);
        }
        
        public void RemoveApp(int appId)
        {
            // The existence check runs before the lock is taken. An unknown id does nothing.
            if (this.GetApp(appId) != null)
            {
                using (new WriteLockScope())
                {
                    this.db.DeleteApp(appId);
                }
            }
        }
        
        public PassagePickEntity AddPassagePick(int passageHash, string passageId, AppEntity appEntity)
        {
            using (new WriteLockScope())
            {
                // Reuses an existing pick with the same hash and id, or creates one. Either way a
                // new app link is written with the current time, so picking the same passage again
                // adds another link row.
                var passagePickData = this.db.ReadPassagePick(passageHash, passageId)
                                      ?? this.db.CreatePassagePick(passageHash, passageId);
                this.db.CreateAppPassagePick(passagePickData.Id, appEntity.Id, Helpers.EpochNow);
                return new PassagePickEntity(this, passagePickData);
            }
        }

        public ReadOnlyCollection<PassagePickEntity> GetPassagePicks()
        {
            var passagePicks = this.db.ReadPassagePicks();
            return (passagePicks
                        ?.Select(passagePickData => new PassagePickEntity(this, passagePickData))
                        .ToList() ?? new List<PassagePickEntity>())
                .AsReadOnly();
        }

        public ReadOnlyCollection<PassagePickEntity> GetRecentPassagePicks(AppEntity appEntity)
        {
            var passagePicks = new List<PassagePickEntity>();
            var offset = 0;
            var limit = 20;
            // Starts equal to limit only so that the loop is entered the first time.
            var numPassagePicks = limit;
            // Stops once 10 distinct picks are collected or a page comes back empty; a null page
            // counts as empty.
            while (numPassagePicks > 0 && passagePicks.Count < 10)
            {
                var newPassagePicks = this.db.ReadRecentPassagePicks(appEntity.Id, offset, limit);
                numPassagePicks = newPassagePicks?.Count ?? 0;
                if (numPassagePicks > 0)
                {
                    foreach (var passagePick in newPassagePicks)
                    {
                        // Skips picks already collected, since a passage picked many times appears
                        // on several rows. For example, a page of 20 rows naming only 6 distinct
                        // picks adds 6, and the next page is fetched.
                        if (passagePicks.Count < 10 && !passagePicks.Any(p => p.Id == passagePick.Id))
                        {
                            passagePicks.Add(new PassagePickEntity(this, passagePick));
                        }
                    }
                }
                // Advances by the full page size even when fewer rows came back. The next read
                // then returns nothing and ends the loop.
                offset += limit;
            }
            return passagePicks.AsReadOnly();
        }
        
        public PassagePickEntity GetPassagePick(int passagePickId)
        {
            var passagePickData = this.db.ReadPassagePick(passagePickId);
            return passagePickData != null ? new PassagePickEntity(this, passagePickData) : null;
        }
        
        public PassagePickEntity GetLastPassagePick(AppEntity appEntity)
        {
            var passagePickData = this.db.ReadLastPassagePick(appEntity.Id);
            return passagePickData != null ? new PassagePickEntity(this, passagePickData) : null;
        }
        
        public void RemovePassagePick(PassagePickEntity passagePickEntity)
        {
            this.RemovePassagePick(passagePickEntity.Id);
        }
        
        public void RemovePassagePick(int passagePickId)
        {
            // As in RemoveApp, the check is made before the lock is taken, and an unknown id does
            // nothing.
            if (this.GetPassagePick(passagePickId) != null)
            {
                using (new WriteLockScope())
                {
                    this.db.DeletePassagePick(passagePickId);
                }
            }
        }

        public void BeginBatch()
        {
            // Each batch call holds the lock only for itself. Calls made between BeginBatch and
            // CommitBatch or EndBatch are not held together by this lock.
            using (new WriteLockScope())
            {
                this.db.BeginBatch();
            }
        }
        
        public void CommitBatch()
        {
            using (new WriteLockScope())
            {
                this.db.CommitBatch();
            }
        }
        
        public void EndBatch()
        {
            using (new WriteLockScope())
            {
                this.db.EndBatch();
            }
        }
        
        public ChapterEntity GetBookChapter(Constants.Book book, int chapterNumber)
        {
            // Looks up by book number and chapter number without using the chapter cache.
            var chapterData = this.db.ReadBookChapter((int) book, chapterNumber);
            return chapterData != null ? new ChapterEntity(this, chapterData) : null;
        }

        public VerseEntity GetChapterVerse(ChapterEntity chapterEntity, int verseNumber)
        {
            // Reads by chapter id and verse number. The chapter is not attached as the verse's
            // parent here.
            var verseData = this.db.ReadChapterVerse(chapterEntity.Id, verseNumber);
            return verseData != null ? new VerseEntity(this, verseData, null) : null;
        }

        public ReadOnlyCollection<VerseEntity> GetVerses(int beginVerseId, int endVerseId)
        {
            // Passes both ids to the database as given, and a null result becomes an empty list.
            var verses = this.db.ReadVerses(beginVerseId, endVerseId);
            return (verses
                        ?.Select(verseData => new VerseEntity(this, verseData, null))
                        .ToList() ?? new List<VerseEntity>())
                .AsReadOnly();
        }

        internal ReadOnlyCollection<BookEntity> GetTranslationBooks(TranslationEntity translationEntity)
        {
            // Each book gets the translation as its parent, unlike GetBooks and GetBook.
            var books = this.db.ReadTranslationBooks(translationEntity.Id);
            return (books
                        ?.Select(bookData => new BookEntity(this, bookData, translationEntity))
                        .ToList() ?? new List<BookEntity>())
                .AsReadOnly();
        }
        
        internal BookEntity GetTranslationBook(TranslationEntity translationEntity, Constants.Book book)
        {
            var bookData = this.db.ReadTranslationBook(translationEntity.Id, (int) book);
            return bookData != null ? new BookEntity(this, bookData, translationEntity) : null;
        }
        
        internal TranslationEntity GetBookTranslation(BookEntity bookEntity)
        {
            var translationData = this.db.ReadBookTranslation(bookEntity.Id);
            return translationData != null ? new TranslationEntity(this, translationData) : null;
        }
        
        internal void CacheChapter(ChapterEntity chapterEntity)
        {
            // Set replaces any entry with the same id, and its Size of 1 counts toward the limit
            // of 1024.
            this.chapterCache.Set(chapterEntity.Id, chapterEntity, new MemoryCacheEntryOptions() { Size = 1 });
        }
        
        internal ReadOnlyCollection<ChapterEntity> GetBookChapters(BookEntity bookEntity)
        {
            // Chapters are read by the book's enum number, so books with that number in every
            // translation share them.
            var chapters = this.db.ReadBookChapters((int) bookEntity.Book);
            return (chapters
                        ?.Select(chapterData => new ChapterEntity(this, chapterData))
                        .ToList() ?? new List<ChapterEntity>())
                .AsReadOnly();
        }
        
        internal void CacheVerse(VerseEntity verseEntity)
        {
            this.verseCache.Set(verseEntity.Id, verseEntity, new MemoryCacheEntryOptions() { Size = 1 });
        }

        internal ReadOnlyCollection<VerseEntity> GetChapterVerses(ChapterEntity chapterEntity)
        {
            var verses = this.db.ReadChapterVerses(chapterEntity.Id);
            // Each verse gets the given chapter as its parent, which GetVerse and GetVerses do not
            // do.
            return (verses
                        ?.Select(verseData => new VerseEntity(this, verseData, chapterEntity))
                        .ToList() ?? new List<VerseEntity>())
                .AsReadOnly();
        }

        internal ChapterEntity GetVerseChapter(VerseEntity verseEntity)
        {
            var chapterData = this.db.ReadVerseChapter(verseEntity.Id);
            return chapterData != null ? new ChapterEntity(this, chapterData) : null;
        }
        
        internal void CacheText(TextEntity textEntity)
        {
            // The key is built from the entity's translation and verse ids, in the same Tuple
            // shape that GetText and RemoveText use.
            this.textCache.Set(
                new Tuple<int, int>(textEntity.Translation.Id, textEntity.Verse.Id), textEntity,
                new MemoryCacheEntryOptions() { Size = 1 });
        }
        
        internal TextEntity GetText(TranslationEntity translationEntity, VerseEntity verseEntity)
        {
            // A hit returns the cached entity as is. A miss wraps the database row with the given
            // translation and verse but does not cache it.
            if (!this.textCache.TryGetValue(new Tuple<int, int>(translationEntity.Id, verseEntity.Id),
                    out TextEntity textEntity))
            {
                var textData = this.db.ReadTranslationVerseText(translationEntity.Id, verseEntity.Id);
                textEntity = textData != null ? new TextEntity(this, textData, translationEntity, verseEntity) : null;
            }
            return textEntity;
        }
        
        internal TranslationEntity GetTextTranslation(TextEntity textEntity)
        {
            var translationData = this.db.ReadTextTranslation(textEntity.Id);
            return translationData != null ? new TranslationEntity(this, translationData) : null;
        }

        internal VerseEntity GetTextVerse(TextEntity textEntity)
        {
            var verseData = this.db.ReadTextVerse(textEntity.Id);
            // Only the verse row is loaded; no parent chapter is attached.
            return verseData != null ? new VerseEntity(this, verseData, null) : null;
        }

        /// <summary>
        /// Checks run in order, and the first failure throws InvalidOperationException. Each
        /// uniqueness check queries the database; callers hold the write lock, so no other
        /// repository call adds a row between the check and the insert.
        /// </summary>
        private void ValidateTranslation(string name, string abbrev, string info, Uri osisUrl)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new InvalidOperationException("Translation name cannot be empty");
            }
            if (this.db.TranslationNameExists(name))
            {
                throw new InvalidOperationException($"A translation named \"{name}\" already exists");
            }
            if (string.IsNullOrEmpty(abbrev))
            {
                throw new InvalidOperationException("Traslation abbreviation cannot be empty");
            }
            if (this.db.TranslationAbbrevExists(abbrev))
            {
                throw new InvalidOperationException($"A translation with abbreviation \"{abbrev}\" already exists");
            }
            // The ?. here catches a null URL before osisUrl.ToString() is called on the next
            // check.
            if (string.IsNullOrEmpty(osisUrl?.ToString()))
            {
                throw new InvalidOperationException("Translation OSIS URL cannot be empty");
            }
            if (this.db.TranslationsOsisUrlExists(osisUrl.ToString()))
            {
                throw new InvalidOperationException($"A translation from URL \"{osisUrl}\" already exists");
            }
        }

        private void ValidateBook(TranslationEntity translationEntity, Constants.Book book, string name)
        {
            if (translationEntity == null)
            {
                throw new InvalidOperationException("Book translation cannot be null");
            }
            // Compares the enum's integer value, so a cast value outside 1 to NumBooks is
            // rejected.
            if ((int) book < 1 || (int) book > Constants.NumBooks)
            {
                throw new InvalidOperationException("Book number must be between 1 and 66 inclusive");
            }
            // Duplicates are checked per translation and book number, before the name. A duplicate
            // with an empty name therefore reports the duplicate.
            if (this.db.TranslationBookExists(translationEntity.Id, (int) book))
            {
                throw new InvalidOperationException(
                    $"Book with translation {translationEntity.Name} and number {book} already exists");
            }
            if (string.IsNullOrEmpty(name))
            {
                throw new InvalidOperationException("Book name cannot be empty");
            }
        }
        
        private void ValidateChapter(Constants.Book book, int number)
        {
            if ((int) book < 1 || (int) book > Constants.NumBooks)
            {
                throw new InvalidOperationException("Book number must be between 1 and 66 inclusive");
            }
            // Chapter numbers start at 1, while ValidateVerse accepts verse number 0.
            if (number < 1)
            {
                throw new InvalidOperationException("Chapter number must be greater than 0");
            }
            if (this.db.BookChapterExists((int) book, number))
            {
                throw new InvalidOperationException($"{number} {book} already exists");
            }
        }
        
        private void ValidateVerse(int chapterId, int number)
        {
            // Only the id's range is checked; the chapter row is not looked up.
            if (chapterId < 1)
            {
                throw new InvalidOperationException("Verse chapter ID must be greater than 0");
            }
            if (number < 0)
            {
                throw new InvalidOperationException("Verse number must be greater than or equal to 0");
            }
        }
        
        private void ValidateText(TranslationEntity translationEntity, int verseId, string text)
        {
            if (translationEntity == null)
            {
                throw new InvalidOperationException("Text translation cannot be null");
            }
            // The verse id is checked for range only, not looked up.
            if (verseId < 1)
            {
                throw new InvalidOperationException("Text verse ID must be greater than 0");
            }
            if (string.IsNullOrEmpty(text))
            {
                throw new InvalidOperationException("Text cannot be empty");
            }
        }
        
        private void ValidateApp(string name, string package)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new InvalidOperationException("App name cannot be empty");
            }
            // Uniqueness is checked against the database before the package is looked at. Callers
            // hold the write lock during this check.
            if (this.db.AppNameExists(name))
            {
                throw new InvalidOperationException($"An app named \"{name}\" already exists");
            }
            if (string.IsNullOrEmpty(package))
            {
                throw new InvalidOperationException("App package name cannot be empty");
            }
            if (this.db.AppPackageExists(package))
            {
                throw new InvalidOperationException($"An app with package named \"{package}\" already exists");
            }
        }
    }
}
