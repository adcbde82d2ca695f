/*
 * Read-only book record: its number within a translation and its name.
 */
namespace SylaVo.DataAccess.Models.Data
{
    public interface IBookData : INodeData
    {
        int Number { get; }
        string Name { get; }
    }
}
