/*
 * Holds one row of the text table through ITextData; unlike most models here, its properties have
 * setters, so an instance can change after construction.
 */
using SylaVo.DataAccess.Models.Data;

namespace SylaVo.Data.SqlContentProvider.Models
{
    internal class TextData : ITextData
    {
        /****************
         * Properties
         ****************/

        internal const string VerseIdColumn = "verse_id";
        internal const string TranslationIdColumn = "translation_id";
        internal const string TextColumn = "text";


        /****************
         * Constructors
         ****************/

        public TextData(int id, int verseId, int translationId, string text)
        {
            Id = id;
            VerseId = verseId;
            TranslationId = translationId;
            Text = text;
        }


        /***************
         * ITextData
         ***************/

        public int Id { get; set; }
        /// <summary>
        /// These match the verse_id and translation_id columns, which the version 3 schema declares
        /// as foreign keys to verse and translation.
        /// </summary>
        public int VerseId { get; set; }
        public int TranslationId { get; set; }
        public string Text { get; set; }
    }
}
