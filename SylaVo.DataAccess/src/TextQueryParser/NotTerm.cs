/*
 * Negation node wrapping a single child term; it dispatches itself to the generator's NOT handler.
 */
namespace SylaVo.DataAccess.TextQueryParser
{
    public class NotTerm : IQueryTerm
    {
        public NotTerm(IQueryTerm child)
        {
            Child = child;
        }

        public IQueryTerm Child { get; set; }

        public void GenerateQuery(IQueryGenerator generator)
        { generator.GenerateNotQuery(this); }
    }
}
