/*
 * Checks the model parser on the shipped race example and on a text that uses every statement
 * kind. Also checks the symbol table's reuse of freed indices, the error messages for bad syntax
 * and missing files, and the parser for PRISM result files. Symbols are expected to take indices
 * in the order they first appear, and counts, rules and properties are read against those indices.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace AMSR.Tests
{
    public class ParserTests
    {
        [Fact]
        public void ParsesTheShippedExample()
        {
            Model m = AMSR_Parser.AMSR_Parser.Parse(Path.Combine(TestFiles.Root, "examples", "race.amsr"));

            Assert.Equal(new[] { "S", "X", "Y", "Z" }, Enumerable.Range(0, 4).Select(i => m.symbols.get(i).Value));
            Assert.Equal(new[] { 2, 0, 0, 0 }, m.term.Elements);
            Assert.Equal(3, m.rules.Length);
            // The third rule consumes one X and one Y and produces two Z.
            Assert.Equal(new[] { 0, 1, 1, 0 }, m.rules[2].Left.Elements);
            Assert.Equal(new[] { 0, 0, 0, 2 }, m.rules[2].Right.Elements);
            Assert.Equal(new interval(1, 3), m.rules[1].Rate);
            property p = Assert.Single(m.properties);
            // The property's id 3 is Z's symbol index, and its text is kept with no spaces.
            Assert.Equal((3, Relation.GreaterOrEqual, 1, "Z>=1"), (p.id, p.relation, p.value, p.decl_string));
        }

        [Fact]
        public void ParsesEveryStatementKind()
        {
            // Covers comments, an empty left side, a coefficient with a space ("2 B") and without
            // one ("2P"), a repeated species ("B + B"), a multi-species term and a property with
            // "<".
            Model m = AMSR_Parser.AMSR_Parser.Parse(TestFiles.Model(
                "// a comment\n" +
                "rule -> A [0.5, 1];   // empty left side\n" +
                "rule A + 2 B -> [1, 2.25];\n" +
                "rule B + B -> 2P [1.5,2.5];\n" +
                "term A = 1, B = 3;\n" +
                "property P < 2;\n"));

            Assert.Equal(new[] { "A", "B", "P" }, Enumerable.Range(0, 3).Select(i => m.symbols.get(i).Value));
            Assert.Equal(new[] { 0, 0, 0 }, m.rules[0].Left.Elements);
            Assert.Equal(new[] { 1, 0, 0 }, m.rules[0].Right.Elements);
            Assert.Equal(new interval(0.5, 1), m.rules[0].Rate);
            Assert.Equal(new[] { 1, 2, 0 }, m.rules[1].Left.Elements);
            Assert.Equal(new[] { 0, 0, 0 }, m.rules[1].Right.Elements);
            Assert.Equal(new interval(1, 2.25), m.rules[1].Rate);
            // "B + B" adds up to a count of 2 on the left side.
            Assert.Equal(new[] { 0, 2, 0 }, m.rules[2].Left.Elements);
            Assert.Equal(new[] { 0, 0, 2 }, m.rules[2].Right.Elements);
            Assert.Equal(new[] { 1, 3, 0 }, m.term.Elements);
            property p = Assert.Single(m.properties);
            Assert.Equal((2, Relation.less, 2, "P<2"), (p.id, p.relation, p.value, p.decl_string));
            // A model that does not set a limit keeps the default state-space limit.
            Assert.Equal(Model.default_state_space_limit, m.state_space_limit);
        }

        [Fact]
        public void SymbolTableGivesAFreedSlotToTheNextSymbol()
        {
            var symbols = new SymbolTable<string>();
            symbols.add("A");
            symbols.add("B");
            symbols.remove("A");

            // Removing A frees index 0, so the next symbol takes it while B stays at 1.
            Assert.Equal(0, symbols.add("C"));
            Assert.Equal(("C", 0), (symbols.get(0).Value, symbols.inverse_get("C").Value));
            Assert.Equal(("B", 1), (symbols.get(1).Value, symbols.inverse_get("B").Value));
        }

        [Fact]
        public void SyntaxErrorsGiveTheLineAndWhatWasExpected()
        {
            var e = Assert.ThrowsAny<Exception>(() => AMSR_Parser.AMSR_Parser.Parse(TestFiles.Model("rule A B [1, 2];")));
            Assert.Contains("Line 1", e.Message);
            Assert.Contains("'->'", e.Message);
            e = Assert.ThrowsAny<Exception>(() => AMSR_Parser.AMSR_Parser.Parse(TestFiles.Model("// first\nrule A -> B [1, 2];\nproperty B >> 1;")));
            Assert.Contains("Line 3", e.Message);
            Assert.Throws<FileNotFoundException>(() => AMSR_Parser.AMSR_Parser.Parse(Path.Combine(TestFiles.NewFolder(), "missing.amsr")));
        }

        [Fact]
        public void PrismResultsAreTheNumberLinesInOrder()
        {
            string path = Path.Combine(TestFiles.NewFolder(), "m_results.txt");
            // Each query takes a header line, "Result", the number and a blank line. Parse keeps
            // only the numbers, in order, and keeps full precision.
            File.WriteAllText(path, "Pmax=? [ F ( Z>=1 ) ]:\nResult\n0.8000000000000002\n\nPmin=? [ F ( Z>=1 ) ]:\nResult\n0.2\n\n");

            Assert.Equal(new[] { 0.8000000000000002, 0.2 }, Prism_Parser.Prism_Parser.Parse(path));
            Assert.Throws<FileNotFoundException>(() => Prism_Parser.Prism_Parser.Parse(Path.Combine(TestFiles.NewFolder(), "none.txt")));
        }
    }
}
