/*
 * Checks how the two-rule model is turned into an LTS, an interval chain and a cut chain. In that
 * model one S becomes X at rate [1, 2] or Y at rate [1, 3], starting from two S. States are count
 * vectors over S, X and Y, and the expected intervals come from mass-action rates divided by the
 * exit-rate interval.
 */
using System.Linq;
using Xunit;

namespace AMSR.Tests
{
    public class ChainTests
    {
        private const string TwoRules = "rule S -> X [1, 2];\nrule S -> Y [1, 3];\nterm S = 2;\n";

        private static multiset State(params int[] counts)
        {
            return new multiset(counts);
        }

        [Fact]
        public void LtsHoldsEveryReachableStateWithMassActionRates()
        {
            Model m = AMSR_Parser.AMSR_Parser.Parse(TestFiles.Model(TwoRules));
            LabelledTransitionSystem lts = m.toLTS();

            // The six states are (2,0,0), (1,1,0), (1,0,1), (0,2,0), (0,1,1) and (0,0,2). The six
            // transitions are the two leaving each state that still has an S.
            Assert.Equal(6, lts.S.Count);
            Assert.Equal(6, lts.TransitionRelation.Transitions.Count);
            // The rate interval [1,2] is multiplied by the count of 2 S, which gives [2,4].
            Assert.Equal(new interval(2, 4), lts.getRate(State(2, 0, 0), State(1, 1, 0)));
            Assert.Equal(new interval(2, 6), lts.getRate(State(2, 0, 0), State(1, 0, 1)));
            Assert.Equal(new interval(1, 2), lts.getRate(State(1, 1, 0), State(0, 2, 0)));
            // Each position's maximum is 2, the most of any species that any reachable state
            // holds.
            Assert.Equal(new[] { 2, 2, 2 }, lts.maximum_values_state.Elements);
            Assert.Equal(new[] { 2, 0, 0 }, m.term.Elements);
        }

        [Fact]
        public void LtsStopsAddingStatesAtTheLimit()
        {
            Model m = AMSR_Parser.AMSR_Parser.Parse(TestFiles.Model(TwoRules));
            m.state_space_limit = 3;
            LabelledTransitionSystem lts = m.toLTS();

            // With a limit of 3 only (2,0,0) and its two successors are kept, so only the two
            // transitions leaving (2,0,0) remain.
            Assert.Equal(3, lts.S.Count);
            Assert.Equal(2, lts.TransitionRelation.Transitions.Count);
        }

        [Fact]
        public void ImcDividesRatesByTheExitRateAndLoopsDeadEnds()
        {
            Model m = AMSR_Parser.AMSR_Parser.Parse(TestFiles.Model(TwoRules));
            ab_markov_chain imc = m.ToImc();
            int s0 = imc.index(State(2, 0, 0));

            // The exit rate from (2,0,0) is [2+2, 4+6] = [4,10]. For X the bounds are 2/10 = 0.2
            // and 4/4 = 1, and for Y they are 2/10 = 0.2 and 6/4 = 1.5.
            Assert.Equal(new interval(0.2, 1), Assert.Single(imc.get_i_transitions(s0, imc.index(State(1, 1, 0)))).Item2);
            Assert.Equal(new interval(0.2, 1.5), Assert.Single(imc.get_i_transitions(s0, imc.index(State(1, 0, 1)))).Item2);
            Assert.Equal(2, imc.get_i_Next(s0).Count);
            foreach (multiset dead in new[] { State(0, 2, 0), State(0, 1, 1), State(0, 0, 2) })
            {
                int d = imc.index(dead);
                var loop = Assert.Single(imc.get_i_transitions_from(d));
                // A state with no S left gets a single self-loop of probability [1,1].
                Assert.Equal((d, new interval(1, 1), d), (loop.Item1, loop.Item2, loop.Item3));
            }
            Assert.Equal(2, imc.maximum_values_state);
        }

        [Fact]
        public void TransitionsBetweenTwoStatesAreThoseFromTheFirstToTheSecond()
        {
            ab_markov_chain imc = AMSR_Parser.AMSR_Parser.Parse(TestFiles.Model(TwoRules)).ToImc();
            int s0 = imc.index(State(2, 0, 0)), x = imc.index(State(1, 1, 0));

            var t = Assert.Single(imc.get_i_transitions(s0, x));
            Assert.Equal((s0, x), (t.Item1, t.Item3));
            Assert.Empty(imc.get_i_transitions(s0, s0));
            Assert.Empty(imc.get_i_transitions(x, s0));
        }

        [Fact]
        public void EqualStatesIntervalsAndChoicesHashAlike()
        {
            Assert.Single(new System.Collections.Generic.HashSet<multiset> { State(1, 2, 0), State(1, 2, 0) });
            Assert.Single(new System.Collections.Generic.HashSet<interval> { new interval(0.2, 0.8), new interval(0.2, 0.8) });
            // Alternatives whose probabilities differ by 1e-12 must count as equal and hash alike.
            Assert.Single(new System.Collections.Generic.HashSet<mdp_alternative> { new mdp_alternative(0.2, 1), new mdp_alternative(0.2 + 1e-12, 1) });
        }

        [Fact]
        public void CutImcTightensEachIntervalAgainstTheOthers()
        {
            Model m = AMSR_Parser.AMSR_Parser.Parse(TestFiles.Model(TwoRules));
            ab_markov_chain cut = m.toDelimitedIMC();
            int s0 = cut.index(State(2, 0, 0));

            var intervals = cut.get_i_transitions_from(s0).Select(t => (System.Math.Round(t.Item2.low, 12), System.Math.Round(t.Item2.up, 12)));
            // Cutting lowers each upper bound to 1 minus the other interval's lower bound: 1 - 0.2
            // = 0.8 for both.
            Assert.Equal(new[] { (0.2, 0.8), (0.2, 0.8) }, intervals);
            Assert.Equal(6, cut.indexedStateSpace.Length);
            // There are nine stored transitions: the six of the LTS plus the three self-loops of
            // the dead ends.
            Assert.Equal(9, cut.indexedPtr.Count);
        }
    }
}
