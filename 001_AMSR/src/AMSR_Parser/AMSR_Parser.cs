/*
 * Turns a model file into a Model in two passes. The constructor splits the whole text into
 * tokens, each with its line, and drops comments. ParseModel then walks the tokens by position;
 * each statement opens with a keyword and closes with ';'. Rule and term multisets are built only
 * after the last statement, once the number of species is known. Accept and Next are the only
 * places that advance position, and every syntax error leaves through Fail as a FormatException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace AMSR.AMSR_Parser
{
    /// <summary>
    /// Reads a model file: "rule side -> side [low, up];", "term name = int, ...;" and
    /// "property name op int;" statements, with "//" comments.
    /// </summary>
    public class AMSR_Parser
    {
        /// <summary>
        /// Group 1 is a // comment up to the line end, group 2 a name, an unsigned number, a
        /// two-character operator or one punctuation mark, and group 3 any other non-space
        /// character, kept as a token so the parser can report it. The operators -&gt; &gt;= &lt;=
        /// come first, so '-&gt;' is never split into '-' and '&gt;'.
        /// </summary>
        private static readonly Regex TokenPattern = new Regex(@"\s*(?:(//[^\n]*)|([A-Za-z][A-Za-z0-9_]*|\d+(?:\.\d+)?|->|>=|<=|[-+\[\],;=<>])|(\S))");

        private readonly List<string> tokens = new List<string>();
        private readonly List<int> lines = new List<int>();
        private int position;
        private readonly SymbolTable<string> symbols = new SymbolTable<string>();

        private AMSR_Parser(string text)
        {
            int line = 1, at = 0;
            foreach (Match m in TokenPattern.Matches(text))
            {
                Group token = m.Groups[1].Success ? m.Groups[1] : m.Groups[2].Success ? m.Groups[2] : m.Groups[3];
                // at only moves forward, so each newline before the token is counted once; a token
                // on the third line has passed two newlines.
                for (; at < token.Index; at++)
                    if (text[at] == '\n')
                        line++;
                // Comments are dropped, but an unknown character from group 3 is kept.
                if (token != m.Groups[1])
                {
                    tokens.Add(token.Value);
                    lines.Add(line);
                }
            }
        }

        public static Model Parse(string path)
        {
            return new AMSR_Parser(File.ReadAllText(path)).ParseModel();
        }

        private Model ParseModel()
        {
            // Rule sides stay as species-to-count maps until the end, because a species named
            // later still widens every multiset.
            var rules = new List<Tuple<Dictionary<int, int>, double, double, Dictionary<int, int>>>();
            var term = new Dictionary<int, int>();
            var properties = new List<property>();
            while (position < tokens.Count)
            {
                string keyword = Next("'rule', 'term' or 'property'");
                if (keyword == "rule")
                {
                    Dictionary<int, int> left = Side("->");
                    Expect("->");
                    Dictionary<int, int> right = Side("[");
                    Expect("[");
                    double low = Number("the lower rate");
                    Expect(",");
                    double up = Number("the upper rate");
                    Expect("]");
                    rules.Add(Tuple.Create(left, low, up, right));
                }
                else if (keyword == "term")
                {
                    // A species given twice in term keeps its last count.
                    do
                    {
                        int species = symbols.add(Name());
                        Expect("=");
                        term[species] = (int)Number("a count", true);
                    } while (Accept(","));
                }
                else if (keyword == "property")
                {
                    string name = Name();
                    string op = Next("one of > >= = <= <");
                    // The index is cast straight to Relation, so '<=' becomes (Relation)3.
                    int relation = Array.IndexOf(new[] { ">", ">=", "=", "<=", "<" }, op);
                    if (relation < 0)
                        Fail("one of > >= = <= <", position - 1);
                    int value = (int)Number("a count", true);
                    // The label joins the parts without spaces, e.g. Z>=1.
                    properties.Add(new property(symbols.add(name), (Relation)relation, value, name + op + value));
                }
                else
                    Fail("'rule', 'term' or 'property'", position - 1);
                Expect(";");
            }
            // Every multiset gets one slot per species named anywhere in the file.
            int size = symbols.table.Count;
            var ab_rules = new ab_rw_rule[rules.Count];
            for (int r = 0; r < rules.Count; r++)
                ab_rules[r] = new ab_rw_rule(Multiset(rules[r].Item1, size), new interval(rules[r].Item2, rules[r].Item3), Multiset(rules[r].Item4, size));
            return new Model(ab_rules, Multiset(term, size), symbols, properties.ToArray());
        }

        /// <summary>Items joined by '+', each an optional count and a name; empty before end.</summary>
        private Dictionary<int, int> Side(string end)
        {
            var side = new Dictionary<int, int>();
            // An empty side is allowed, e.g. 'rule -> A [1, 2];' gives an empty left side.
            if (position < tokens.Count && tokens[position] == end)
                return side;
            do
            {
                // A count is read only when the token starts with a digit, so '2 A + B' gives A 2
                // and B 1; '2A' works too, since the tokenizer splits it.
                int count = position < tokens.Count && char.IsDigit(tokens[position][0]) ? (int)Number("a count", true) : 1;
                int species = symbols.add(Name());
                // A species named twice on one side adds up: 'A + A' gives A 2.
                side[species] = (side.TryGetValue(species, out int n) ? n : 0) + count;
            } while (Accept("+"));
            return side;
        }

        private static multiset Multiset(Dictionary<int, int> counts, int size)
        {
            var m = new multiset(size);
            foreach (var c in counts)
                m.add(c.Key, c.Value);
            return m;
        }

        private string Name()
        {
            string token = Next("a species name");
            if (!char.IsLetter(token[0]))
                Fail("a species name", position - 1);
            return token;
        }

        private double Number(string what, bool integer = false)
        {
            string token = Next(what);
            // A sign is its own token, so a negative number fails here.
            if (!char.IsDigit(token[0]) || (integer && token.Contains(".")))
                Fail(what, position - 1);
            // The invariant culture keeps '.' as the decimal point whatever the machine's locale.
            return double.Parse(token, CultureInfo.InvariantCulture);
        }

        private bool Accept(string token)
        {
            if (position < tokens.Count && tokens[position] == token)
            {
                position++;
                return true;
            }
            return false;
        }

        private void Expect(string token)
        {
            if (!Accept(token))
                Fail("'" + token + "'", position);
        }

        private string Next(string what)
        {
            if (position >= tokens.Count)
                Fail(what, position);
            return tokens[position++];
        }

        /// <summary>Throws a syntax error at the token of index at, or at the end of the file.</summary>
        private void Fail(string expected, int at)
        {
            string found = at < tokens.Count ? "'" + tokens[at] + "'" : "the end of the file";
            int line = tokens.Count == 0 ? 1 : lines[Math.Min(at, tokens.Count - 1)];
            throw new FormatException("Line " + line + ": expected " + expected + " but found " + found);
        }
    }
}
