/*
 * One chapter, identified by book and number, that registers itself with the repository on
 * creation and loads its verses lazily; the book it belongs to depends on which translation is
 * asked for.
 */
using SylaVo.BusinessLogic;
using SylaVo.DataAccess.Models.Data;
using System.Collections.Generic;
using System.Linq;

namespace SylaVo.DataAccess.Models.Entities
{
    public class ChapterEntity : MiroviaRepoNodeEntity
    {
        private IReadOnlyCollection<VerseEntity> verses;

        internal ChapterEntity(MiroviaRepository repo, IChapterData chapterData)
            : base(repo, chapterData)
        {
            Book = (Constants.Book)chapterData.BookNumber;
            Number = chapterData.Number;

            // Book and Number are set first so they are already in place when this instance is
            // handed to the repository cache.
            Repo.CacheChapter(this);
        }

        public Constants.Book Book { get; }

        public int Number { get; }

        public IReadOnlyCollection<VerseEntity> Verses
        {
            get
            {
                if (verses == null || verses.Count == 0)
                {
                    verses = Repo.GetChapterVerses(this);
                }

                return verses;
            }
        }

        /// <summary>
        /// Books are stored per translation, so the caller chooses which translation's copy to
        /// return.
        /// </summary>
        public BookEntity GetBook(TranslationEntity translationEntity)
        { return Repo.GetTranslationBook(translationEntity, Book); }

        public VerseEntity GetVerse(int verseNumber)
        {
            VerseEntity retVerse;

            if (verses != null)
            {
                retVerse = Verses.SingleOrDefault(v => v.Number == verseNumber);
            }
            else
            {
                retVerse = Repo.GetChapterVerse(this, verseNumber);
            }

            return retVerse;
        }
    }
}
