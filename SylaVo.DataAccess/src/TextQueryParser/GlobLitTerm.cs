/*
 * Leaf holding a GLOB literal with its outer quotes already removed; dispatches to
 * GenerateGlobLitQuery.
 */
namespace SylaVo.DataAccess.TextQueryParser
{
    public class GlobLitTerm : IQueryTerm
    {
        public GlobLitTerm(string text)
        {
            Text = text;
        }

        public string Text { get; }

        public void GenerateQuery(IQueryGenerator generator)
        { generator.GenerateGlobLitQuery(this); }
    }
}
