/*
 * Parses the lowest-precedence level: one or more AND-level expressions separated by explicit OR
 * tokens.
 */
using System;
using System.Collections.Generic;

namespace SylaVo.DataAccess.TextQueryParser
{
    public class OrParser : TermParser
    {
        public OrParser(QueryParser parser) : base(parser) { }

        public OrParser(TermParser termParser) : base(termParser) { }

        public override IQueryTerm Parse()
        {
            var andParser = new AndParser(this);
            var term = andParser.Parse();
            var terms = new List<IQueryTerm>();
            var retVal = term;

            while (term != null)
            {
                terms.Add(term);

                // Unlike AND, OR must be written: tokens A Or B C give an OrTerm of A and an
                // AndTerm of B and C. An Or at the end throws.
                if (Request(ParseToken.TokenType.Or, out _))
                {
                    term = andParser.Parse();

                    if(term == null)
                    {
                        throw new InvalidOperationException(
                            "Expected term after OR");
                    }
                }
                else
                {
                    term = null;
                }
            }

            // A single term comes back unwrapped rather than as a one-child OrTerm.
            if(terms.Count > 1)
            {
                retVal = new OrTerm(terms);
            }

            return retVal;
        }
    }
}
