/*
 * One book of one translation; its translation and chapters come from the repository on first
 * access and stay in fields.
 */
using SylaVo.BusinessLogic;
using SylaVo.DataAccess.Models.Data;
using System.Collections.Generic;
using System.Linq;

namespace SylaVo.DataAccess.Models.Entities
{
    public class BookEntity : MiroviaRepoNodeEntity
    {
        private TranslationEntity translation;
        private IReadOnlyCollection<ChapterEntity> chapters;

        internal BookEntity(MiroviaRepository repo, IBookData bookData, TranslationEntity bookTranslationEntity = null)
            : base(repo, bookData)
        {
            translation = bookTranslationEntity;
            // Stored numbers map onto the enum: 1 becomes GENESIS, 40 MATTHEW.
            Book = (Constants.Book)bookData.Number;
            Name = bookData.Name;
        }

        public TranslationEntity Translation
        {
            get
            {
                if (translation == null)
                {
                    translation = Repo.GetBookTranslation(this);
                }

                return translation;
            }
        }

        public Constants.Book Book { get; }

        public string Name { get; }

        public IReadOnlyCollection<ChapterEntity> Chapters
        {
            get
            {
                // An empty cached collection counts as not loaded, so a book with no chapters hits
                // the repository on every access.
                if (chapters == null || chapters.Count == 0)
                {
                    chapters = Repo.GetBookChapters(this);
                }

                return chapters;
            }
        }

        public ChapterEntity GetChapter(int chapterNumber)
        {
            ChapterEntity retChapter;

            // After chapters are loaded, searches them in memory (null if absent, exception on a
            // duplicate number); otherwise fetches just this chapter from the repository and
            // leaves the cache empty.
            if (chapters != null)
            {
                retChapter = Chapters.SingleOrDefault(c => c.Number == chapterNumber);
            }
            else
            {
                retChapter = Repo.GetBookChapter(Book, chapterNumber);
            }

            return retChapter;
        }
    }
}
