/*
 * Disjunction node with two or more children when built by the parser; dispatches to the
 * generator's OR handler.
 */
using System.Collections.Generic;

namespace SylaVo.DataAccess.TextQueryParser
{
    public class OrTerm : IQueryTerm
    {
        public OrTerm(List<IQueryTerm> children)
        {
            Children = children;
        }

        public List<IQueryTerm> Children { get; }

        public void GenerateQuery(IQueryGenerator generator)
        { generator.GenerateOrQuery(this); }
    }
}
