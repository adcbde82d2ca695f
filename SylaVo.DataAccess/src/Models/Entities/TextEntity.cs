/*
 * One translation's text for one verse; its translation and verse are either passed in or fetched
 * from the repository on first access.
 */
using SylaVo.DataAccess.Models.Data;

namespace SylaVo.DataAccess.Models.Entities
{
    public class TextEntity : MiroviaRepoNodeEntity
    {
        private TranslationEntity translation;
        private VerseEntity verse;

        internal TextEntity(MiroviaRepository repo, ITextData textData,
            TranslationEntity textTranslationEntity = null, VerseEntity textVerseEntity = null)
            : base(repo, textData)
        {
            translation = textTranslationEntity;
            verse = textVerseEntity;
            Text = textData.Text;

            // Only a text with both links known is registered in the repository cache; one built
            // without them is not.
            if(textTranslationEntity != null && textVerseEntity != null)
            {
                Repo.CacheText(this);
            }
        }

        /// <summary>
        /// A null field triggers a repository lookup on each access until a non-null result
        /// arrives.
        /// </summary>
        public TranslationEntity Translation
        {
            get
            {
                if(translation == null)
                {
                    translation = Repo.GetTextTranslation(this);
                }
                
                return translation;
            }
        }

        public VerseEntity Verse
        {
            get
            {
                if(verse == null)
                {
                    verse = Repo.GetTextVerse(this);
                }

                return verse;
            }
        }

        public string Text { get; }
    }
}
