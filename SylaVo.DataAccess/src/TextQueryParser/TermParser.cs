/*
 * Base for the grammar-level parsers, forwarding token access to the root QueryParser they share.
 */
namespace SylaVo.DataAccess.TextQueryParser
{
    public abstract class TermParser : BaseParser
    {
        public TermParser(QueryParser parser)
        {
            Parser = parser;
        }

        /// <summary>
        /// Copies the parent's root parser, so nested parsers keep reading the same token stream.
        /// </summary>
        public TermParser(TermParser termParser) : this(termParser.Parser) { }

        public QueryParser Parser { get; }

        public override bool Request(ParseToken.TokenType requestedType, out ParseToken requestedToken)
        { return Parser.Request(requestedType, out requestedToken); }

        public override ParseToken Require(ParseToken.TokenType requiredType)
        { return Parser.Require(requiredType); }
    }
}
