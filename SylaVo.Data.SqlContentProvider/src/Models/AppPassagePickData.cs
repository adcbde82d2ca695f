/*
 * Holds one row of the app_passage_pick table as an immutable object through IAppPassagePickData,
 * linking an app to a passage pick; the constants name its columns.
 */
using SylaVo.DataAccess.Models.Data;

namespace SylaVo.Data.SqlContentProvider.Models
{
    internal class AppPassagePickData : IAppPassagePickData
    {
        /****************
         * Properties
         ****************/

        internal const string PassagePickIdColumn = "passage_pick_id";
        internal const string AppIdColumn = "app_id";
        internal const string PickTimeColumn = "pick_time";


        /****************
         * Constructors
         ****************/

        public AppPassagePickData(int id, int passagePickId, int appId, long pickTime)
        {
            Id = id;
            PassagePickId = passagePickId;
            AppId = appId;
            PickTime = pickTime;
        }


        /****************
         * IAppPassagePickData
         ****************/

        public int Id { get; }
        public int PassagePickId { get; }
        public int AppId { get; }
        public long PickTime { get; }
    }
}
