/*
 * Holds one book row as an immutable object through IBookData; the constants give the SQL names of
 * its translation, number and name columns.
 */
using SylaVo.DataAccess.Models.Data;

namespace SylaVo.Data.SqlContentProvider.Models
{
    internal class BookData : IBookData
    {
        /****************
         * Properties
         ****************/

        internal const string TranslationIdColumn = "translation_id";
        internal const string NumberColumn = "number";
        internal const string NameColumn = "name";


        /****************
         * Constructors
         ****************/

        public BookData(int id, int translationId, int number, string name)
        {
            Id = id;
            TranslationId = translationId;
            Number = number;
            Name = name;
        }


        /****************
         * IBookData
         ****************/

        public int Id { get; }
        /// <summary>
        /// Identifies the translation this book row belongs to, by that translation's id.
        /// </summary>
        public int TranslationId { get; }
        public int Number { get; }
        public string Name { get; }
    }
}
