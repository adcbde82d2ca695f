/*
 * Turns a parsed text-query tree into a SQL condition string plus its positional parameter values.
 * Each Generate method appends text to one shared StringBuilder and, for literals, adds a value to
 * one shared list. Values are added in the same order as their "?" placeholders, so Query and
 * Parameters stay aligned. Nothing is ever cleared, so each instance should handle one tree.
 */
using SylaVo.DataAccess.TextQueryParser;
using System.Text;
using System.Collections.Generic;
using System.Linq;

namespace SylaVo.Data.SqlContentProvider
{
    /// <summary>
    /// 全文検索用Query生成クラス
    /// </summary>
    public class MiroviaSqlTextQueryGenerator : IQueryGenerator
    {
        /// <summary>
        /// クエリ文字列
        /// </summary>
        /// <value>The query.</value>
        public string Query
        {
            get
            {
                // Gives the text built so far, so reading it partway through a walk returns an
                // unfinished condition.
                return queryBuilder.ToString();
            }
        }

        /// <summary>
        /// パラメータ文字列配列
        /// </summary>
        /// <value>The parameters.</value>
        public string[] Parameters
        {
            get
            {
                // Returns a new array in placeholder order: the Nth entry binds to the Nth "?" in
                // Query.
                return parameters.ToArray();
            }
        }

        /// <summary>
        /// This name goes into the SQL text as written, not as a parameter.
        /// </summary>
        private readonly string textColumnName;
        private readonly StringBuilder queryBuilder;
        private readonly List<string> parameters;

        /// <summary>
        /// Initializes a new instance of the <see cref="SylaVo.Data.SqlContentProvider.MiroviaSqlTextQueryGenerator"/> class.
        /// </summary>
        /// <param name="textColumnName">Text column name.</param>
        public MiroviaSqlTextQueryGenerator(string textColumnName)
        {
            this.textColumnName = textColumnName;
            queryBuilder = new StringBuilder();
            parameters = new List<string>();
        }

        /// <summary>
        /// Ors the query.
        /// </summary>
        /// <param name="term">Term.</param>
        public void GenerateOrQuery(OrTerm term)
        {
            var children = term.Children;
            // A term with no children appends nothing, not even parentheses.
            if (children.Any())
            {
                queryBuilder.Append("(");
                var last = children.Last();
                foreach (var child in children)
                {
                    GenerateTermQuery(child);
                    // Puts the operator only between children, so children A, B and C give "(A OR
                    // B OR C)".
                    if (child != last)
                    {
                        queryBuilder.Append(" OR ");
                    }
                }
                queryBuilder.Append(")");
            }
        }

        /// <summary>
        /// Ands the query.
        /// </summary>
        /// <param name="term">Term.</param>
        public void GenerateAndQuery(AndTerm term)
        {
            var children = term.Children;
            if (children.Any())
            {
                queryBuilder.Append("(");
                var last = children.Last();
                foreach (var child in children)
                {
                    GenerateTermQuery(child);
                    if (child != last)
                    {
                        queryBuilder.Append(" AND ");
                    }
                }
                queryBuilder.Append(")");
            }
        }

        /// <summary>
        /// Nots the query.
        /// </summary>
        /// <param name="term">Term.</param>
        public void GenerateNotQuery(NotTerm term)
        {
            // Adds no parentheses of its own, so a literal child gives "NOT col LIKE ?", while an
            // AND or OR child brings its own.
            queryBuilder.Append("NOT ");
            GenerateTermQuery(term.Child);
        }

        /// <summary>
        /// Globs the lit query.
        /// </summary>
        /// <param name="term">Term.</param>
        public void GenerateGlobLitQuery(GlobLitTerm term)
        {
            queryBuilder.Append(textColumnName);
            queryBuilder.Append(" GLOB ?");
            // Trim removes only leading and trailing * and ?, so "?ab*" becomes "*ab*", a match
            // anywhere in the text. Wildcards inside the text stay as they are.
            parameters.Add("*" + term.Text.Trim('*', '?') + "*");
        }

        /// <summary>
        /// Likes the lit query.
        /// </summary>
        /// <param name="term">Term.</param>
        public void GenerateLikeLitQuery(LikeLitTerm term)
        {
            queryBuilder.Append(textColumnName);
            queryBuilder.Append(" LIKE ?");
            // Works like the GLOB case with % and _, so "%ab_" becomes "%ab%".
            parameters.Add("%" + term.Text.Trim('%', '_') + "%");
        }

        private void GenerateTermQuery(IQueryTerm term)
        {
            // Hands the term this generator; the term's own GenerateQuery chooses which Generate
            // method runs.
            term.GenerateQuery(this);
        }
    }
}
