/*
 * Holds a Markov decision process as F# sets of transitions. Each transition pairs a source state
 * index with a set of probability and target alternatives. The process also keeps its multiset
 * states, its initial multiset and a maximum-values figure. An instance is built empty, assembled
 * from given parts, or converted from an ab_markov_chain through AB_MC2MDP. In that conversion
 * only the transitions and integer states come from the converted result, and the other fields
 * come straight from the chain. F# sets order and deduplicate their elements through IComparable,
 * so the CompareTo methods below decide which transitions and alternatives count as the same.
 */
using System;
using System.Text;
using Microsoft.FSharp.Collections;

namespace AMSR
{
    [Serializable]
    public partial class MarkovDecisionProcess
    {
        public Set<mdp_transition> transitions;
        public Set<int> S;
        public Set<multiset> multisetsS;
        public multiset InitialState;
        public int maximum_values_state;

        public MarkovDecisionProcess()
        {
            // Empty sets, a multiset built with 0 and -1 for maximum_values_state mark a process
            // with nothing in it yet.
            transitions = SetModule.empty<mdp_transition>(); S = SetModule.empty<int>(); multisetsS = SetModule.empty<multiset>(); InitialState = new multiset(0); maximum_values_state = -1;
        }

        public MarkovDecisionProcess(ab_markov_chain input)
        {
            // Only transitions and S are taken from the converted process; the multiset states,
            // initial multiset and maximum are read from input directly.
            var mdp = AB_MC2MDP(input);
            transitions = mdp.transitions; S = mdp.S; multisetsS = input.S; InitialState = input.initialMultiset; maximum_values_state = input.maximum_values_state;
        }

        public MarkovDecisionProcess(Set<mdp_transition> transitions, Set<int> S, Set<multiset> msS, multiset s0, int max)
        {
            this.transitions = transitions; this.S = S; multisetsS = msS; InitialState = s0; maximum_values_state = max;
        }

        public void remove(mdp_transition t)
        {
            // F# sets are immutable, so Remove returns a new set that must be stored back; a
            // transition that is not present leaves the set as it was. Matching goes through
            // CompareTo, so a transition with another label but the same source and alternatives
            // is removed as well.
            this.transitions = this.transitions.Remove(t);
        }

        internal string ToPRISMInitial(SymbolTable<string> symbols)
        {
            var s = this.InitialState;
            StringBuilder sb = new StringBuilder();
            // Each position i is written as the symbol at i, '=', the value at i and a comma; e.g.
            // symbols a and b with values 3 and 0 give "a=3,b=0," before trimming.
            for (int i = 0; i < s.elements.Length; i++)
            {
                sb.Append(symbols.get(i).Value.ToString() + "=" + s.elements[i].ToString() + ",");
            }
            // Drops the trailing comma; with no elements nothing was appended, so the result is
            // the empty string.
            if (s.elements.Length > 0)
            {
                sb.Remove(sb.Length - 1, 1);
            }
            return sb.Append("").ToString();
        }
    }

    [Serializable]
    public class mdp_transition : IComparable
    {
        internal string labelText;
        internal int stateIndex;
        internal Set<mdp_alternative> alternativeSet;

        public mdp_transition(string l, int s, Set<mdp_alternative> a)
        {
            labelText = l;
            stateIndex = s;
            alternativeSet = a;
        }

        public string label { get { return labelText; } }
        public int SourceState { get { return stateIndex; } }
        public Set<mdp_alternative> alternatives { get { return alternativeSet; } }

        /// <summary>
        /// The label plays no part in equality. Two transitions with the same source and
        /// alternatives are equal whatever their labels.
        /// </summary>
        public override bool Equals(object y)
        {
            var p2 = y as mdp_transition;
            return p2 != null && this.SourceState == p2.SourceState && object.Equals(this.alternatives, p2.alternatives);
        }

        public override int GetHashCode()
        {
            // Hashes on the source alone, which agrees with Equals because equal transitions
            // always share a source.
            return stateIndex;
        }

        int IComparable.CompareTo(object y)
        {
            var p2 = y as mdp_transition;
            if (p2 == null)
                return -1;
            // Gives 0 when source and alternatives match and 1 for any other transition; null or a
            // non-transition gives -1.
            return (this.SourceState == p2.SourceState && object.Equals(this.alternatives, p2.alternatives)) ? 0 : 1;
        }
    }

    [Serializable]
    public class mdp_alternative : IComparable
    {
        internal double probabilityValue;
        internal int stateIndex;

        public mdp_alternative(double p, int s)
        {
            probabilityValue = p;
            stateIndex = s;
        }

        public double prob { get { return probabilityValue; } }
        public int TargetIndex { get { return stateIndex; } }

        public override bool Equals(object y)
        {
            var p2 = y as mdp_alternative;
            // Probabilities count as equal when they differ by at most MdpSetOperations.Epsilon,
            // so two alternatives to the same target whose probabilities differ only by rounding
            // match.
            return p2 != null && (Math.Abs(this.prob - p2.prob) <= Analysis.MdpSetOperations.Epsilon) && this.TargetIndex == p2.TargetIndex;
        }

        public override int GetHashCode()
        {
            // Only the target: probabilities within 1e-11 are equal, so they can't be hashed.
            return stateIndex;
        }

        int IComparable.CompareTo(object y)
        {
            var p2 = y as mdp_alternative;
            if (p2 == null)
                return -1;
            // Uses the same test as Equals: 0 when the probability is within Epsilon and the
            // target matches, 1 otherwise, and -1 for null.
            return (Math.Abs(this.prob - p2.prob) <= Analysis.MdpSetOperations.Epsilon && this.TargetIndex == p2.TargetIndex) ? 0 : 1;
        }
    }
}
