/*
 * Wraps an app record with a repository link, copying its Name and Package once at construction.
 */
using SylaVo.DataAccess.Models.Data;

namespace SylaVo.DataAccess.Models.Entities
{
    public class AppEntity : MiroviaRepoNodeEntity
    {
        internal AppEntity(MiroviaRepository repo, IAppData appData) : base(repo, appData)
        {
            Name = appData.Name;
            Package = appData.Package;
        }

        public string Name { get; }

        public string Package { get; }
    }
}
