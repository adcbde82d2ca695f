/*
 * Pick record identified by a hash and a passage id string.
 */
namespace SylaVo.DataAccess.Models.Data
{
    public interface IPassagePickData : INodeData
    {
        int Hash { get; }
        string PassageId { get; }
    }
}
