/*
 * Lexer output pairing a token type with its text; parsers branch on Type.
 */
namespace SylaVo.DataAccess.TextQueryParser
{
    public class ParseToken
    {
        public ParseToken(TokenType type, string text)
        {
            Type = type;
            Text = text;
        }

        public TokenType Type { get; private set; }

        public string Text { get; private set; }

        public enum TokenType
        {
            /// <summary>
            /// Require reports this type when the lexer's current token is null.
            /// </summary>
            Invalid,
            Or,
            And,
            Not,
            LParen,
            RParen,
            GlobLit,
            QuotedGlobLit,
            LikeLit,
            QuotedLikeLit
        }
    }
}
