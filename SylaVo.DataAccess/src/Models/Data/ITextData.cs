/*
 * Read-only record holding one verse's text in one translation.
 */
namespace SylaVo.DataAccess.Models.Data
{
    public interface ITextData : INodeData
    {
        string Text { get; }
    }
}
