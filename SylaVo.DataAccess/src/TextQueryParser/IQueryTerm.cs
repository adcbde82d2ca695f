/*
 * Parse-tree node; GenerateQuery double-dispatches to the matching generator method.
 */
namespace SylaVo.DataAccess.TextQueryParser
{
    public interface IQueryTerm
    {
        void GenerateQuery(IQueryGenerator generator);
    }
}
