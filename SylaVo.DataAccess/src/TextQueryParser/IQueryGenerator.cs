/*
 * Visitor over the parse tree: each term's GenerateQuery calls its matching method here, passing
 * itself.
 */
namespace SylaVo.DataAccess.TextQueryParser
{
    public interface IQueryGenerator
    {
        void GenerateOrQuery(OrTerm term);
        void GenerateAndQuery(AndTerm term);
        void GenerateNotQuery(NotTerm term);
        void GenerateGlobLitQuery(GlobLitTerm term);
        void GenerateLikeLitQuery(LikeLitTerm term);
    }
}
