/*
 * Checks the MDP built from a delimited chain. Choices finds a state by its counts and lists each
 * of its choices as (target, probability) pairs, with probabilities rounded to ten places and the
 * pairs sorted. Both MDP tests compare against those lists. The remaining tests cover the sign of
 * a rational, an interval's fraction label, and the size and side effects of a saved chain image.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.Glee.Drawing;
using Microsoft.Glee.GraphViewerGdi;
using Xunit;

namespace AMSR.Tests
{
    public class MdpTests
    {
        /// <summary>The choices of the state with these counts, each as its probabilities by target state.</summary>
        private static (int, double)[][] Choices(MarkovDecisionProcess mdp, params int[] counts)
        {
            // FindIndex gives -1 when no state has these counts, and then no choice matches.
            int i = Array.FindIndex(SetModule.to_array(mdp.multisetsS), s => s.Elements.SequenceEqual(counts));
            return mdp.transitions.Where(t => t.SourceState == i)
                .Select(t => t.alternatives.Select(a => (a.TargetIndex, Math.Round(a.prob, 10))).OrderBy(a => a).ToArray()).ToArray();
        }

        [Fact]
        public void EachStateGetsOneChoicePerExtremeDistribution()
        {
            Model m = AMSR_Parser.AMSR_Parser.Parse(TestFiles.Model("rule S -> X [1, 2];\nrule S -> Y [1, 3];\nrule S -> Z [2, 2];\nterm S = 1;\n"));
            var mdp = new MarkovDecisionProcess(m.toDelimitedIMC());
            multiset[] states = SetModule.to_array(mdp.multisetsS);
            int x = Array.FindIndex(states, s => s.Elements[1] == 1), y = Array.FindIndex(states, s => s.Elements[2] == 1), z = Array.FindIndex(states, s => s.Elements[3] == 1);

            // S can become X, Y or Z at rates [1,2], [1,3] and [2,2]. Each triple sums to 14, so
            // each of the five expected choices is a distribution over the three successors.
            var expected = new[] { (2, 8, 4), (7, 2, 5), (2, 5, 7), (7, 3, 4), (5, 2, 7) }
                .Select(p => new[] { (x, p.Item1 / 14.0), (y, p.Item2 / 14.0), (z, p.Item3 / 14.0) }.Select(a => (a.Item1, Math.Round(a.Item2, 10))).OrderBy(a => a).ToArray());
            var choices = Choices(mdp, 1, 0, 0, 0);
            Assert.Equal(5, choices.Length);
            Assert.Equal(expected.Select(c => string.Join(" ", c)).OrderBy(c => c), choices.Select(c => string.Join(" ", c)).OrderBy(c => c));
            foreach (int dead in new[] { x, y, z })
                Assert.Equal(new[] { (dead, 1.0) }, Assert.Single(mdp.transitions, t => t.SourceState == dead).alternatives.Select(a => (a.TargetIndex, a.prob)));
            // The process has four states, indexed 0 to 3.
            Assert.Equal(Enumerable.Range(0, 4), mdp.S);
        }

        [Fact]
        public void PointIntervalsLeaveASingleDistribution()
        {
            Model m = AMSR_Parser.AMSR_Parser.Parse(TestFiles.Model("rule S -> X [1, 1];\nrule S -> Y [3, 3];\nterm S = 1;\n"));
            var mdp = new MarkovDecisionProcess(m.toDelimitedIMC());

            var choice = Assert.Single(Choices(mdp, 1, 0, 0));
            // The exit rate is 4. Y's successor, at 3/4, comes first, so its index is below X's,
            // at 1/4.
            Assert.Equal(new[] { 0.75, 0.25 }, choice.Select(a => a.Item2));
        }

        [Fact]
        public void FractionLabelsPutTheSignOnTheNominator()
        {
            // A negative denominator moves its sign to the numerator, so 1/-1 equals -1/1.
            Assert.Equal(new myMath.Rational(-1, 1), new myMath.Rational(1, -1));
            Assert.Equal("[-1/2,3/4]", new interval(-0.5, 0.75).ToFractionString());
        }

        [Fact]
        public void GraphImageHasTheLayoutsSize()
        {
            ab_markov_chain chain = AMSR_Parser.AMSR_Parser.Parse(Path.Combine(TestFiles.Root, "examples", "race.amsr")).toDelimitedIMC();
            Graph graph = chain.ToGLEEGraph();
            // The test lays out a graph of the same chain itself, to learn the size the saved
            // image is expected to have.
            new GraphRenderer(graph).CalculateLayout();
            string file = Path.Combine(TestFiles.NewFolder(), "race.png");
            string before = Directory.GetCurrentDirectory();

            Model.saveGraphImage(chain, file);

            using (var image = new Bitmap(file))
                Assert.Equal(((int)graph.Width, (int)graph.Height), (image.Width, image.Height));
            Assert.True(graph.Width > 1 && graph.Height > 1);
            // saveGraphImage must leave the working directory as it found it.
            Assert.Equal(before, Directory.GetCurrentDirectory());
        }
    }
}
