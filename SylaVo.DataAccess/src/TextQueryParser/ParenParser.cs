/*
 * Parses a parenthesised sub-query by restarting at the OR level, so precedence resets inside the
 * brackets.
 */
using System;

namespace SylaVo.DataAccess.TextQueryParser
{
    public class ParenParser : TermParser
    {
        public ParenParser(QueryParser parser) : base(parser) { }

        public ParenParser(TermParser termParser) : base(termParser) { }

        public override IQueryTerm Parse()
        {
            IQueryTerm term = null;

            // Without a left parenthesis, nothing is consumed and null comes back. With one, an
            // empty group or a missing right parenthesis throws.
            if(Request(ParseToken.TokenType.LParen, out _))
            {
                term = new OrParser(this).Parse();

                if(term == null)
                {
                    throw new InvalidOperationException("Expected term after LParen");
                }

                Require(ParseToken.TokenType.RParen);
            }

            return term;
        }
    }
}
