/*
 * Chapter record identified by its book number and chapter number.
 */
namespace SylaVo.DataAccess.Models.Data
{
    public interface IChapterData : INodeData
    {
        int BookNumber { get; }
        int Number { get; }
    }
}
