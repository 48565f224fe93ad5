/*
 * Splits a search expression into distinct lowercase phrases, keeping text inside double quotes
 * together as one phrase. GetPhrases first runs Clean, which normalizes spacing and case and drops
 * an unmatched quote, so the regex split sees only single spaces and balanced quotes. It then
 * strips the quotes and removes duplicates, keeping first-seen order.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace Fax.Text
{
    public static class BasicSearch
    {
        /// <summary>
        /// A space splits only when the text before it holds an even number of double quotes, that
        /// is, when the space lies outside any quoted phrase.
        /// </summary>
        private const string SplitterPattern = @"(?<=^(?:[^""]*""[^""]*"")*[^""]*) ";
        private static readonly Regex splitterRegex = new Regex(SplitterPattern);

        public static IEnumerable<string> GetPhrases(string expression)
        {
            var result = new List<string>();
            expression = Clean(expression);
            if (!string.IsNullOrEmpty(expression))
            {
                var phrases = splitterRegex.Split(expression);
                foreach (var phrase in phrases)
                {
                    if (phrase.Length == 0) continue;
                    // Example: Clean turns `Foo  "Bar Baz" foo` into `foo "bar baz" foo`. The
                    // split yields foo, "bar baz" and foo, so the result is foo, bar baz.
                    var phrase2 = ((phrase[0] == '"') ? phrase.Trim('"') : phrase).Trim();
                    if (phrase2.Length == 0) continue;
                    if (!result.Contains(phrase2)) result.Add(phrase2);
                }
            }
            return result;
        }

        public static string Clean(string expression)
        {
            // A null expression is treated as empty, so Clean returns an empty string.
            if (expression == null) expression = string.Empty;

            // PRECALCULATE expression CHARACTERISTICS
            var quotes = 0;         // TOTAL NUMBER OF QUOTES
            var quotePos = -1;		// POSITION OF LAST QUOTE
            var lastCharPos = -1;      // POSITION OF LAST NON-SPACE
            for (int c = 0; c < expression.Length; c++)
            {
                if (expression[c] == '"')
                {
                    quotes++;
                    quotePos = c;
                }
                if (expression[c] != ' ') lastCharPos = c;
            }
            // IF UNBALANCED DOUBLE QUOTES
            var unbalancedQuotes = (quotes & 1) != 0;

            // CLEAN expression
            var sb = new StringBuilder(expression.Length);
            var findStart = false;
            var lastc2 = false;
            // Stopping at lastCharPos drops trailing spaces, and findStart drops leading ones.
            // Only the space character counts as whitespace, so tabs and newlines are kept.
            for (int c = 0; c <= lastCharPos; c++)
            {
                // SKIP UNBALANCED DOUBLE QUOTES
                if (unbalancedQuotes && (quotePos == c)) continue;
                // With an odd quote count, only the last quote is skipped. lastc2 keeps its value
                // across that quote, so spaces on both sides of it still collapse to one.
                var c1 = expression[c];
                var c2 = c1 == ' ';
                // DETECT FIRST VALUE CHARACTER
                if (!findStart && !c2) findStart = true;
                if (findStart)
                {
                    // SKIP MULTIPLE WHITE SPACES
                    if (!(lastc2 && c2))
                    {
                        var c3 = char.ToLower(c1);
                        sb.Append(c3);
                    }
                }
                lastc2 = c2;
            }

            return sb.ToString();
        }
    }
}
