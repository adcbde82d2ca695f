/*
 * Root parser that owns the token enumerator. Every term parser forwards Request and Require here,
 * so all of them advance one shared cursor. Parse starts at the OR level and demands that the
 * whole stream be used.
 */
using System.Collections.Generic;

namespace SylaVo.DataAccess.TextQueryParser
{
    public class QueryParser : BaseParser
    {
        public QueryParser(IEnumerator<ParseToken> lexer)
        {
            Lexer = lexer;
            // Primes the enumerator so Current is the one-token lookahead. An empty stream starts
            // finished, and Parse then returns null.
            IsFinished = lexer.MoveNext() == false;
        }

        public IEnumerator<ParseToken> Lexer { get; }
        
        protected bool IsFinished { get; private set; }

        public override bool Request(ParseToken.TokenType requestedType, out ParseToken requestedToken)
        {
            var foundType = false;

            requestedToken = null;

            if(IsFinished == false)
            {
                var tok = Lexer.Current;

                // A token is consumed only when its type matches; otherwise it stays current for
                // the next request.
                if(tok.Type == requestedType)
                {
                    foundType = true;
                    requestedToken = tok;
                    IsFinished = Lexer.MoveNext() == false;
                }
            }
            
            return foundType;
        }

        public override ParseToken Require(ParseToken.TokenType requiredType)
        {
            if(!Request(requiredType, out ParseToken requestedToken))
            {
                var tok = Lexer.Current;
                var tokType = tok == null ? ParseToken.TokenType.Invalid : tok.Type;
                var tokText = (tok == null ? null : tok.Text) ?? "<NULL>";

                throw new System.InvalidOperationException(
                    string.Format(
                        "Needed token type {0}; got {1} (text \"{2}\") instead.",
                        requiredType, tokType, tokText));
            }

            return requestedToken;
        }

        public override IQueryTerm Parse()
        {   
            var retVal = new OrParser(this).Parse();

            // Leftover tokens are an error: for GlobLit RParen, the literal is parsed, RParen is
            // left unread, and this check throws.
            if(IsFinished == false)
            {   
                throw new System.InvalidOperationException("Incomplete parse");
            }
            
            return retVal;
        }
    }
}
