/*
 * Holds one row of the passage_pick table as an immutable object through IPassagePickData; the
 * constants name its hash and passage_id columns.
 */
using SylaVo.DataAccess.Models.Data;

namespace SylaVo.Data.SqlContentProvider.Models
{
    internal class PassagePickData : IPassagePickData
    {
        /****************
         * Properties
         ****************/

        internal const string HashColumn = "hash";
        internal const string PassageIdColumn = "passage_id";


        /****************
         * Constructors
         ****************/

        public PassagePickData(int id, int hash, string passageId)
        {
            Id = id;
            Hash = hash;
            PassageId = passageId;
        }


        /****************
         * IPassagePickData
         ****************/

        public int Id { get; }
        public int Hash { get; }
        /// <summary>
        /// Kept as a string to match the passage_id column, while Hash is an int like the INTEGER
        /// hash column.
        /// </summary>
        public string PassageId { get; }
    }
}
