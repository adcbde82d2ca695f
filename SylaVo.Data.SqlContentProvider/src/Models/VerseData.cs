/*
 * Holds one verse row through IVerseData, with settable properties and constants for the SQL names
 * of its chapter_id and number columns.
 */
using SylaVo.DataAccess.Models.Data;

namespace SylaVo.Data.SqlContentProvider.Models
{
    internal class VerseData : IVerseData
    {
        /****************
         * Properties
         ****************/

        internal const string ChapterIdColumn = "chapter_id";
        internal const string NumberColumn = "number";


        /****************
         * Constructors
         ****************/

        public VerseData(int id, int chapterId, int number)
        {
            Id = id;
            ChapterId = chapterId;
            Number = number;
        }
        

        /****************
         * IVerseData
         ****************/

        public int Id { get; set; }
        /// <summary>
        /// Refers to the containing chapter by that chapter's row id.
        /// </summary>
        public int ChapterId { get; set; }
        public int Number { get; set; }
    }
}
