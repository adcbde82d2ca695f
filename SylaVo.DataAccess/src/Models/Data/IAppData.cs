namespace SylaVo.DataAccess.Models.Data
{
    /// <summary>
    /// Name and Package each have an Exists check in IMiroviaDatabase.
    /// </summary>
    public interface IAppData : INodeData
    {
        string Name { get; }
        string Package { get; }
    }
}
