/*
 * One verse that registers itself with the repository when built and fetches its chapter lazily if
 * none was supplied; text lookups need a translation.
 */
using SylaVo.DataAccess.Models.Data;

namespace SylaVo.DataAccess.Models.Entities
{
    public class VerseEntity : MiroviaRepoNodeEntity
    {
        private ChapterEntity chapter;

        internal VerseEntity(MiroviaRepository repo, IVerseData verseData, ChapterEntity verseChapterEntity = null)
            : base(repo, verseData)
        {
            chapter = verseChapterEntity;
            Number = verseData.Number;
            // Every construction caches the verse, unlike TextEntity, which caches only when both
            // of its links are known.
            Repo.CacheVerse(this);
        }

        public ChapterEntity Chapter
        {
            get
            {
                if(chapter == null)
                {
                    chapter = Repo.GetVerseChapter(this);
                }

                return chapter;
            }
        }

        public int Number { get; }

        public TextEntity GetText(TranslationEntity translationEntity)
        { return Repo.GetText(translationEntity, this); }
    }
}
