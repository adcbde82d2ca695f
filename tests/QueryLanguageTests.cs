/*
 * Runs queries through TextQueryLexer and QueryParser and prints the term tree with TreePrinter as
 * nested calls. For example, "faith hope OR charity" in advanced mode becomes
 * or(and(like(faith),like(hope)),like(charity)). Simple mode keeps every word, including OR and
 * brackets, as a plain like term, while advanced mode reads operators, groups and wildcards. A
 * blank query gives no tree and so an empty string, and malformed input throws
 * InvalidOperationException.
 */
using System;
using System.Linq;
using SylaVo.BusinessLogic;
using SylaVo.DataAccess.TextQueryParser;
using Xunit;

namespace SylaVo.Tests
{
    // The search language as ReaderManager builds it: lexer, then parser.
    public class QueryLanguageTests
    {
        static string Parse(string query, bool advanced)
        {
            var printer = new TreePrinter();
            // Parse gives null for a query with no terms, as the blank case shows, and the
            // null-conditional call then leaves the text empty.
            new QueryParser(new TextQueryLexer(query, advanced)).Parse()?.GenerateQuery(printer);
            return printer.Text;
        }

        [Theory]
        [InlineData("love", "like(love)")]
        [InlineData("God so loved", "and(like(God),like(so),like(loved))")]
        [InlineData("\"in the beginning\" God", "and(like(in the beginning),like(God))")]
        [InlineData("love OR (hate)", "and(like(love),like(OR),like((hate)))")]
        [InlineData("lov*", "like(lov*)")]
        [InlineData("   ", "")]
        public void SimpleModeHasOnlyWordsAndPhrases(string query, string tree)
        {
            Assert.Equal(tree, Parse(query, false));
        }

        /// <summary>
        /// Operators are read whatever their case ("and", "Or"), but only as whole words, so ORDER
        /// stays a word. Words and phrases with wildcards become glob terms.
        /// </summary>
        [Theory]
        [InlineData("love hope", "and(like(love),like(hope))")]
        [InlineData("love and hope", "and(like(love),like(hope))")]
        [InlineData("faith hope OR charity", "or(and(like(faith),like(hope)),like(charity))")]
        [InlineData("NOT love", "not(like(love))")]
        [InlineData("love AND NOT (hate Or fear)", "and(like(love),not(or(like(hate),like(fear))))")]
        [InlineData("lov* l?ve [Gg]od \"the lo*\"", "and(glob(lov*),glob(l?ve),glob([Gg]od),glob(the lo*))")]
        [InlineData("ORDER", "like(ORDER)")]
        public void AdvancedModeHasOperatorsGroupsAndWildcards(string query, string tree)
        {
            Assert.Equal(tree, Parse(query, true));
        }

        [Theory]
        [InlineData("love AND", true)]
        [InlineData("love OR", true)]
        [InlineData("NOT NOT love", true)]
        [InlineData("(love", true)]
        [InlineData("love)", true)]
        [InlineData("()", true)]
        [InlineData("\"love", true)]
        [InlineData("\"love", false)]
        public void MalformedQueriesThrow(string query, bool advanced)
        {
            Assert.Throws<InvalidOperationException>(() => Parse(query, advanced));
        }

        /// <summary>
        /// Each Generate call sets Text for one node rather than appending to it, so every child is
        /// printed with its own fresh printer and the results are joined with commas.
        /// </summary>
        class TreePrinter : IQueryGenerator
        {
            public string Text = "";

            string Children(System.Collections.Generic.List<IQueryTerm> terms)
            {
                return string.Join(",", terms.Select(t => { var p = new TreePrinter(); t.GenerateQuery(p); return p.Text; }));
            }

            public void GenerateOrQuery(OrTerm term) { Text = "or(" + Children(term.Children) + ")"; }
            public void GenerateAndQuery(AndTerm term) { Text = "and(" + Children(term.Children) + ")"; }
            public void GenerateNotQuery(NotTerm term) { var p = new TreePrinter(); term.Child.GenerateQuery(p); Text = "not(" + p.Text + ")"; }
            public void GenerateGlobLitQuery(GlobLitTerm term) { Text = "glob(" + term.Text + ")"; }
            public void GenerateLikeLitQuery(LikeLitTerm term) { Text = "like(" + term.Text + ")"; }
        }
    }
}
