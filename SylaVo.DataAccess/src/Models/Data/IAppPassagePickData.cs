/*
 * Read-only shape of an app's pick link, carrying its pick time.
 */
namespace SylaVo.DataAccess.Models.Data
{
    public interface IAppPassagePickData : INodeData
    {
        long PickTime { get; }
    }
}
