/*
 * Base for entities that keep a repository reference, which subclasses use to load related
 * entities on demand.
 */
using SylaVo.DataAccess.Models.Data;

namespace SylaVo.DataAccess.Models.Entities
{
    public abstract class MiroviaRepoNodeEntity : NodeEntity
    {
        protected MiroviaRepoNodeEntity(MiroviaRepository repo, INodeData nodeData) : base(nodeData)
        {
            Repo = repo;
        }

        public MiroviaRepository Repo { get; }
    }
}
