/*
 * Conjunction node holding the child terms in parse order; it dispatches itself to the generator's
 * AND handler.
 */
using System.Collections.Generic;

namespace SylaVo.DataAccess.TextQueryParser
{
    public class AndTerm : IQueryTerm
    {
        public AndTerm(List<IQueryTerm> children)
        {
            Children = children;
        }
        
        public List<IQueryTerm> Children { get; }

        public void GenerateQuery(IQueryGenerator generator)
        { generator.GenerateAndQuery(this); }
    }
}
