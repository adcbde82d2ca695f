/*
 * Wraps a passage pick record, copying only its PassageId; the record's Hash is not kept.
 */
using SylaVo.DataAccess.Models.Data;

namespace SylaVo.DataAccess.Models.Entities
{
    public class PassagePickEntity : MiroviaRepoNodeEntity
    {
        internal PassagePickEntity(MiroviaRepository repo, IPassagePickData passagePickData) : base(repo, passagePickData)
        {
            PassageId = passagePickData.PassageId;
        }

        public string PassageId { get; }
    }
}
