/*
 * Holds one row of the app table as an immutable object exposed through IAppData; the constants
 * give the SQL names of its name and package columns.
 */
using SylaVo.DataAccess.Models.Data;

namespace SylaVo.Data.SqlContentProvider.Models
{
    internal class AppData : IAppData
    {
        /****************
         * Properties
         ****************/

        internal const string NameColumn = "name";
        internal const string PackageColumn = "package";


        /****************
         * Constructors
         ****************/

        public AppData(int id, string name, string package)
        {
            Id = id;
            Name = name;
            Package = package;
        }


        /****************
         * IAppData
         ****************/

        public int Id { get; }
        /// <summary>
        /// Both are declared unique in the app table.
        /// </summary>
        public string Name { get; }
        public string Package { get; }
    }
}
