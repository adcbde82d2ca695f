/*
 * Turns the next GlobLit or QuotedGlobLit token into a GlobLitTerm, or returns null without
 * consuming anything.
 */
namespace SylaVo.DataAccess.TextQueryParser
{
    public class GlobLitParser : TermParser
    {
        public GlobLitParser(QueryParser parser) : base(parser) { }

        public GlobLitParser(TermParser termParser) : base(termParser) { }

        public override IQueryTerm Parse()
        {
            string literal = null;

            if(Request(ParseToken.TokenType.GlobLit, out ParseToken globLitToken))
            {
                literal = globLitToken.Text;
            }
            else if(Request(ParseToken.TokenType.QuotedGlobLit, out ParseToken quotedGlobLitToken))
            {
                // Trim strips every double quote at both ends, so token text "in the" becomes in
                // the, while inner quotes stay.
                literal = quotedGlobLitToken.Text.Trim('\"');
            }

            return literal == null ? null :
                new GlobLitTerm(literal);
        }
    }
}
