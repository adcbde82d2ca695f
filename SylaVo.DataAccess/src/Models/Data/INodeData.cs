/*
 * Common base of the data interfaces here, supplying the integer Id.
 */
namespace SylaVo.DataAccess.Models.Data
{
    public interface INodeData
    {
        int Id { get; }
    }
}
