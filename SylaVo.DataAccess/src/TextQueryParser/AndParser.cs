/*
 * Parses a chain of NOT-level terms joined by AND or by plain adjacency into one conjunction.
 */
using System;
using System.Collections.Generic;

namespace SylaVo.DataAccess.TextQueryParser
{
    public class AndParser : TermParser
    {
        public AndParser(QueryParser parser) : base(parser) { }

        public AndParser(TermParser termParser) : base(termParser) { }

        public override IQueryTerm Parse()
        {
            var notParser = new NotParser(this);
            var term = notParser.Parse();
            var terms = new List<IQueryTerm>();
            var retVal = term;

            while (term != null)
            {
                terms.Add(term);
                // AND is optional between terms, so tokens GlobLit GlobLit parse the same as
                // GlobLit And GlobLit: both give an AndTerm of two literals. A trailing AND with
                // nothing after it throws.
                var hasAnd = Request(ParseToken.TokenType.And, out _);
                
                term = notParser.Parse();

                if(term == null && hasAnd)
                {
                    throw new System.InvalidOperationException(
                        "Expected term after AND");
                }
            }

            if(terms.Count > 1)
            {
                retVal = new AndTerm(terms);
            }

            return retVal;
        }
    }
}
