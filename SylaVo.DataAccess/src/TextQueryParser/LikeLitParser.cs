/*
 * Turns the next LikeLit or QuotedLikeLit token into a LikeLitTerm, or returns null having
 * consumed nothing.
 */
namespace SylaVo.DataAccess.TextQueryParser
{
    public class LikeLitParser : TermParser
    {
        public LikeLitParser(QueryParser parser) : base(parser) { }

        public LikeLitParser(TermParser termParser) : base(termParser) { }

        public override IQueryTerm Parse()
        {
            string literal = null;

            if(Request(ParseToken.TokenType.LikeLit, out ParseToken likeLitToken))
            {
                literal = likeLitToken.Text;
            }
            else if(Request(ParseToken.TokenType.QuotedLikeLit, out ParseToken quotedLikeLitToken))
            {
                // Trim removes every double quote at both ends, so token text "a b" becomes a b,
                // while inner quotes stay.
                literal = quotedLikeLitToken.Text.Trim('\"');
            }

            return literal == null ? null :
                new LikeLitTerm(literal);
        }
    }
}
