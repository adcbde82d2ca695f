/*
 * Translation metadata: name, abbreviation, info, OSIS URL string and pick time.
 */
namespace SylaVo.DataAccess.Models.Data
{
    public interface ITranslationData : INodeData
    {
        string Name { get; }
        string Abbrev { get; }
        string Info { get; }
        string OsisUrl { get; }
        long PickTime { get; }
    }
}
