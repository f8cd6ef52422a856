using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Analysis;

namespace AMSR
{
    public partial class Model
    {
        /// <summary>
        /// Builds the state space breadth-first from term. A rule fires where its left side is a
        /// submultiset of the state, at its interval times the mass-action factor; a new state is
        /// taken only while there are fewer than state_space_limit.
        /// </summary>
        public LabelledTransitionSystem toLTS()
        {
            Set<multiset> S = SetModule.singleton(termState);
            Queue<multiset> queue = new Queue<multiset>();
            queue.Enqueue(termState);
            ab_LTS_transition_relation tr = new ab_LTS_transition_relation();
            while (queue.Count > 0)
            {
                multiset s = queue.Dequeue();
                foreach (int r in new MdpSetOperations.ModelIndexSequence(this, 0, 0, 0))
                {
                    ab_rw_rule rule = ruleArray[r];
                    if (!multiset.submultiset(rule.Left, s))
                        continue;
                    multiset t = new multiset(s.elements.Length);
                    double h = 1;
                    foreach (int i in new MdpSetOperations.MultisetIndexSequence(s, 0, 0, 0))
                    {
                        t.elements[i] = s.elements[i] - rule.Left.elements[i] + rule.Right.elements[i];
                        h = h * binomial(s.elements[i], rule.Left.elements[i]);
                    }
                    if (!SeqModule.exists<multiset>(new MdpSetOperations.MultisetEqualityFilter(t), S))
                    {
                        if (S.Count >= state_space_limit)
                            continue;
                        S = S.Add(t);
                        queue.Enqueue(t);
                    }
                    tr.Add(s, r, new interval(rule.Rate.low * h, rule.Rate.up * h), t);
                }
            }
            multiset max = SetModule.fold<multiset, multiset>(new MdpSetOperations.MaxStateMerger(termState.size),
                new multiset((int[])termState.elements.Clone()), S);
            return new LabelledTransitionSystem(S, termState, ruleArray, tr, max);
        }

        /// <summary>C(n, k) through MyMath.LogGamma.</summary>
        internal static double binomial(int n, int k)
        {
            return System.Math.Round(System.Math.Exp(MyMath.LogGamma(n + 1) - MyMath.LogGamma(k + 1) - MyMath.LogGamma(n - k + 1)));
        }

        /// <summary>
        /// The interval Markov chain: each successor t of s other than s itself gets R / E, R the
        /// rate to t and E the sum of those rates; a state with no such successor keeps itself
        /// with [1,1].
        /// </summary>
        public ab_markov_chain toIMC(LabelledTransitionSystem lts)
        {
            ab_MC_transition_relation tr = new ab_MC_transition_relation();
            foreach (multiset s in lts.S)
            {
                Set<multiset> next = lts.getNext(s).Remove(s);
                if (next.Count == 0)
                {
                    tr.Transitions = tr.Transitions.Add(new Tuple<multiset, interval, multiset>(s, new interval(1d, 1d), s));
                    continue;
                }
                multiset[] targets = SetModule.to_array(next);
                interval[] rates = System.Array.ConvertAll(targets, t => lts.getRate(s, t));
                interval E = new interval(0d, 0d);
                foreach (interval R in rates)
                    E = interval.add(E, R);
                for (int i = 0; i < targets.Length; i++)
                    tr.Transitions = tr.Transitions.Add(new Tuple<multiset, interval, multiset>(s, new interval(rates[i].low / E.up, rates[i].up / E.low), targets[i]));
            }
            int max = 0;
            foreach (int count in lts.maximum_values_state.elements)
                max = System.Math.Max(max, count);
            ab_markov_chain chain = new ab_markov_chain { S = lts.S, initialMultiset = lts.InitialState, ruleArray = lts.rules, transitionRelation = tr,
                stateSpace = SetModule.to_array(lts.S), maximum_values_state = max };
            chain.updateIndexedStateSpace();
            return chain;
        }

        /// <summary>
        /// Tightens each interval against the other transitions of its state: [l,u] becomes
        /// [max(l, 1 - U), min(u, 1 - L)], L and U the sums of the others' lower and upper bounds.
        /// </summary>
        public static ab_markov_chain cutIMC(ab_markov_chain input)
        {
            ab_MC_transition_relation tr = new ab_MC_transition_relation();
            foreach (Tuple<int, interval, int> x in input.indexedPtr)
            {
                Set<Tuple<int, interval, int>> others = SetModule.filter(new MdpSetOperations.TupleDifferenceFilter(x), input.get_i_transitions_from(x.Item1));
                double L = SetModule.fold(new MdpSetOperations.IntervalLowerFold(), 0d, others);
                double U = SetModule.fold(new MdpSetOperations.IntervalUpperFold(), 0d, others);
                interval cut = new interval(System.Math.Max(x.Item2.low, 1 - U), System.Math.Min(x.Item2.up, 1 - L));
                tr.Transitions = tr.Transitions.Add(new Tuple<multiset, interval, multiset>(input.stateSpace[x.Item1], cut, input.stateSpace[x.Item3]));
            }
            ab_markov_chain chain = new ab_markov_chain { S = input.S, initialMultiset = input.initialMultiset, ruleArray = input.ruleArray, transitionRelation = tr,
                stateSpace = input.stateSpace, maximum_values_state = input.maximum_values_state };
            chain.updateIndexedStateSpace();
            return chain;
        }
    }
}
