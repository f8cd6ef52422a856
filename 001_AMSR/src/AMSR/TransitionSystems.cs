/*
 * Defines the state-space structures. An abstract Markov chain holds transitions as multiset,
 * interval and multiset triples. A labelled transition system holds transitions that also carry an
 * integer. Each has a transition-relation holder, and the file also has plain rule and transition
 * records. Relations are immutable F# sets, so every change builds a new set and assigns it back
 * to the field. Queries filter these sets with matcher objects from MdpSetOperations, then map the
 * kept tuples to targets or fold their intervals into a sum that starts from interval(0, 0). The
 * chain also keeps indexedPtr, an integer-indexed copy of its transitions that
 * updateIndexedStateSpace rebuilds and the get_i_ methods read.
 */
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Analysis;

namespace AMSR
{
    [System.Serializable]
    public class ab_markov_chain
    {
        public Set<multiset> S;
        internal multiset initialMultiset;
        internal ab_rw_rule[] ruleArray;
        internal ab_MC_transition_relation transitionRelation;
        /// <summary>
        /// Integer-indexed form of transitionRelation that every get_i_ query reads; it must be
        /// rebuilt with updateIndexedStateSpace after transitionRelation changes, or those queries
        /// see the old transitions.
        /// </summary>
        public Set<Tuple<int, interval, int>> indexedPtr;
        /// <summary>
        /// index returns a state's position in this array.
        /// </summary>
        internal multiset[] stateSpace;
        public int maximum_values_state;

        public multiset InitialState { get { return initialMultiset; } }

        public ab_rw_rule[] rules { get { return ruleArray; } }

        internal ab_MC_transition_relation TransitionRelation { get { return transitionRelation; } }

        public multiset[] indexedStateSpace { get { return stateSpace; } }

        public ab_MC_transition_relation getPtr()
        {
            return transitionRelation;
        }

        internal void updateIndexedStateSpace()
        {
            // Maps every source, rate and target triple through a mapper built from this chain
            // into an int, interval and int triple; distinct triples that map to the same values
            // become one entry of the new set.
            indexedPtr = SetModule.map<Tuple<multiset, interval, multiset>, Tuple<int, interval, int>>(
                MdpSetOperations.CreateStateIndexMapper<interval>(this), transitionRelation.Transitions);
        }

        public int index(multiset s)
        {
            // F# findIndex throws KeyNotFoundException rather than returning -1 when no element of
            // stateSpace matches s.
            return ArrayModule.findIndex<multiset>(new MdpSetOperations.MultisetEqualityFilterD(s), stateSpace);
        }

        public Set<Tuple<int, interval, int>> get_i_transitions_from(int s1)
        {
            // Keeps the indexed transitions accepted by a filter built from s1; when none match
            // the result is an empty set.
            return SetModule.filter<Tuple<int, interval, int>>(new MdpSetOperations.FirstItemEqualsFilterB(s1), indexedPtr);
        }

        public Set<Tuple<int, interval, int>> get_i_transitions(int s1, int s2)
        {
            // The filter is built from both s1 and s2, so only transitions accepted for that pair
            // are kept.
            return SetModule.filter<Tuple<int, interval, int>>(new MdpSetOperations.FirstAndThirdMatcher(s1, s2), indexedPtr);
        }

        public Set<int> get_i_Next(int s1)
        {
            // Filters with a matcher built from s1, then maps each kept triple to an int; because
            // the result is a set, several transitions to the same target give a single entry.
            return SetModule.map<Tuple<int, interval, int>, int>(new MdpSetOperations.ThirdItemSelector(),
                SetModule.filter<Tuple<int, interval, int>>(new MdpSetOperations.FirstItemEqualsFilter(s1), indexedPtr));
        }

        /// <summary>
        /// One edge per transition, labelled with its interval as fractions.
        /// </summary>
        public Microsoft.Glee.Drawing.Graph ToGLEEGraph()
        {
            Microsoft.Glee.Drawing.Graph graph = new Microsoft.Glee.Drawing.Graph();
            foreach (Tuple<multiset, interval, multiset> t in transitionRelation.Transitions)
                graph.AddEdge(t.Item1.ToString(), t.Item2.ToFractionString(), t.Item3.ToString());
            return graph;
        }
    }

    [System.Serializable]
    public class ab_MC_transition_relation
    {
        public Set<Tuple<multiset, interval, multiset>> Transitions;

        public ab_MC_transition_relation()
        {
            // Starts with no transitions; callers replace the whole set in this public field.
            Transitions = SetModule.empty<Tuple<multiset, interval, multiset>>();
        }

        public Set<Tuple<multiset, interval, multiset>> getTransitionsFrom(multiset s1)
        {
            return SetModule.filter<Tuple<multiset, interval, multiset>>(new MdpSetOperations.FirstItemMultisetMatcher2(s1), Transitions);
        }

        public Set<multiset> getNext(multiset s1)
        {
            // Filtering comes before mapping, so only transitions accepted for s1 contribute
            // targets, and repeated targets collapse into one set entry.
            return SetModule.map<Tuple<multiset, interval, multiset>, multiset>(new MdpSetOperations.ThirdItemSelectorB(),
                SetModule.filter<Tuple<multiset, interval, multiset>>(new MdpSetOperations.FirstMultisetMatcherB(s1), Transitions));
        }
    }

    [System.Serializable]
    public class LabelledTransitionSystem
    {
        public Set<multiset> S;
        internal multiset initialState;
        internal ab_rw_rule[] ruleArray;
        internal ab_LTS_transition_relation transitionRelation;
        /// <summary>
        /// Exposed as maximum_values_state, a multiset here, whereas ab_markov_chain keeps an int
        /// under that name.
        /// </summary>
        internal multiset maxValuesState;

        public LabelledTransitionSystem(Set<multiset> S, multiset s0, ab_rw_rule[] rules, ab_LTS_transition_relation tr, multiset max)
        {
            this.S = S;
            initialState = s0;
            ruleArray = rules;
            transitionRelation = tr;
            maxValuesState = max;
        }

        public multiset InitialState { get { return initialState; } }

        public ab_rw_rule[] rules { get { return ruleArray; } }

        public ab_LTS_transition_relation TransitionRelation { get { return transitionRelation; } }

        public multiset maximum_values_state { get { return maxValuesState; } }

        public Set<Tuple<multiset, int, interval, multiset>> getTransitions(multiset s1, multiset s2)
        {
            return SetModule.filter<Tuple<multiset, int, interval, multiset>>(new MdpSetOperations.MultisetPairMatcherC(s1, s2), transitionRelation.Transitions);
        }

        public Set<Tuple<multiset, int, interval, multiset>> getTransitionsFrom(multiset s1)
        {
            return SetModule.filter<Tuple<multiset, int, interval, multiset>>(new MdpSetOperations.FirstMultisetMatcherF(s1), transitionRelation.Transitions);
        }

        public Set<multiset> getNext(multiset s1)
        {
            return SetModule.map<Tuple<multiset, int, interval, multiset>, multiset>(new MdpSetOperations.FourthItemSelectorB(),
                SetModule.filter<Tuple<multiset, int, interval, multiset>>(new MdpSetOperations.FirstMultisetMatcherE(s1), transitionRelation.Transitions));
        }

        public interval getRate(multiset s1, multiset s2)
        {
            // Folds the intervals of the transitions accepted for s1 and s2 with RateSumFold,
            // starting from interval(0, 0), so a pair with no transitions gets the zero interval.
            return SetModule.fold<interval, Tuple<multiset, int, interval, multiset>>(new MdpSetOperations.RateSumFold(), new interval(0d, 0d),
                SetModule.filter<Tuple<multiset, int, interval, multiset>>(new MdpSetOperations.MultisetPairMatcherB(s1, s2), transitionRelation.Transitions));
        }

        public interval getExitRate(multiset s1)
        {
            // The same fold with ExitRateSumFold runs over the transitions accepted for s1; a
            // state with no matching transitions gets interval(0, 0).
            return SetModule.fold<interval, Tuple<multiset, int, interval, multiset>>(new MdpSetOperations.ExitRateSumFold(), new interval(0d, 0d),
                SetModule.filter<Tuple<multiset, int, interval, multiset>>(new MdpSetOperations.FirstMultisetMatcherD(s1), transitionRelation.Transitions));
        }
    }

    [System.Serializable]
    public class ab_LTS_transition_relation
    {
        public Set<Tuple<multiset, int, interval, multiset>> Transitions;
        /// <summary>
        /// tr_array starts empty and Add never touches it, so it does not follow Transitions.
        /// </summary>
        public Tuple<multiset, int, interval, multiset>[] tr_array;

        public ab_LTS_transition_relation()
        {
            Transitions = SetModule.empty<Tuple<multiset, int, interval, multiset>>();
            tr_array = new Tuple<multiset, int, interval, multiset>[0];
        }

        public void Add(multiset s1, int n, interval b, multiset s2)
        {
            // Set.Add returns a new set; adding a tuple that compares equal to one already present
            // leaves the relation unchanged.
            Transitions = Transitions.Add(new Tuple<multiset, int, interval, multiset>(s1, n, b, s2));
        }

        public Set<Tuple<multiset, int, interval, multiset>> getTransitions(multiset s1, multiset s2)
        {
            return SetModule.filter<Tuple<multiset, int, interval, multiset>>(new MdpSetOperations.MultisetPairMatcherE(s1, s2), Transitions);
        }

        public Set<Tuple<multiset, int, interval, multiset>> getTransitionsFrom(multiset s1)
        {
            return SetModule.filter<Tuple<multiset, int, interval, multiset>>(new MdpSetOperations.FirstItemMultisetMatcherB(s1), Transitions);
        }

        public Set<multiset> getNext(multiset s1)
        {
            return SetModule.map<Tuple<multiset, int, interval, multiset>, multiset>(new MdpSetOperations.FourthItemExtractorB(),
                SetModule.filter<Tuple<multiset, int, interval, multiset>>(new MdpSetOperations.FirstMultisetMatcherH(s1), Transitions));
        }

        public interval getRate(multiset s1, multiset s2)
        {
            // Works like LabelledTransitionSystem.getRate but uses RelationRateSumFold; with no
            // matching transitions the sum stays interval(0, 0).
            return SetModule.fold<interval, Tuple<multiset, int, interval, multiset>>(new MdpSetOperations.RelationRateSumFold(), new interval(0d, 0d),
                SetModule.filter<Tuple<multiset, int, interval, multiset>>(new MdpSetOperations.MultisetPairMatcherD(s1, s2), Transitions));
        }

        public interval getExitRate(multiset s1)
        {
            // Sums the intervals of the transitions accepted for s1 with RelationExitRateSumFold;
            // if none are accepted, interval(0, 0) is returned.
            return SetModule.fold<interval, Tuple<multiset, int, interval, multiset>>(new MdpSetOperations.RelationExitRateSumFold(), new interval(0d, 0d),
                SetModule.filter<Tuple<multiset, int, interval, multiset>>(new MdpSetOperations.FirstMultisetMatcherG(s1), Transitions));
        }
    }

    [System.Serializable]
    public class ab_LTS_transition
    {
        internal state sourceState;
        internal state targetState;
        internal int labelIndex;
        internal interval rate;

        /// <summary>
        /// The label index is the second argument and the rate the third, the same order as the
        /// relation tuples, with state objects in place of multisets.
        /// </summary>
        public ab_LTS_transition(state s1, int n, interval b, state s2)
        {
            sourceState = s1;
            targetState = s2;
            labelIndex = n;
            rate = b;
        }

        public state Source { get { return sourceState; } }
        public state Target { get { return targetState; } }
        public int LabelIndex { get { return labelIndex; } }
        public interval Rate { get { return rate; } }
    }

    [System.Serializable]
    public class transition
    {
        internal state source;
        internal state target;
        internal double rateValue;

        /// <summary>
        /// Holds a single double rate between two state objects, where the relations above use
        /// intervals between multisets.
        /// </summary>
        public transition(state s, state e, double rate)
        {
            source = s;
            target = e;
            rateValue = rate;
        }

        public state Source { get { return source; } }
        public state Target { get { return target; } }
        public double rate { get { return rateValue; } }
    }

    [System.Serializable]
    public class ab_rw_rule
    {
        internal multiset leftSide;
        internal multiset rightSide;
        internal interval rate;

        /// <summary>
        /// The rate interval is the middle argument, matching the left, rate, right order that
        /// ToString prints.
        /// </summary>
        public ab_rw_rule(multiset l, interval ki, multiset r)
        {
            leftSide = l;
            rightSide = r;
            rate = ki;
        }

        public multiset Left { get { return leftSide; } }
        public multiset Right { get { return rightSide; } }
        public interval Rate { get { return rate; } }

        public override string ToString()
        {
            // Prints as "( L ) , rate , ( R )", using each multiset's own ToString.
            return "( " + leftSide.ToString() + " ) , " + rate.ToString() + " , " + "( " + rightSide.ToString() + " )";
        }

        public string ToString(SymbolTable<string> symbols)
        {
            // Uses the same layout, but the multisets are printed through the symbol table.
            return "( " + leftSide.ToString(symbols) + " ) , " + rate.ToString() + " , " + "( " + rightSide.ToString(symbols) + " )";
        }
    }

    [System.Serializable]
    public class rw_rule
    {
        internal multiset leftSide;
        internal multiset rightSide;
        /// <summary>
        /// Unlike ab_rw_rule, the rate here is a single double rather than an interval.
        /// </summary>
        internal double rateValue;

        public rw_rule(multiset l, double k, multiset r)
        {
            leftSide = l;
            rightSide = r;
            rateValue = k;
        }

        public multiset Left { get { return leftSide; } }
        public multiset Right { get { return rightSide; } }
        public double Rate { get { return rateValue; } }
    }
}
