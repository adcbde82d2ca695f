/*
 * Declares the storage contract behind the entity layer: existence checks plus create, read and
 * delete calls for translations, books, chapters, verses, texts, apps and passage picks, along
 * with batch control. Books belong to a translation and are looked up by its id and a book number.
 * Chapters are keyed by book number alone, verses by chapter id, and texts by the pair of
 * translation id and verse id. Each Exists method takes the same key as its Create counterpart, so
 * callers can test before inserting. Passage picks are keyed by a hash and a passage id string,
 * and app passage picks link one pick to one app with a pick time.
 */
using SylaVo.DataAccess.Models.Data;
using System.Collections.Generic;

namespace SylaVo.DataAccess
{
    public interface IMiroviaDatabase
    {
        bool TranslationNameExists(string name);
        bool TranslationAbbrevExists(string abbrev);
        bool TranslationsOsisUrlExists(string osisUrl);
        ITranslationData CreateTranslation(string name, string abbrev, string info, string osisUrl, long pickTime);
        IReadOnlyCollection<ITranslationData> ReadTranslations();
        ITranslationData ReadTranslation(int translationId);
        ITranslationData ReadLastTranslation();
        ITranslationData ReadBookTranslation(int bookId);
        ITranslationData ReadTextTranslation(int textId);

        /// <summary>
        /// Only the pick time can be changed through this call; the other translation fields have
        /// no update method here.
        /// </summary>
        int UpdateTranslation(int translationId, long pickTime);

        void DeleteTranslation(int translationId);

        bool TranslationBookExists(int translationId, int bookNumber);
        IBookData CreateBook(int translationId, int number, string name);
        IReadOnlyCollection<IBookData> ReadBooks();
        IBookData ReadBook(int bookId);

        IReadOnlyCollection<IBookData> ReadTranslationBooks(int translationId);

        IBookData ReadTranslationBook(int translationId, int bookNumber);

        /// <summary>
        /// Deletes by a range of book ids rather than by translation; DeleteTexts below takes the
        /// same begin and end pair.
        /// </summary>
        void DeleteBooks(int beginBookId, int endBookId);

        void DeleteBook(int bookId);

        /// <summary>
        /// Chapter calls take a book number rather than a book id, so none of them names a
        /// translation.
        /// </summary>
        bool BookChapterExists(int bookNumber, int chapterNumber);
        IChapterData CreateChapter(int bookNumber, int number);
        IReadOnlyCollection<IChapterData> ReadChapters();
        IChapterData ReadChapter(int chapterId);

        IReadOnlyCollection<IChapterData> ReadBookChapters(int bookNumber);

        IChapterData ReadBookChapter(int bookNumber, int chapterNumber);

        IChapterData ReadVerseChapter(int verseId);

        bool ChapterVerseExists(int chapterId, int verseNumber);
        IVerseData CreateVerse(int chapterId, int number);
        IReadOnlyCollection<IVerseData> ReadVerses();
        IEnumerable<IVerseData> ReadVerses(int beginVerseId, int endVerseId);
        IVerseData ReadVerse(int verseId);
        IVerseData ReadVerse(int bookNumber, int chapterNumber, int verseNumber);

        IReadOnlyCollection<IVerseData> ReadChapterVerses(int chapterId);

        IVerseData ReadChapterVerse(int chapterId, int verseNumber);

        IVerseData ReadTextVerse(int textId);

        /// <summary>
        /// Uses the same translation and verse key pair as CreateText and ReadTranslationVerseText.
        /// </summary>
        bool TranslationVerseTextExists(int translationId, int verseId);
        ITextData CreateText(int translationId, int verseId, string text);

        IReadOnlyCollection<ITextData> ReadTexts(TextFilterData textFilter = null);

        ITextData ReadText(int textId);

        ITextData ReadTranslationVerseText(int translationId, int verseId);

        void DeleteTexts(int beginTextId, int endTextId);

        void DeleteText(int textId);

        bool AppNameExists(string name);
        bool AppPackageExists(string package);
        IAppData CreateApp(string name, string package);
        IReadOnlyCollection<IAppData> ReadApps();
        IAppData ReadApp(int appId);
        IAppData ReadApp(string name);

        void DeleteApp(int appId);
        IPassagePickData CreatePassagePick(int hash, string passageId);
        IReadOnlyCollection<IPassagePickData> ReadPassagePicks();
        IReadOnlyCollection<IPassagePickData> ReadRecentPassagePicks(int appId, int offset = 0, int limit = -1);
        IPassagePickData ReadPassagePick(int passagePickId);
        IPassagePickData ReadPassagePick(int hash, string passageId);
        IPassagePickData ReadLastPassagePick(int appId);

        void DeletePassagePick(int passagePickId);

        IAppPassagePickData CreateAppPassagePick(int passagePickId, int appId, long pickTime);
        IReadOnlyCollection<IAppPassagePickData> ReadAppPassagePicks();
        IAppPassagePickData ReadAppPassagePick(int appPassagePickId);
        void DeleteAppPassagePick(int appPassagePickId);

        void BeginBatch();
        void CommitBatch();

        void EndBatch();
    }
}
