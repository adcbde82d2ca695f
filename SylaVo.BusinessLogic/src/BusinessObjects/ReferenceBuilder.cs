/*
 * Tracks a book, chapter and verse kept consistent: setting a level clears the levels below it,
 * and setting an entity fills the levels above it from its Chapter and Book.
 */
using SylaVo.DataAccess.Models.Entities;
using static SylaVo.DataAccess.MiroviaRepository;

namespace SylaVo.BusinessLogic.BusinessObjects
{
    public class ReferenceBuilder
    {
        private Constants.Book book;
        private ChapterEntity chapter;
        private VerseEntity verse;

        /// <summary>
        /// Order matters: the chapter lookup uses the book set first, and the verse lookup uses
        /// that chapter.
        /// </summary>
        public ReferenceBuilder(Constants.Book book = default, int chapterNumber = 0, int verseNumber = 0)
        {
            this.SetBook(book);
            this.SetChapter(chapterNumber);
            this.SetVerse(verseNumber);
        }

        public ReferenceBuilder(VerseEntity referenceVerse)
        {
            this.SetVerse(referenceVerse);
        }

        public Constants.Book GetBook()
        {
            return this.book;
        }

        public void SetBook(Constants.Book value)
        {
            this.book = value;
            this.chapter = null;
            this.verse = null;
        }

        public ChapterEntity GetChapter()
        {
            return this.chapter;
        }

        public void SetChapter(ChapterEntity value)
        {
            // SetBook clears chapter and verse, and a null chapter resets the book to default.
            this.SetBook(value?.Book ?? default);
            this.chapter = value;
            this.verse = null;
        }

        public void SetChapter(int chapterNumber)
        {
            // A null lookup result also resets the book to default.
            this.SetChapter(AppSystemRepo.GetBookChapter(this.book, chapterNumber));
        }

        public VerseEntity GetVerse()
        {
            return this.verse;
        }

        public void SetVerse(VerseEntity value)
        {
            // A null verse clears book, chapter and verse.
            this.SetChapter(value?.Chapter);
            this.verse = value;
        }

        public void SetVerse(int verseNumber)
        {
            // Without a chapter, this clears all three levels.
            this.SetVerse(this.GetChapter()?.GetVerse(verseNumber));
        }

        public Reference GetReference()
        {
            // With no verse selected, the Reference wraps null.
            return new Reference(this.verse);
        }

        public void SetReference(Reference value)
        {
            this.SetVerse(value?.Verse);
        }
    }
}
