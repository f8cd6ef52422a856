/*
 * Turns an interval chain into a Markov decision process and prints that process as a PRISM model.
 * AB_MC2MDP walks the chain's state indices and gives each state one nondeterministic choice for
 * every set of alternatives that MdpSetOperations.EnumerateCombinations yields from the state's
 * outgoing intervals. ToPrismModel then writes one PRISM variable per symbol and one command per
 * choice. The same state index serves as the key in S, as the source of a transition and as the
 * alternatives' TargetIndex, and ToPrismModel reads both through one array built from multisetsS.
 */
using System.Globalization;
using System.Text;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Analysis;

namespace AMSR
{
    public partial class MarkovDecisionProcess
    {
        /// <summary>
        /// One transition for each extreme distribution that the intervals leaving a state allow;
        /// the states are the chain's indices.
        /// </summary>
        public static MarkovDecisionProcess AB_MC2MDP(ab_markov_chain input)
        {
            Set<mdp_transition> transitions = SetModule.empty<mdp_transition>();
            Set<int> S = SetModule.empty<int>();
            foreach (int i in new MdpSetOperations.ChainStateIndexSequence(input, 0, 0, 0))
            {
                S = S.Add(i);
                Set<Tuple<int, interval, int>> l = input.get_i_transitions_from(i);
                // The enumeration is seeded with the state's interval set, 0.0, an empty
                // alternative set and the interval count, and each set it returns becomes one
                // choice of state i with an empty label.
                foreach (Set<mdp_alternative> d in MdpSetOperations.EnumerateCombinations(l, 0.0, SetModule.empty<mdp_alternative>(), l.Count))
                    transitions = transitions.Add(new mdp_transition("", i, d));
            }
            // Only the choices and index set are new; the multisets, initial multiset and
            // per-state maximum come straight from the chain.
            return new MarkovDecisionProcess(transitions, S, input.S, input.initialMultiset, input.maximum_values_state);
        }

        /// <summary>
        /// The process in the PRISM language: one variable per species and one command per
        /// transition, its guard the source state and its updates the alternatives.
        /// </summary>
        public string ToPrismModel(SymbolTable<string> symbols)
        {
            // ToPrismModel assumes that the array order of multisetsS matches the state indices,
            // because k and alt.TargetIndex are both used to index it.
            multiset[] states = SetModule.to_array(multisetsS);
            // There is one PRISM variable per position of the initial state, and position i is
            // named by symbol i.
            string[] names = new string[InitialState.size];
            for (int i = 0; i < names.Length; i++)
                names[i] = symbols.get(i).Value;
            StringBuilder sb = new StringBuilder("mdp\n\nmodule AMSR\n");
            for (int i = 0; i < names.Length; i++)
                sb.Append("  " + names[i] + " : [0.." + MdpSetOperations.MaxCountAtIndex(this, i) + "] init " + InitialState.elements[i] + ";\n");
            sb.Append("\n");
            foreach (int k in S)
            {
                foreach (mdp_transition tr in SetModule.filter(new MdpSetOperations.TransitionSourceEquals(k), transitions))
                {
                    StringBuilder updates = new StringBuilder();
                    foreach (mdp_alternative alt in tr.alternatives)
                    {
                        multiset t = states[alt.TargetIndex];
                        // The "R" format with the invariant culture writes a probability that
                        // parses back to the same double and always uses '.', so PRISM reads it
                        // whatever the machine's locale. Alternatives after the first are joined
                        // with " + ".
                        updates.Append((updates.Length > 0 ? " + " : "") + alt.prob.ToString("R", CultureInfo.InvariantCulture) + ":");
                        for (int i = 0; i < names.Length; i++)
                            updates.Append((i > 0 ? "&" : "") + "(" + names[i] + "'=" + t.elements[i] + ")");
                    }
                    // Each command has an unnamed action "[]", its guard is the source multiset
                    // from ToPRISMString2 and its updates are the alternatives built above.
                    sb.Append("  []" + states[k].ToPRISMString2(names) + "-> " + updates + ";\n");
                }
            }
            return sb.Append("endmodule\n").ToString();
        }
    }
}
