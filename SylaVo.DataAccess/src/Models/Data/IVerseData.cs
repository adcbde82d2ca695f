/*
 * Verse record exposing only its number; the chapter link is looked up separately.
 */
namespace SylaVo.DataAccess.Models.Data
{
    public interface IVerseData : INodeData
    {
        int Number { get; }
    }
}
