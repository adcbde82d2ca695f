/*
 * Holds one chapter row as an immutable object through IChapterData, with constants for the SQL
 * names of its columns.
 */
using SylaVo.DataAccess.Models.Data;

namespace SylaVo.Data.SqlContentProvider.Models
{
    internal class ChapterData : IChapterData
    {
        /****************
         * Properties
         ****************/

        internal const string BookNumberColumn = "book_number";
        internal const string NumberColumn = "number";


        /****************
         * Constructors
         ****************/

        public ChapterData(int id, int bookNumber, int number)
        {
            Id = id;
            BookNumber = bookNumber;
            Number = number;
        }


        /****************
         * IChapterData
         ****************/

        public int Id { get; }
        /// <summary>
        /// Refers to a book by its number rather than by a book row id, unlike the id-based links
        /// in the other models.
        /// </summary>
        public int BookNumber { get; }
        public int Number { get; }
    }
}
