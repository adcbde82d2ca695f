/*
 * Holds one translation row as an immutable object through ITranslationData; the constants give
 * the SQL names of its columns, including pick_time, which the version 2 upgrade adds.
 */
using SylaVo.DataAccess.Models.Data;

namespace SylaVo.Data.SqlContentProvider.Models
{
    internal class TranslationData : ITranslationData
    {
        /****************
         * Properties
         ****************/

        internal const string NameColumn = "name";
        internal const string AbbrevColumn = "abbrev";
        internal const string InfoColumn = "info";
        internal const string OsisUrlColumn = "osis_url";
        internal const string PickTimeColumn = "pick_time";


        /****************
         * Constructors
         ****************/

        public TranslationData(int id, string name, string abbrev, string info, string osisUrl, long pickTime)
        {
            Id = id;
            Name = name;
            Abbrev = abbrev;
            Info = info;
            OsisUrl = osisUrl;
            PickTime = pickTime;
        }


        /****************
         * ITranslationData
         ****************/

        public int Id { get; }
        public string Name { get; }
        public string Abbrev { get; }
        public string Info { get; }
        public string OsisUrl { get; }
        /// <summary>
        /// Read from the pick_time column, which the upgrade adds with a default of 0, so
        /// translations that existed before it hold 0 until a value is written.
        /// </summary>
        public long PickTime { get; }
    }
}
