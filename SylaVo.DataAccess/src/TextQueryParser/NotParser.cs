/*
 * Parses an optional NOT followed by one primary: a parenthesised group, a GLOB literal or a LIKE
 * literal, tried in that order.
 */
using System;

namespace SylaVo.DataAccess.TextQueryParser
{
    public class NotParser : TermParser
    {
        public NotParser(QueryParser parser) : base(parser) { }

        public NotParser(TermParser termParser) : base(termParser) { }

        public override IQueryTerm Parse()
        {
            IQueryTerm term = null;
            var hasNot = Request(ParseToken.TokenType.Not, out _);

            if(term == null)
            {
                term = new ParenParser(this).Parse();
            }

            if(term == null)
            {
                term = new GlobLitParser(this).Parse();
            }

            if(term == null)
            {
                term = new LikeLitParser(this).Parse();
            }

            // A bare NOT with no primary after it throws. Without NOT, a missing primary just
            // returns null, so callers can end their loops.
            if(term == null && hasNot)
            {
                throw new InvalidOperationException(
                        "Expected left parenthesis, LIKE literal, or GLOB literal after NOT");
            }

            return hasNot == false ? term : new NotTerm(term);
        }
    }
}
