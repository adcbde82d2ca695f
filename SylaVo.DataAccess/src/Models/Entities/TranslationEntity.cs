/*
 * One translation's metadata with its books loaded lazily through the repository; book and text
 * lookups either search the loaded books or delegate to the repository.
 */
using SylaVo.BusinessLogic;
using SylaVo.DataAccess.Models.Data;
using System.Collections.Generic;
using System.Linq;

namespace SylaVo.DataAccess.Models.Entities
{
    public class TranslationEntity : MiroviaRepoNodeEntity
    {
        private IReadOnlyCollection<BookEntity> books;

        internal TranslationEntity(MiroviaRepository repo, ITranslationData translationData) : base(repo, translationData)
        {
            Name = translationData.Name;
            Abbrev = translationData.Abbrev;
            Info = translationData.Info;
            // Parsed into a Uri here, so a null, relative or malformed stored URL makes
            // construction throw.
            OsisUrl = new System.Uri(translationData.OsisUrl);
            PickTime = translationData.PickTime;
        }

        public string Name { get; }

        public string Abbrev { get; }

        public string Info { get; }

        public System.Uri OsisUrl { get; }

        public long PickTime { get; }

        public IReadOnlyCollection<BookEntity> Books
        {
            get
            {
                // An empty collection is treated like an unloaded one and fetched again.
                if(books == null || books.Count == 0)
                {
                    books = Repo.GetTranslationBooks(this);
                }

                return books;
            }
        }

        public BookEntity GetBook(Constants.Book book)
        {
            BookEntity retBook;

            // Searches in memory once books are loaded, returning null if absent and throwing if
            // two share the enum value; otherwise runs a direct repository query that leaves the
            // cache unfilled.
            if (books != null)
            {
                retBook = Books.SingleOrDefault(b => b.Book == book);
            }
            else
            {
                retBook = Repo.GetTranslationBook(this, book);
            }

            return retBook;
        }

        public BookEntity GetBook(ChapterEntity chapterEntity)
        { return GetBook(chapterEntity.Book); }

        public TextEntity GetText(VerseEntity verseEntity)
        { return Repo.GetText(this, verseEntity); }
    }
}
