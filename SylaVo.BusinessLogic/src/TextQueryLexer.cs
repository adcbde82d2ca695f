using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using SylaVo.DataAccess.TextQueryParser;
using static SylaVo.DataAccess.TextQueryParser.ParseToken;

namespace SylaVo.BusinessLogic
{
    // -------------------------------------------------------------------------
    public class TextQueryLexer : IEnumerator<ParseToken>
    {
        private readonly string query;
        private readonly Dictionary<TokenType, Regex> patterns;
        private int index;
        /// <summary>
        /// Simple mode has no operators or brackets. Parentheses stay inside a LikeLit, and a
        /// quote without its closing partner matches nothing, so MoveNext throws.
        /// </summary>
        private static readonly Dictionary<TokenType, Regex> SimplePatterns = new Dictionary<TokenType, Regex>
        {
            { TokenType.LikeLit, new Regex("^[^\"\\s]+") },
            { TokenType.QuotedLikeLit, new Regex("^\"[^\"]+\"") }
        };
        /// <summary>
        /// The first matching entry wins, so the keywords and the wildcard forms GlobLit and QuotedGlobLit
        /// are listed before LikeLit and QuotedLikeLit, which would also match them. GlobLit and
        /// QuotedGlobLit need at least one *, ? or [..] group, so "lov*" is a GlobLit and "love" a
        /// LikeLit. \b keeps "ORDER" a term rather than OR.
        /// </summary>
        private static readonly Dictionary<TokenType, Regex> AdvancedPatterns = new Dictionary<TokenType, Regex>
        {
            { TokenType.Or, new Regex("^OR\\b", RegexOptions.IgnoreCase) },
            { TokenType.And, new Regex("^AND\\b", RegexOptions.IgnoreCase) },
            { TokenType.Not, new Regex("^NOT\\b", RegexOptions.IgnoreCase) },
            { TokenType.LParen, new Regex("^\\(") },
            { TokenType.RParen, new Regex("^\\)") },
            { TokenType.GlobLit, new Regex("^[^\"()\\s]*(((\\[[^[\"\\]\\s]+\\])|\\*|\\?)[^\"()\\s]*)+") },
            { TokenType.QuotedGlobLit, new Regex("^\"[^\"]*(((\\[[^[\"\\]]+\\])|\\*|\\?)[^\"]*)+\"") },
            { TokenType.LikeLit, new Regex("^[^\"()\\s]+") },
            { TokenType.QuotedLikeLit, new Regex("^\"[^\"]+\"") }
        };

        /// <summary>
        /// query must not be null. Leading whitespace is skipped here, so a blank query yields no
        /// tokens.
        /// </summary>
        public TextQueryLexer(string query, bool isAdvanced)
        {
            this.query = query;
            this.patterns = isAdvanced ? AdvancedPatterns : SimplePatterns;
            this.index = 0;
            this.SkipWhitespace();
        }

        public ParseToken Current { get; private set; }

        object System.Collections.IEnumerator.Current
        {
            get { return this.Current; }
        }

        public bool MoveNext()
        {
            var token = TokenType.Invalid;
            if (this.index < this.query.Length)
            {
                var input = this.query.Substring(this.index);
                foreach (var pattern in this.patterns)
                {
                    if (pattern.Value.IsMatch(input))
                    {
                        token = pattern.Key;
                        break;
                    }
                }

                if (token == TokenType.Invalid)
                    throw new InvalidOperationException("Invalid search filter after \"" + this.query.Substring(0, this.index) + "\".");

                // Patterns are anchored with ^, so the match starts at index and its length is
                // exactly how far to advance.
                var value = this.patterns[token].Match(input).Value;
                this.Current = new ParseToken(token, value);
                this.index += value.Length;
                this.SkipWhitespace();
                return true;
            }
            return false;
        }

        public void Reset()
        {
            this.index = 0;
            this.SkipWhitespace();
        }

        public void Dispose()
        {

        }

        // -------------------------------------------------------------------------
        // private methods
        private void SkipWhitespace()
        {
            while (this.index < this.query.Length && Char.IsWhiteSpace(this.query[this.index]))
            {
                this.index++;
            }
        }
    }

}
