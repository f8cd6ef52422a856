/*
 * Holds the small function objects, folds and index sequences that the analysis code uses to query
 * Markov chains and Markov decision processes built from multiset states. Matchers capture a
 * state, an index or an array at construction and, on each Invoke, compare a multiset, a
 * transition or a transition tuple against it. State equality is always F# generic equality. Folds
 * sum interval bounds, interval pairs, alternative counts or integers, or keep a maximum or a
 * running boolean. The integer sequences yield 0 through length minus one over a multiset, a rule
 * array, a state set or a tuple array. EnumerateCombinations, MaxCountAtIndex and
 * CreateStateIndexMapper tie these pieces together over whole sets, and the function objects keep
 * their captured values in public fields that they read each time they run.
 */
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Analysis
{
  static partial class MdpSetOperations
  {
    /// <summary>
    /// Has no initializer, so it starts at 0 until some code assigns it.
    /// </summary>
    internal static int DefaultCount;
    /// <summary>
    /// Returns a function that rewrites a (source multiset, value, target multiset) triple as
    /// (source index, value, target index), where each index is the position of that multiset in
    /// x.stateSpace. The middle value passes through untouched, which is why TValue is generic. The
    /// chain is captured by reference, so the lookup uses whatever stateSpace holds when the
    /// function is invoked, not when it was created.
    /// </summary>
    internal static FastFunc<Tuple<AMSR.multiset, TValue, AMSR.multiset>, Tuple<int, TValue, int>> CreateStateIndexMapper<TValue>(AMSR.ab_markov_chain x)
    {
      return new StateIndexMapper<TValue>(x);
    }

    /// <summary>
    /// Builds the set of alternative sets reachable from partial_res by adding items from l. With l
    /// empty, it succeeds only if partial_res already has exactly sel members. Otherwise the work
    /// is handed to AlternativeCombinationSequence over an array copy of l. acc is passed through
    /// unchanged as that sequence's accumulator.
    /// </summary>
    internal static Set<Set<AMSR.mdp_alternative>> EnumerateCombinations(Set<Tuple<int, AMSR.interval, int>> l, double acc, Set<AMSR.mdp_alternative> partial_res, int sel)
    {
      Set<Set<AMSR.mdp_alternative>> result;
      // Base case: nothing left to choose from, so partial_res is either a finished selection or a
      // dead end.
      if (l.Count == 0)
      {
        // For example, with sel 2, a partial_res of two alternatives yields a one-element set
        // containing it, while one of one or three alternatives yields the empty set, so that
        // branch adds nothing to a caller's union.
        if (partial_res.Count == sel)
        {
          result = SetModule.singleton(partial_res);
        }
        else
        {
          // An empty result rather than an exception, so callers that union many branches simply
          // lose this one.
          result = SetModule.empty<Set<AMSR.mdp_alternative>>();
        }
      }
      else
      {
        // The sequence works by position, so the set is turned into an array in the set's own
        // sorted order; index 0 is where the walk starts.
        Tuple<int, AMSR.interval, int>[] l_array = SetModule.to_array(l);
        // Starts the sequence at index 0 with no inner enumerator, pc 0 and no current value,
        // which is its fresh state, and merges every set of sets it yields into one set, so
        // duplicate selections from different branches appear once.
        result = SetModule.unionMany(new AlternativeCombinationSequence(acc, partial_res, sel, l_array, 0, null, 0, null));
      }

      return result;
    }

    /// <summary>
    /// Finds the largest count at position i over all multisets in x.multisetsS by folding from 0
    /// with MaxCountAtIndexFold. An empty multisetsS gives 0, and since the seed is 0 the result is
    /// never negative even if every count at i is below zero. Each multiset must have an element at
    /// index i or the fold throws.
    /// </summary>
    internal static int MaxCountAtIndex(AMSR.MarkovDecisionProcess x, int i)
    {
      return SetModule.fold<int, AMSR.multiset>(new MaxCountAtIndexFold(i), 0, x.multisetsS);
    }

    /// <summary>
    /// Holds the same double value as Math.PI; static readonly, so it is set once when the class is
    /// initialized and cannot be reassigned.
    /// </summary>
    internal static readonly double Pi = 3.1415926535897931;

    /// <summary>
    /// Holds the same double value as Math.E; like Pi, fixed once the class is initialized.
    /// </summary>
    internal static readonly double E = 2.7182818284590451;

    /// <summary>
    /// LanczosCoefficients holds 11 values, so every index from 0 through this count is a valid
    /// position in that array.
    /// </summary>
    internal static readonly int LanczosTermCount = 10;

    internal static readonly double GammaShift = 10.900511;

    /// <summary>
    /// readonly only stops the field from being pointed at another array; the elements themselves
    /// can still be overwritten, and any such write would be seen by every reader of this shared
    /// static array.
    /// </summary>
    internal static readonly double[] LanczosCoefficients = new double[]
      {2.4857408913875355E-05, 1.0514237858172197, -3.4568709722201625, 4.512277094668948, -2.9828522532357664, 1.056397115771267, -0.19542877319164587, 0.01709705434044412, -0.0005719261174043057, 4.633994733599057E-06, -2.7199490848860772E-09
      };

    /// <summary>
    /// Tests whether a transition's stateIndex equals the entry at position stateIndex of the
    /// captured indexedStates array. The array reference is stored rather than copied, so later
    /// writes to that array change what this matcher accepts.
    /// </summary>
    internal class TransitionSourceMatcher : FastFunc<AMSR.mdp_transition, bool>
    {
      internal TransitionSourceMatcher(int[] indexedStates, int stateIndex)
      {
        this.indexedStates = indexedStates;
        this.stateIndex = stateIndex;
      }

      public override bool Invoke(AMSR.mdp_transition tr)
      {
        // The array lookup happens on every call; if stateIndex is outside indexedStates the call
        // throws IndexOutOfRangeException instead of returning false.
        return tr.stateIndex == indexedStates[stateIndex];
      }

      public int[] indexedStates;

      public int stateIndex;
    }

    /// <summary>
    /// Predicate that accepts a multiset equal to the one captured at construction, using F#
    /// generic equality so it agrees with every other state comparison here.
    /// </summary>
    [System.Serializable]
    internal class ExactMultisetMatcher : FastFunc<AMSR.multiset, bool>
    {
      internal ExactMultisetMatcher(AMSR.multiset expected)
      {
        this.expected = expected;
      }

      public override bool Invoke(AMSR.multiset el)
      {
        return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(el, expected);
      }

      public AMSR.multiset expected;
    }

    /// <summary>
    /// Predicate over four-item transition tuples that looks only at the first item, the source
    /// multiset; the int, the interval and the target multiset are ignored. Filtering a transition
    /// set with it keeps every transition leaving sourceState.
    /// </summary>
    [System.Serializable]
    internal class SourceMultisetMatcher : FastFunc<Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset>, bool>
    {
      internal SourceMultisetMatcher(AMSR.multiset sourceState)
      {
        this.sourceState = sourceState;
      }

      public override bool Invoke(Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset> tuple)
      {
        return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(tuple.Item1, sourceState);
      }

      public AMSR.multiset sourceState;
    }

    /// <summary>
    /// Maps a property to the set of indices of the chain states that satisfy it. It filters
    /// input.S with PropertyValueFilter, then turns each surviving multiset into its position in
    /// indexedStateSpace with StateIndexFinder.
    /// </summary>
    internal class PropertySatisfyingStates : FastFunc<AMSR.property, Set<int>>
    {
      internal PropertySatisfyingStates(AMSR.ab_markov_chain input, AMSR.multiset[] indexedStateSpace)
      {
        this.input = input;
        this.indexedStateSpace = indexedStateSpace;
      }

      /// <summary>
      /// A new PropertyRelationTest is built per call from p, so each property gets its own
      /// comparison against its own threshold.
      /// </summary>
      public override Set<int> Invoke(AMSR.property p)
      {
        FastFunc<int, bool> predicate = new PropertyRelationTest(p);
        // Filtering runs before mapping, so only satisfying states are looked up. For example,
        // with property id 0, relation GreaterOrEqual and value 2, states whose element 0 is 1, 2
        // and 3 keep the last two, and the result is the set of their two positions. Because the
        // result is a set, states mapping to the same position collapse, and a satisfying state
        // absent from indexedStateSpace makes findIndex throw.
        return SetModule.map(new StateIndexFinder(indexedStateSpace), SetModule.filter(new PropertyValueFilter(p, predicate), input.S));
      }

      public AMSR.ab_markov_chain input;

      public AMSR.multiset[] indexedStateSpace;
    }

    /// <summary>
    /// Applies an integer predicate to one coordinate of a multiset, the one at property.id, so a
    /// property tests a single species count rather than the whole state.
    /// </summary>
    [System.Serializable]
    internal class PropertyValueFilter : FastFunc<AMSR.multiset, bool>
    {
      internal PropertyValueFilter(AMSR.property property, FastFunc<int, bool> predicate)
      {
        this.property = property;
        this.predicate = predicate;
      }

      public override bool Invoke(AMSR.multiset s)
      {
        // property.id must be a valid index into s.elements; otherwise the read throws before the
        // predicate runs.
        return predicate.Invoke(s.elements[property.id]);
      }

      public AMSR.property property;

      public FastFunc<int, bool> predicate;
    }

    /// <summary>
    /// Converts a multiset into its position in the captured indexedStateSpace array. The search
    /// stops at the first equal element, so a duplicated state always maps to its lowest position.
    /// </summary>
    internal class StateIndexFinder : FastFunc<AMSR.multiset, int>
    {
      internal StateIndexFinder(AMSR.multiset[] indexedStateSpace)
      {
        this.indexedStateSpace = indexedStateSpace;
      }

      public override int Invoke(AMSR.multiset s)
      {
        // Array.findIndex throws when no element matches, so every multiset passed here must be
        // present in indexedStateSpace.
        return ArrayModule.findIndex(new MultisetIndexFinder(s), indexedStateSpace);
      }

      public AMSR.multiset[] indexedStateSpace;
    }

    /// <summary>
    /// Equality test used by StateIndexFinder as the search predicate; it is created anew for each
    /// searched multiset.
    /// </summary>
    [System.Serializable]
    internal class MultisetIndexFinder : FastFunc<AMSR.multiset, bool>
    {
      internal MultisetIndexFinder(AMSR.multiset target)
      {
        this.target = target;
      }

      public override bool Invoke(AMSR.multiset el)
      {
        return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(el, target);
      }

      public AMSR.multiset target;
    }

    /// <summary>
    /// Compares a count a against property.value under property.relation, where a is the left
    /// operand. With value 3, great accepts 4 but not 3, GreaterOrEqual and equal accept 3,
    /// LessOrEqual accepts 3 and 2, and less accepts only values below 3.
    /// </summary>
    [System.Serializable]
    internal class PropertyRelationTest : FastFunc<int, bool>
    {
      internal PropertyRelationTest(AMSR.property property)
      {
        this.property = property;
      }

      public override bool Invoke(int a)
      {
        // The relation is read on every call, so the test follows the property object as it is at
        // call time.
        switch (property.relation)
        {
          case AMSR.Relation.great:
            return a > property.value;
          case AMSR.Relation.GreaterOrEqual:
            return a >= property.value;
          case AMSR.Relation.equal:
            return a == property.value;
          case AMSR.Relation.LessOrEqual:
            return a <= property.value;
          case AMSR.Relation.less:
            return a < property.value;
          default:
            // Any relation outside the five handled cases throws through failwith, so an
            // unexpected relation value stops the query instead of quietly matching nothing.
            return Operators.failwith<bool>("");
        }
      }

      public AMSR.property property;
    }

    /// <summary>
    /// Accepts a (source, interval, target) triple only when source and target differ, dropping
    /// self-loops. It takes no state, so one instance can be shared by any number of filters.
    /// </summary>
    [System.Serializable]
    internal class DistinctMultisetPairFilter : FastFunc<Tuple<AMSR.multiset, AMSR.interval, AMSR.multiset>, bool>
    {
      internal DistinctMultisetPairFilter()
      {
      }

      public override bool Invoke(Tuple<AMSR.multiset, AMSR.interval, AMSR.multiset> el)
      {
        return !LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(el.Item1, el.Item3);
      }
    }

    /// <summary>
    /// Fold step that adds the lower bound of each triple's interval to a running total. Starting
    /// from 0.0 over intervals [0.1, 0.4] and [0.2, 0.5], the total goes 0.0, 0.1, 0.3; the upper
    /// bounds are never read.
    /// </summary>
    [System.Serializable]
    internal class IntervalLowerSum : OptimizedClosures.FastFunc2<double, Tuple<AMSR.multiset, AMSR.interval, AMSR.multiset>, double>
    {
      internal IntervalLowerSum()
      {
      }

      public override double Invoke(double acc, Tuple<AMSR.multiset, AMSR.interval, AMSR.multiset> el)
      {
        return acc + el.Item2.lowerBound;
      }
    }

    /// <summary>
    /// Keeps the (source, interval, target) triples whose source is firstState, so filtering with
    /// it selects the outgoing edges of that state.
    /// </summary>
    [System.Serializable]
    internal class FirstMultisetMatcher : FastFunc<Tuple<AMSR.multiset, AMSR.interval, AMSR.multiset>, bool>
    {
      internal FirstMultisetMatcher(AMSR.multiset firstState)
      {
        this.firstState = firstState;
      }

      public override bool Invoke(Tuple<AMSR.multiset, AMSR.interval, AMSR.multiset> tuple)
      {
        return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(tuple.Item1, firstState);
      }

      public AMSR.multiset firstState;
    }

    /// <summary>
    /// Accepts a four-item transition tuple only if its first item equals firstState and its fourth
    /// item equals secondState, singling out the transitions between one ordered pair of states.
    /// </summary>
    [System.Serializable]
    internal class MultisetPairMatcher : FastFunc<Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset>, bool>
    {
      internal MultisetPairMatcher(AMSR.multiset firstState, AMSR.multiset secondState)
      {
        this.firstState = firstState;
        this.secondState = secondState;
      }

      public override bool Invoke(Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset> tuple)
      {
        // && short-circuits, so the target is compared only when the source has already matched.
        return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(tuple.Item1, firstState) && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(tuple.Item4, secondState);
      }

      public AMSR.multiset firstState;

      public AMSR.multiset secondState;
    }

    /// <summary>
    /// Fold step that adds intervals bound by bound. From a seed of [0, 0], transitions with rate
    /// intervals [0.1, 0.2] and [0.3, 0.5] give [0.1, 0.2] and then [0.4, 0.7]; the int and both
    /// multisets of each tuple are ignored.
    /// </summary>
    [System.Serializable]
    internal class IntervalSumFold : OptimizedClosures.FastFunc2<AMSR.interval, Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset>, AMSR.interval>
    {
      internal IntervalSumFold()
      {
      }

      public override AMSR.interval Invoke(AMSR.interval acc, Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset> tuple)
      {
        AMSR.interval item = tuple.Item3;
        // A new interval is built each step, so the seed passed to the fold is never modified.
        return new AMSR.interval(acc.lowerBound + item.lowerBound, acc.upperBound + item.upperBound);
      }
    }

    /// <summary>
    /// Selects transition tuples whose first item equals s1, for example to gather every outgoing
    /// transition of s1 before mapping it to targets.
    /// </summary>
    [System.Serializable]
    internal class FirstItemMultisetMatcher : FastFunc<Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset>, bool>
    {
      internal FirstItemMultisetMatcher(AMSR.multiset s1)
      {
        this.s1 = s1;
      }

      public override bool Invoke(Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset> tuple)
      {
        return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(tuple.Item1, s1);
      }

      public AMSR.multiset s1;
    }

    /// <summary>
    /// Projects a transition tuple onto its fourth item, the target multiset; mapping a filtered
    /// transition set with it gives the set of successors, with repeated targets merged.
    /// </summary>
    [System.Serializable]
    internal class FourthItemSelector : FastFunc<Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset>, AMSR.multiset>
    {
      internal FourthItemSelector()
      {
      }

      public override AMSR.multiset Invoke(Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset> tuple)
      {
        return tuple.Item4;
      }
    }

    /// <summary>
    /// Same first-item test as FirstItemMultisetMatcher, held in a separate class; it accepts
    /// tuples leaving s1.
    /// </summary>
    [System.Serializable]
    internal class FirstItemMultisetFilter : FastFunc<Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset>, bool>
    {
      internal FirstItemMultisetFilter(AMSR.multiset s1)
      {
        this.s1 = s1;
      }

      public override bool Invoke(Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset> tuple)
      {
        return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(tuple.Item1, s1);
      }

      public AMSR.multiset s1;
    }

    /// <summary>
    /// Returns the target multiset of a transition tuple, the same projection as
    /// FourthItemSelector.
    /// </summary>
    [System.Serializable]
    internal class FourthItemExtractor : FastFunc<Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset>, AMSR.multiset>
    {
      internal FourthItemExtractor()
      {
      }

      public override AMSR.multiset Invoke(Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset> tuple)
      {
        return tuple.Item4;
      }
    }

    /// <summary>
    /// Accepts a transition tuple when its source equals s1; all other items are ignored.
    /// </summary>
    [System.Serializable]
    internal class FirstItemMultisetEquals : FastFunc<Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset>, bool>
    {
      internal FirstItemMultisetEquals(AMSR.multiset s1)
      {
        this.s1 = s1;
      }

      public override bool Invoke(Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset> tuple)
      {
        return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(tuple.Item1, s1);
      }

      public AMSR.multiset s1;
    }

    /// <summary>
    /// Interval addition fold step: lower bounds add to lower bounds and upper to upper, so an
    /// empty set of transitions leaves the seed unchanged.
    /// </summary>
    [System.Serializable]
    internal class IntervalSumAccumulator : OptimizedClosures.FastFunc2<AMSR.interval, Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset>, AMSR.interval>
    {
      internal IntervalSumAccumulator()
      {
      }

      public override AMSR.interval Invoke(AMSR.interval acc, Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset> tuple)
      {
        AMSR.interval item = tuple.Item3;
        return new AMSR.interval(acc.lowerBound + item.lowerBound, acc.upperBound + item.upperBound);
      }
    }

    /// <summary>
    /// Lazily yields 0 through states.elements.Length minus one, the valid positions of a
    /// multiset's element array. For a three-element array it yields 0, 1, 2; for an empty array it
    /// yields nothing. The length is read when enumeration starts, not when the object is built.
    /// </summary>
    [System.Serializable]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto), System.Runtime.CompilerServices.SpecialName, CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class StateIndexSequence : SequenceExpressionHelpers.GeneratedSequenceBase<int>
    {
      public StateIndexSequence(AMSR.multiset states, int upperBound, int pc, int current)
      {
        this.states = states;
        this.upperBound = upperBound;
        this.pc = pc;
        this.current = current;
      }

      /// <summary>
      /// pc drives a three-step protocol: from 0 it computes the bound, puts the range in next and
      /// returns 2; GeneratedSequenceBase then enumerates next and calls back; pc 2 moves to 3 and
      /// returns 0, meaning done; pc 3 returns 0 again. No values are produced here directly, as
      /// current is always 0.
      /// </summary>
      public override int GenerateNext(ref IEnumerable<int> next)
      {
        switch (this.pc)
        {
          case 2:
            this.upperBound = 0;
            this.pc = 3;
            break;
          case 3:
            break;
          default:
            // With Length 0 the bound becomes -1, and a range from 0 up to -1 with step 1 is
            // empty, so no special case is needed.
            this.upperBound = this.states.elements.Length - 1;
            this.pc = 2;
            next = Operators.OperatorIntrinsics.RangeInt32(0, 1, this.upperBound);
            return 2;
        }

        this.current = 0;
        return 0;
      }

      public override void Close()
      {
        // Sets the finished state directly; since the range enumerator belongs to the base class,
        // there is nothing here to dispose.
        this.pc = 3;
        this.current = 0;
      }

      /// <summary>
      /// false because this sequence holds no enumerator of its own that Close would need to
      /// release.
      /// </summary>
      public override bool CheckClose
      {
        get
        {
          return false;
        }
      }

      [System.Diagnostics.DebuggerNonUserCode]
      public override int LastGenerated
      {
        get
        {
          return this.current;
        }
      }

      /// <summary>
      /// Each new enumeration starts from pc 0, so reusing the sequence re-reads states and its
      /// length rather than replaying an old bound.
      /// </summary>
      [System.Diagnostics.DebuggerNonUserCode]
      public override IEnumerator<int> GetFreshEnumerator()
      {
        return new MdpSetOperations.StateIndexSequence(this.states, 0, 0, 0);
      }

      public AMSR.multiset states;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int upperBound;

      /// <summary>
      /// 0 means not started, 2 means the range has been handed off, 3 means finished.
      /// </summary>
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int pc;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int current;
    }

    /// <summary>
    /// Same index range as StateIndexSequence over states.elements: 0 through Length minus one,
    /// empty when the array is empty.
    /// </summary>
    [System.Serializable]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto), System.Runtime.CompilerServices.SpecialName, CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class ArgStateIndexSequence : SequenceExpressionHelpers.GeneratedSequenceBase<int>
    {
      public ArgStateIndexSequence(AMSR.multiset states, int upperBound, int pc, int current)
      {
        this.states = states;
        this.upperBound = upperBound;
        this.pc = pc;
        this.current = current;
      }

      /// <summary>
      /// Returns 2 with the range once, then 0 on every later call; a pc other than 2 or 3 is
      /// treated as a fresh start.
      /// </summary>
      public override int GenerateNext(ref IEnumerable<int> next)
      {
        switch (this.pc)
        {
          case 2:
            this.upperBound = 0;
            this.pc = 3;
            break;
          case 3:
            break;
          default:
            this.upperBound = this.states.elements.Length - 1;
            this.pc = 2;
            next = Operators.OperatorIntrinsics.RangeInt32(0, 1, this.upperBound);
            return 2;
        }

        this.current = 0;
        return 0;
      }

      public override void Close()
      {
        this.pc = 3;
        this.current = 0;
      }

      public override bool CheckClose
      {
        get
        {
          return false;
        }
      }

      [System.Diagnostics.DebuggerNonUserCode]
      public override int LastGenerated
      {
        get
        {
          return this.current;
        }
      }

      [System.Diagnostics.DebuggerNonUserCode]
      public override IEnumerator<int> GetFreshEnumerator()
      {
        // Restarts from pc 0 with bound and current cleared, so every enumeration recomputes the
        // range from the current states field.
        return new MdpSetOperations.ArgStateIndexSequence(this.states, 0, 0, 0);
      }

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public AMSR.multiset states;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int upperBound;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int pc;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int current;
    }

    /// <summary>
    /// Yields the positions of multiset.elements in order, for code that walks a multiset
    /// coordinate by coordinate.
    /// </summary>
    [System.Serializable]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto), System.Runtime.CompilerServices.SpecialName, CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class MultisetIndexSequence : SequenceExpressionHelpers.GeneratedSequenceBase<int>
    {
      public MultisetIndexSequence(AMSR.multiset multiset, int upperBound, int pc, int current)
      {
        this.multiset = multiset;
        this.upperBound = upperBound;
        this.pc = pc;
        this.current = current;
      }

      public override int GenerateNext(ref IEnumerable<int> next)
      {
        switch (this.pc)
        {
          case 2:
            this.upperBound = 0;
            this.pc = 3;
            break;
          case 3:
            break;
          default:
            // Read at the first step of each enumeration; a null multiset or elements array throws
            // here, not in the constructor.
            this.upperBound = this.multiset.elements.Length - 1;
            this.pc = 2;
            next = Operators.OperatorIntrinsics.RangeInt32(0, 1, this.upperBound);
            return 2;
        }

        this.current = 0;
        return 0;
      }

      public override void Close()
      {
        // Closing jumps straight to the finished state, so a later GenerateNext returns 0 without
        // producing the range again.
        this.pc = 3;
        this.current = 0;
      }

      public override bool CheckClose
      {
        get
        {
          return false;
        }
      }

      [System.Diagnostics.DebuggerNonUserCode]
      public override int LastGenerated
      {
        get
        {
          return this.current;
        }
      }

      [System.Diagnostics.DebuggerNonUserCode]
      public override IEnumerator<int> GetFreshEnumerator()
      {
        return new MdpSetOperations.MultisetIndexSequence(this.multiset, 0, 0, 0);
      }

      public AMSR.multiset multiset;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int upperBound;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int pc;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int current;
    }

    /// <summary>
    /// Fold step over paired integers that stays true only while every left value is at most its
    /// right value. Starting from true over pairs (1, 2), (3, 3), (4, 2), it gives true, true,
    /// false; once false it stays false, though the remaining pairs are still visited.
    /// </summary>
    [System.Serializable]
    internal class OrderedPairAllowed : OptimizedClosures.FastFunc3<bool, int, int, bool>
    {
      internal OrderedPairAllowed()
      {
      }

      public override bool Invoke(bool acc, int el1, int el2)
      {
        return acc && el1 <= el2;
      }
    }

    /// <summary>
    /// Yields 0 through model.ruleArray.Length minus one, the valid rule positions of the model.
    /// For three rules it yields 0, 1, 2.
    /// </summary>
    [System.Serializable]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto), System.Runtime.CompilerServices.SpecialName, CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class ModelIndexSequence : SequenceExpressionHelpers.GeneratedSequenceBase<int>
    {
      public ModelIndexSequence(AMSR.Model model, int upperBound, int pc, int current)
      {
        this.model = model;
        this.upperBound = upperBound;
        this.pc = pc;
        this.current = current;
      }

      public override int GenerateNext(ref IEnumerable<int> next)
      {
        switch (this.pc)
        {
          case 2:
            this.upperBound = 0;
            this.pc = 3;
            break;
          case 3:
            break;
          default:
            // Unlike the multiset sequences, the bound comes from the rule array, so the index
            // range follows the number of rules and not the number of species.
            this.upperBound = this.model.ruleArray.Length - 1;
            this.pc = 2;
            next = Operators.OperatorIntrinsics.RangeInt32(0, 1, this.upperBound);
            return 2;
        }

        this.current = 0;
        return 0;
      }

      public override void Close()
      {
        this.pc = 3;
        this.current = 0;
      }

      public override bool CheckClose
      {
        get
        {
          return false;
        }
      }

      [System.Diagnostics.DebuggerNonUserCode]
      public override int LastGenerated
      {
        get
        {
          return this.current;
        }
      }

      [System.Diagnostics.DebuggerNonUserCode]
      public override IEnumerator<int> GetFreshEnumerator()
      {
        return new MdpSetOperations.ModelIndexSequence(this.model, 0, 0, 0);
      }

      public AMSR.Model model;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int upperBound;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int pc;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int current;
    }

    /// <summary>
    /// Fold step that raises each of the first state_size counts of the accumulator to the matching
    /// count in s, so folding a set of states gives their element-wise maximum. Example: acc [1, 4,
    /// 0] and s [3, 2, 0] give [3, 4, 0].
    /// </summary>
    [System.Serializable]
    internal class MaxStateMerger : OptimizedClosures.FastFunc2<AMSR.multiset, AMSR.multiset, AMSR.multiset>
    {
      internal MaxStateMerger(int state_size)
      {
        this.state_size = state_size;
      }

      /// <summary>
      /// The accumulator is changed in place and the same object is returned, so the multiset
      /// passed as the fold seed ends up holding the result. Any other holder of that multiset sees
      /// the change too.
      /// </summary>
      public override AMSR.multiset Invoke(AMSR.multiset acc_stato, AMSR.multiset s)
      {
        int i = 0;
        // Both element arrays must have at least state_size entries, or the read at index i
        // throws.
        int last = this.state_size - 1;
        // With state_size 0 or less, last is below 0 and the loop is skipped, so the accumulator
        // comes back unchanged.
        if (i <= last)
        {
          do
          {
            // Only strictly larger counts are copied; equal or smaller ones leave the
            // accumulator's value as it is.
            if (s.elements[i] > acc_stato.elements[i])
            {
              acc_stato.elements[i] = s.elements[i];
            }

            i++;
          }
          while (i != last + 1);
        }

        return acc_stato;
      }

      public int state_size;
    }

    /// <summary>
    /// Yields 0 through states.elements.Length minus one, lazily and afresh for each enumeration,
    /// with the same pc steps as the other index sequences.
    /// </summary>
    [System.Serializable]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto), System.Runtime.CompilerServices.SpecialName, CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class MultisetIndexSequenceB : SequenceExpressionHelpers.GeneratedSequenceBase<int>
    {
      public MultisetIndexSequenceB(AMSR.multiset states, int upperBound, int pc, int current)
      {
        this.states = states;
        this.upperBound = upperBound;
        this.pc = pc;
        this.current = current;
      }

      public override int GenerateNext(ref IEnumerable<int> next)
      {
        switch (this.pc)
        {
          case 2:
            this.upperBound = 0;
            this.pc = 3;
            break;
          case 3:
            break;
          default:
            this.upperBound = this.states.elements.Length - 1;
            this.pc = 2;
            next = Operators.OperatorIntrinsics.RangeInt32(0, 1, this.upperBound);
            return 2;
        }

        this.current = 0;
        return 0;
      }

      public override void Close()
      {
        this.pc = 3;
        this.current = 0;
      }

      public override bool CheckClose
      {
        get
        {
          return false;
        }
      }

      [System.Diagnostics.DebuggerNonUserCode]
      public override int LastGenerated
      {
        get
        {
          return this.current;
        }
      }

      [System.Diagnostics.DebuggerNonUserCode]
      public override IEnumerator<int> GetFreshEnumerator()
      {
        return new MdpSetOperations.MultisetIndexSequenceB(this.states, 0, 0, 0);
      }

      public AMSR.multiset states;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int upperBound;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int pc;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int current;
    }

    /// <summary>
    /// Index range over the elements of the captured states multiset, from 0 to Length minus one;
    /// it yields nothing for an empty array.
    /// </summary>
    [System.Serializable]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto), System.Runtime.CompilerServices.SpecialName, CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class ArgMultisetIndexSequence : SequenceExpressionHelpers.GeneratedSequenceBase<int>
    {
      public ArgMultisetIndexSequence(AMSR.multiset states, int upperBound, int pc, int current)
      {
        this.states = states;
        this.upperBound = upperBound;
        this.pc = pc;
        this.current = current;
      }

      public override int GenerateNext(ref IEnumerable<int> next)
      {
        switch (this.pc)
        {
          case 2:
            this.upperBound = 0;
            this.pc = 3;
            break;
          case 3:
            break;
          default:
            this.upperBound = this.states.elements.Length - 1;
            this.pc = 2;
            next = Operators.OperatorIntrinsics.RangeInt32(0, 1, this.upperBound);
            return 2;
        }

        this.current = 0;
        return 0;
      }

      public override void Close()
      {
        this.pc = 3;
        this.current = 0;
      }

      public override bool CheckClose
      {
        get
        {
          return false;
        }
      }

      [System.Diagnostics.DebuggerNonUserCode]
      public override int LastGenerated
      {
        get
        {
          return this.current;
        }
      }

      [System.Diagnostics.DebuggerNonUserCode]
      public override IEnumerator<int> GetFreshEnumerator()
      {
        return new MdpSetOperations.ArgMultisetIndexSequence(this.states, 0, 0, 0);
      }

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public AMSR.multiset states;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int upperBound;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int pc;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int current;
    }

    /// <summary>
    /// Yields every position of multiset.elements, in ascending order, one enumeration at a time.
    /// </summary>
    [System.Serializable]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto), System.Runtime.CompilerServices.SpecialName, CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class MultisetSecondIndexSequence : SequenceExpressionHelpers.GeneratedSequenceBase<int>
    {
      public MultisetSecondIndexSequence(AMSR.multiset multiset, int upperBound, int pc, int current)
      {
        this.multiset = multiset;
        this.upperBound = upperBound;
        this.pc = pc;
        this.current = current;
      }

      public override int GenerateNext(ref IEnumerable<int> next)
      {
        switch (this.pc)
        {
          case 2:
            this.upperBound = 0;
            this.pc = 3;
            break;
          case 3:
            break;
          default:
            // The bound is inclusive, so Length minus one is the last index produced; a Length of
            // 4 gives 0, 1, 2, 3.
            this.upperBound = this.multiset.elements.Length - 1;
            this.pc = 2;
            next = Operators.OperatorIntrinsics.RangeInt32(0, 1, this.upperBound);
            return 2;
        }

        this.current = 0;
        return 0;
      }

      public override void Close()
      {
        this.pc = 3;
        this.current = 0;
      }

      public override bool CheckClose
      {
        get
        {
          return false;
        }
      }

      [System.Diagnostics.DebuggerNonUserCode]
      public override int LastGenerated
      {
        get
        {
          return this.current;
        }
      }

      [System.Diagnostics.DebuggerNonUserCode]
      public override IEnumerator<int> GetFreshEnumerator()
      {
        return new MdpSetOperations.MultisetSecondIndexSequence(this.multiset, 0, 0, 0);
      }

      public AMSR.multiset multiset;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int upperBound;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int pc;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int current;
    }

    /// <summary>
    /// Same step as OrderedPairAllowed: the result is true only if, across all pairs folded, each
    /// first value is at most its second. For pairs (0, 0) and (2, 5) from true it stays true.
    /// </summary>
    [System.Serializable]
    internal class OrderedPairAllowedB : OptimizedClosures.FastFunc3<bool, int, int, bool>
    {
      internal OrderedPairAllowedB()
      {
      }

      public override bool Invoke(bool acc, int el1, int el2)
      {
        return acc && el1 <= el2;
      }
    }

    /// <summary>
    /// Index range over the model's rules, 0 through ruleArray.Length minus one, recomputed at the
    /// start of each enumeration.
    /// </summary>
    [System.Serializable]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto), System.Runtime.CompilerServices.SpecialName, CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class ModelIndexSequenceB : SequenceExpressionHelpers.GeneratedSequenceBase<int>
    {
      public ModelIndexSequenceB(AMSR.Model model, int upperBound, int pc, int current)
      {
        this.model = model;
        this.upperBound = upperBound;
        this.pc = pc;
        this.current = current;
      }

      public override int GenerateNext(ref IEnumerable<int> next)
      {
        switch (this.pc)
        {
          case 2:
            this.upperBound = 0;
            this.pc = 3;
            break;
          case 3:
            break;
          default:
            this.upperBound = this.model.ruleArray.Length - 1;
            this.pc = 2;
            next = Operators.OperatorIntrinsics.RangeInt32(0, 1, this.upperBound);
            return 2;
        }

        this.current = 0;
        return 0;
      }

      public override void Close()
      {
        this.pc = 3;
        this.current = 0;
      }

      public override bool CheckClose
      {
        get
        {
          return false;
        }
      }

      [System.Diagnostics.DebuggerNonUserCode]
      public override int LastGenerated
      {
        get
        {
          return this.current;
        }
      }

      [System.Diagnostics.DebuggerNonUserCode]
      public override IEnumerator<int> GetFreshEnumerator()
      {
        return new MdpSetOperations.ModelIndexSequenceB(this.model, 0, 0, 0);
      }

      public AMSR.Model model;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int upperBound;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int pc;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int current;
    }

    /// <summary>
    /// Yields the element positions of the captured states multiset; the range is read from
    /// elements.Length on first step.
    /// </summary>
    [System.Serializable]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto), System.Runtime.CompilerServices.SpecialName, CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class MultisetIndexSequenceC : SequenceExpressionHelpers.GeneratedSequenceBase<int>
    {
      public MultisetIndexSequenceC(AMSR.multiset states, int upperBound, int pc, int current)
      {
        this.states = states;
        this.upperBound = upperBound;
        this.pc = pc;
        this.current = current;
      }

      public override int GenerateNext(ref IEnumerable<int> next)
      {
        switch (this.pc)
        {
          case 2:
            this.upperBound = 0;
            this.pc = 3;
            break;
          case 3:
            break;
          default:
            this.upperBound = this.states.elements.Length - 1;
            this.pc = 2;
            next = Operators.OperatorIntrinsics.RangeInt32(0, 1, this.upperBound);
            return 2;
        }

        this.current = 0;
        return 0;
      }

      public override void Close()
      {
        this.pc = 3;
        this.current = 0;
      }

      public override bool CheckClose
      {
        get
        {
          return false;
        }
      }

      [System.Diagnostics.DebuggerNonUserCode]
      public override int LastGenerated
      {
        get
        {
          return this.current;
        }
      }

      [System.Diagnostics.DebuggerNonUserCode]
      public override IEnumerator<int> GetFreshEnumerator()
      {
        return new MdpSetOperations.MultisetIndexSequenceC(this.states, 0, 0, 0);
      }

      public AMSR.multiset states;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int upperBound;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int pc;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int current;
    }

    /// <summary>
    /// Another element-position sequence over states; the bound is fixed for one enumeration once
    /// computed, even if states is reassigned mid-way.
    /// </summary>
    [System.Serializable]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto), System.Runtime.CompilerServices.SpecialName, CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class ArgMultisetIndexSequenceB : SequenceExpressionHelpers.GeneratedSequenceBase<int>
    {
      public ArgMultisetIndexSequenceB(AMSR.multiset states, int upperBound, int pc, int current)
      {
        this.states = states;
        this.upperBound = upperBound;
        this.pc = pc;
        this.current = current;
      }

      public override int GenerateNext(ref IEnumerable<int> next)
      {
        switch (this.pc)
        {
          case 2:
            this.upperBound = 0;
            this.pc = 3;
            break;
          case 3:
            break;
          default:
            this.upperBound = this.states.elements.Length - 1;
            this.pc = 2;
            next = Operators.OperatorIntrinsics.RangeInt32(0, 1, this.upperBound);
            return 2;
        }

        this.current = 0;
        return 0;
      }

      public override void Close()
      {
        this.pc = 3;
        this.current = 0;
      }

      public override bool CheckClose
      {
        get
        {
          return false;
        }
      }

      [System.Diagnostics.DebuggerNonUserCode]
      public override int LastGenerated
      {
        get
        {
          return this.current;
        }
      }

      [System.Diagnostics.DebuggerNonUserCode]
      public override IEnumerator<int> GetFreshEnumerator()
      {
        return new MdpSetOperations.ArgMultisetIndexSequenceB(this.states, 0, 0, 0);
      }

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public AMSR.multiset states;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int upperBound;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int pc;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int current;
    }

    /// <summary>
    /// Yields 0 through multiset.elements.Length minus one; Close or exhaustion leaves it in pc 3,
    /// where it only returns 0.
    /// </summary>
    [System.Serializable]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto), System.Runtime.CompilerServices.SpecialName, CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class MultisetSecondIndexSequenceB : SequenceExpressionHelpers.GeneratedSequenceBase<int>
    {
      public MultisetSecondIndexSequenceB(AMSR.multiset multiset, int upperBound, int pc, int current)
      {
        this.multiset = multiset;
        this.upperBound = upperBound;
        this.pc = pc;
        this.current = current;
      }

      public override int GenerateNext(ref IEnumerable<int> next)
      {
        switch (this.pc)
        {
          case 2:
            this.upperBound = 0;
            this.pc = 3;
            break;
          case 3:
            break;
          default:
            this.upperBound = this.multiset.elements.Length - 1;
            this.pc = 2;
            next = Operators.OperatorIntrinsics.RangeInt32(0, 1, this.upperBound);
            return 2;
        }

        this.current = 0;
        return 0;
      }

      public override void Close()
      {
        this.pc = 3;
        this.current = 0;
      }

      public override bool CheckClose
      {
        get
        {
          return false;
        }
      }

      [System.Diagnostics.DebuggerNonUserCode]
      public override int LastGenerated
      {
        get
        {
          return this.current;
        }
      }

      [System.Diagnostics.DebuggerNonUserCode]
      public override IEnumerator<int> GetFreshEnumerator()
      {
        return new MdpSetOperations.MultisetSecondIndexSequenceB(this.multiset, 0, 0, 0);
      }

      public AMSR.multiset multiset;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int upperBound;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int pc;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int current;
    }

    /// <summary>
    /// Accepts a transition whose stateIndex equals indexedStates[i]. The array is shared with the
    /// caller, so the accepted index follows any later writes to that slot.
    /// </summary>
    internal class TransitionSourceMatcherB : FastFunc<AMSR.mdp_transition, bool>
    {
      internal TransitionSourceMatcherB(int[] indexedStates, int i)
      {
        this.indexedStates = indexedStates;
        this.i = i;
      }

      public override bool Invoke(AMSR.mdp_transition tr)
      {
        return tr.stateIndex == indexedStates[i];
      }

      public int[] indexedStates;

      public int i;
    }

    /// <summary>
    /// Fixed-index variant of the transition matchers: the index is copied into the object at
    /// construction, so later changes to any array it came from have no effect.
    /// </summary>
    [System.Serializable]
    internal class TransitionSourceEquals : FastFunc<AMSR.mdp_transition, bool>
    {
      internal TransitionSourceEquals(int stateIndex)
      {
        this.stateIndex = stateIndex;
      }

      public override bool Invoke(AMSR.mdp_transition tr)
      {
        // Compares the transition's source index with a fixed value captured at construction.
        return tr.stateIndex == stateIndex;
      }

      public int stateIndex;
    }

    /// <summary>
    /// Fold step that adds each transition's number of alternatives to a running total. From 0 over
    /// transitions with 2 and 3 alternatives it returns 5; an empty transition set returns the
    /// seed.
    /// </summary>
    [System.Serializable]
    internal class TransitionCountSum : OptimizedClosures.FastFunc2<int, AMSR.mdp_transition, int>
    {
      internal TransitionCountSum()
      {
      }

      public override int Invoke(int acc, AMSR.mdp_transition trSet)
      {
        // Count is the number of distinct members of the alternative set, so equal alternatives
        // are counted once.
        return trSet.alternativeSet.Count + acc;
      }
    }

    /// <summary>
    /// Matches transitions whose source index is the value at position i of indexedS, read at each
    /// call; an i past the end of indexedS throws rather than failing the match.
    /// </summary>
    internal class IndexedTransitionMatcher : FastFunc<AMSR.mdp_transition, bool>
    {
      internal IndexedTransitionMatcher(int[] indexedS, int i)
      {
        this.indexedS = indexedS;
        this.i = i;
      }

      public override bool Invoke(AMSR.mdp_transition tr)
      {
        return tr.stateIndex == indexedS[i];
      }

      public int[] indexedS;

      public int i;
    }

    /// <summary>
    /// Accepts a transition when its stateIndex equals the captured integer; it keeps no array, so
    /// it cannot throw on a bad position.
    /// </summary>
    [System.Serializable]
    internal class TransitionSourceEqualsB : FastFunc<AMSR.mdp_transition, bool>
    {
      internal TransitionSourceEqualsB(int stateIndex)
      {
        this.stateIndex = stateIndex;
      }

      public override bool Invoke(AMSR.mdp_transition tr)
      {
        return tr.stateIndex == stateIndex;
      }

      public int stateIndex;
    }

    /// <summary>
    /// Same fixed-value source test as TransitionSourceEqualsB, so filtering a transition set with
    /// it keeps those leaving one state index.
    /// </summary>
    [System.Serializable]
    internal class TransitionSourceEqualsC : FastFunc<AMSR.mdp_transition, bool>
    {
      internal TransitionSourceEqualsC(int stateIndex)
      {
        this.stateIndex = stateIndex;
      }

      public override bool Invoke(AMSR.mdp_transition tr)
      {
        return tr.stateIndex == stateIndex;
      }

      public int stateIndex;
    }

    /// <summary>
    /// Adds alternativeSet.Count to the accumulator, so a fold over a state's transitions totals
    /// its alternatives; for counts 1, 1, 4 from 0 the total is 6.
    /// </summary>
    [System.Serializable]
    internal class TransitionCountSumB : OptimizedClosures.FastFunc2<int, AMSR.mdp_transition, int>
    {
      internal TransitionCountSumB()
      {
      }

      public override int Invoke(int acc, AMSR.mdp_transition trSet)
      {
        return trSet.alternativeSet.Count + acc;
      }
    }

    /// <summary>
    /// Matches on indexedS[i] at call time; both the array and i are public fields and may be
    /// changed between calls.
    /// </summary>
    internal class IndexedTransitionMatcherB : FastFunc<AMSR.mdp_transition, bool>
    {
      internal IndexedTransitionMatcherB(int[] indexedS, int i)
      {
        this.indexedS = indexedS;
        this.i = i;
      }

      public override bool Invoke(AMSR.mdp_transition tr)
      {
        return tr.stateIndex == indexedS[i];
      }

      public int[] indexedS;

      public int i;
    }

    /// <summary>
    /// Source-index test against indexedS[i], with the array held by reference rather than copied.
    /// </summary>
    internal class IndexedTransitionMatcherC : FastFunc<AMSR.mdp_transition, bool>
    {
      internal IndexedTransitionMatcherC(int[] indexedS, int i)
      {
        this.indexedS = indexedS;
        this.i = i;
      }

      public override bool Invoke(AMSR.mdp_transition tr)
      {
        return tr.stateIndex == indexedS[i];
      }

      public int[] indexedS;

      public int i;
    }

    /// <summary>
    /// Looks up indexedS[i] anew on each call, so one instance sees the current content of that
    /// slot.
    /// </summary>
    internal class IndexedTransitionMatcherD : FastFunc<AMSR.mdp_transition, bool>
    {
      internal IndexedTransitionMatcherD(int[] indexedS, int i)
      {
        this.indexedS = indexedS;
        this.i = i;
      }

      public override bool Invoke(AMSR.mdp_transition tr)
      {
        return tr.stateIndex == indexedS[i];
      }

      public int[] indexedS;

      public int i;
    }

    /// <summary>
    /// Fold step used by MaxCountAtIndex; it reads only the count at speciesIndex and ignores every
    /// other coordinate.
    /// </summary>
    [System.Serializable]
    internal class MaxCountAtIndexFold : OptimizedClosures.FastFunc2<int, AMSR.multiset, int>
    {
      internal MaxCountAtIndexFold(int speciesIndex)
      {
        this.speciesIndex = speciesIndex;
      }

      /// <summary>
      /// Keeps the running maximum. For counts 2, 5, 3 at speciesIndex, starting from 0, the result
      /// is 0→2→5→5.
      /// </summary>
      public override int Invoke(int acc, AMSR.multiset el)
      {
        // On a tie the accumulator is kept, so the result does not depend on which equal count
        // came first.
        return el.elements[speciesIndex] > acc ? el.elements[speciesIndex] : acc;
      }

      public int speciesIndex;
    }

    /// <summary>
    /// Accepts a multiset equal to mdp.InitialState. The process is held by reference and
    /// InitialState is read on every call, so the test follows the process's current initial state.
    /// </summary>
    [System.Serializable]
    internal class MdpInitialStateMatcher : FastFunc<AMSR.multiset, bool>
    {
      internal MdpInitialStateMatcher(AMSR.MarkovDecisionProcess mdp)
      {
        this.mdp = mdp;
      }

      public override bool Invoke(AMSR.multiset el)
      {
        return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(el, mdp.InitialState);
      }

      public AMSR.MarkovDecisionProcess mdp;
    }

    /// <summary>
    /// Yields 0 through input.S.Count minus one, one index per state of the chain. An empty state
    /// set gives a bound of -1 and an empty range.
    /// </summary>
    [System.Serializable]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto), System.Runtime.CompilerServices.SpecialName, CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class ChainStateIndexSequence : SequenceExpressionHelpers.GeneratedSequenceBase<int>
    {
      public ChainStateIndexSequence(AMSR.ab_markov_chain input, int upperBound, int pc, int current)
      {
        this.input = input;
        this.upperBound = upperBound;
        this.pc = pc;
        this.current = current;
      }

      public override int GenerateNext(ref IEnumerable<int> next)
      {
        switch (this.pc)
        {
          case 2:
            this.upperBound = 0;
            this.pc = 3;
            break;
          case 3:
            break;
          default:
            // The bound is the size of the set, so the indices count states without pairing them
            // with any particular state.
            this.upperBound = this.input.S.Count - 1;
            this.pc = 2;
            next = Operators.OperatorIntrinsics.RangeInt32(0, 1, this.upperBound);
            return 2;
        }

        this.current = 0;
        return 0;
      }

      public override void Close()
      {
        this.pc = 3;
        this.current = 0;
      }

      public override bool CheckClose
      {
        get
        {
          return false;
        }
      }

      [System.Diagnostics.DebuggerNonUserCode]
      public override int LastGenerated
      {
        get
        {
          return this.current;
        }
      }

      [System.Diagnostics.DebuggerNonUserCode]
      public override IEnumerator<int> GetFreshEnumerator()
      {
        return new MdpSetOperations.ChainStateIndexSequence(this.input, 0, 0, 0);
      }

      public AMSR.ab_markov_chain input;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int upperBound;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int pc;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int current;
    }

    /// <summary>
    /// Accepts an index triple whose first item, the source index, equals stateIndex; the interval
    /// and third item are ignored.
    /// </summary>
    [System.Serializable]
    internal class TupleStateMatcher : FastFunc<Tuple<int, AMSR.interval, int>, bool>
    {
      internal TupleStateMatcher(int stateIndex)
      {
        this.stateIndex = stateIndex;
      }

      public override bool Invoke(Tuple<int, AMSR.interval, int> tupledArg)
      {
        return tupledArg.Item1 == stateIndex;
      }

      public int stateIndex;
    }

    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto), System.Runtime.CompilerServices.SpecialName, CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed partial class AlternativeCombinationSequence : SequenceExpressionHelpers.GeneratedSequenceBase<Set<Set<AMSR.mdp_alternative>>>
    {
      /// <summary>
      /// Holds the running state of the combination walk that EnumerateCombinations starts. The
      /// first four arguments carry over unchanged to fresh enumerations; index, enumerator, pc and
      /// current are the walk's position and are reset to 0, null, 0 and null for a fresh start.
      /// </summary>
      public AlternativeCombinationSequence(double accumulator, Set<AMSR.mdp_alternative> partial_res, int selection, Tuple<int, AMSR.interval, int>[] l_array, int index, IEnumerator<int> enumerator, int pc, Set<Set<AMSR.mdp_alternative>> current)
      {
        this.accumulator = accumulator;
        this.partial_res = partial_res;
        this.selection = selection;
        this.l_array = l_array;
        this.index = index;
        this.enumerator = enumerator;
        this.pc = pc;
        this.current = current;
      }

      /// <summary>
      /// Releases the inner enumerator only when the walk is in a state that may hold one, then
      /// marks the sequence finished and drops the last yielded set.
      /// </summary>
      public override void Close()
      {
        // pc 1 and pc 4 both mean there is no inner enumerator to release, so disposal is skipped;
        // in any other state the enumerator is disposed.
        if (this.pc != 1 && this.pc != 4)
        {
          // pc is set to 4 before disposal, so if Dispose throws, the sequence is still marked
          // finished and is not closed twice.
          this.pc = 4;
          LanguagePrimitives.IntrinsicFunctions.Dispose(this.enumerator);
        }

        // Set again after the branch so that both paths leave the sequence finished.
        this.pc = 4;
        this.current = null;
      }

      /// <summary>
      /// Tells the base class whether Close has work to do; it matches the test in Close, true
      /// exactly when an inner enumerator may be held.
      /// </summary>
      public override bool CheckClose
      {
        get
        {
          return this.pc != 1 && this.pc != 4;
        }
      }

      [System.Diagnostics.DebuggerNonUserCode]
      public override Set<Set<AMSR.mdp_alternative>> LastGenerated
      {
        get
        {
          return this.current;
        }
      }

      /// <summary>
      /// A fresh enumerator keeps the accumulator, partial selection, target size and tuple array,
      /// but resets the position, so each enumeration walks all combinations from the start.
      /// </summary>
      [System.Diagnostics.DebuggerNonUserCode]
      public override IEnumerator<Set<Set<AMSR.mdp_alternative>>> GetFreshEnumerator()
      {
        return new MdpSetOperations.AlternativeCombinationSequence(this.accumulator, this.partial_res, this.selection, this.l_array, 0, null, 0, null);
      }

      /// <summary>
      /// The accumulator given to EnumerateCombinations, carried unchanged into every fresh
      /// enumerator.
      /// </summary>
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public double accumulator;

      /// <summary>
      /// The alternatives chosen so far; shared by reference with the caller, and F# sets are
      /// immutable.
      /// </summary>
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Set<AMSR.mdp_alternative> partial_res;

      /// <summary>
      /// Target size of a selection; in EnumerateCombinations a finished selection must have
      /// exactly this many members.
      /// </summary>
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int selection;

      /// <summary>
      /// Array form of the candidate set; it is shared, not copied, between this object and its
      /// fresh enumerators.
      /// </summary>
      public Tuple<int, AMSR.interval, int>[] l_array;

      public int index;

      /// <summary>
      /// Inner integer enumerator; Close disposes it unless pc is 1 or 4.
      /// </summary>
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public IEnumerator<int> enumerator;

      /// <summary>
      /// 4 is the finished state set by Close, and pc 1 also needs no disposal; 0 is the fresh
      /// start.
      /// </summary>
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int pc;

      /// <summary>
      /// Last yielded set of selections; Close clears it to null.
      /// </summary>
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Set<Set<AMSR.mdp_alternative>> current;
    }

    /// <summary>
    /// Rejects exactly the tuples equal to reference in all three items and accepts the rest, so
    /// filtering with it removes one chosen triple from a set.
    /// </summary>
    [System.Serializable]
    internal class TupleDifferenceFilter : FastFunc<Tuple<int, AMSR.interval, int>, bool>
    {
      internal TupleDifferenceFilter(Tuple<int, AMSR.interval, int> reference)
      {
        this.reference = reference;
      }

      public override bool Invoke(Tuple<int, AMSR.interval, int> el)
      {
        // By De Morgan the result is false only when the first items match, the intervals are
        // equal under F# equality, and the third items match. For reference (1, [0.1, 0.2], 2),
        // the tuple (1, [0.1, 0.2], 3) passes and (1, [0.1, 0.2], 2) does not.
        return !(el.Item1 == this.reference.Item1 && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(LanguagePrimitives.FSharpEqualityComparer(), el.Item2, this.reference.Item2)) || el.Item3 != this.reference.Item3;
      }

      public Tuple<int, AMSR.interval, int> reference;
    }

    /// <summary>
    /// Adds each triple's interval lower bound to the running total; from 0.0 over lower bounds 0.2
    /// and 0.3 it gives 0.5.
    /// </summary>
    [System.Serializable]
    internal class IntervalLowerFold : OptimizedClosures.FastFunc2<double, Tuple<int, AMSR.interval, int>, double>
    {
      internal IntervalLowerFold()
      {
      }

      public override double Invoke(double acc, Tuple<int, AMSR.interval, int> el)
      {
        return acc + el.Item2.lowerBound;
      }
    }

    /// <summary>
    /// Same all-three-items inequality test as TupleDifferenceFilter: it drops only tuples equal to
    /// reference.
    /// </summary>
    [System.Serializable]
    internal class TupleDifferenceFilterB : FastFunc<Tuple<int, AMSR.interval, int>, bool>
    {
      internal TupleDifferenceFilterB(Tuple<int, AMSR.interval, int> reference)
      {
        this.reference = reference;
      }

      public override bool Invoke(Tuple<int, AMSR.interval, int> el)
      {
        return !(el.Item1 == this.reference.Item1 && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(LanguagePrimitives.FSharpEqualityComparer(), el.Item2, this.reference.Item2)) || el.Item3 != this.reference.Item3;
      }

      public Tuple<int, AMSR.interval, int> reference;
    }

    /// <summary>
    /// Adds each triple's interval upper bound; from 0.0 over upper bounds 0.4 and 0.5 it gives
    /// 0.9. Together with a lower-bound fold over the same set, it gives the interval sum.
    /// </summary>
    [System.Serializable]
    internal class IntervalUpperFold : OptimizedClosures.FastFunc2<double, Tuple<int, AMSR.interval, int>, double>
    {
      internal IntervalUpperFold()
      {
      }

      public override double Invoke(double acc, Tuple<int, AMSR.interval, int> el)
      {
        return acc + el.Item2.upperBound;
      }
    }

    /// <summary>
    /// Drops the tuple equal to reference in source, interval and target; a tuple that differs in
    /// any one of them is kept.
    /// </summary>
    [System.Serializable]
    internal class TupleDifferenceFilterC : FastFunc<Tuple<int, AMSR.interval, int>, bool>
    {
      internal TupleDifferenceFilterC(Tuple<int, AMSR.interval, int> reference)
      {
        this.reference = reference;
      }

      public override bool Invoke(Tuple<int, AMSR.interval, int> el)
      {
        return !(el.Item1 == this.reference.Item1 && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(LanguagePrimitives.FSharpEqualityComparer(), el.Item2, this.reference.Item2)) || el.Item3 != this.reference.Item3;
      }

      public Tuple<int, AMSR.interval, int> reference;
    }

    /// <summary>
    /// Sums interval lower bounds; an empty set returns the seed unchanged.
    /// </summary>
    [System.Serializable]
    internal class IntervalLowerFoldB : OptimizedClosures.FastFunc2<double, Tuple<int, AMSR.interval, int>, double>
    {
      internal IntervalLowerFoldB()
      {
      }

      public override double Invoke(double acc, Tuple<int, AMSR.interval, int> el)
      {
        return acc + el.Item2.lowerBound;
      }
    }

    /// <summary>
    /// Keeps every tuple except those equal to reference in all three items.
    /// </summary>
    [System.Serializable]
    internal class TupleDifferenceFilterD : FastFunc<Tuple<int, AMSR.interval, int>, bool>
    {
      internal TupleDifferenceFilterD(Tuple<int, AMSR.interval, int> reference)
      {
        this.reference = reference;
      }

      public override bool Invoke(Tuple<int, AMSR.interval, int> el)
      {
        return !(el.Item1 == this.reference.Item1 && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(LanguagePrimitives.FSharpEqualityComparer(), el.Item2, this.reference.Item2)) || el.Item3 != this.reference.Item3;
      }

      public Tuple<int, AMSR.interval, int> reference;
    }

    /// <summary>
    /// Sums interval upper bounds over index triples, ignoring the lower bounds.
    /// </summary>
    [System.Serializable]
    internal class IntervalUpperFoldB : OptimizedClosures.FastFunc2<double, Tuple<int, AMSR.interval, int>, double>
    {
      internal IntervalUpperFoldB()
      {
      }

      public override double Invoke(double acc, Tuple<int, AMSR.interval, int> el)
      {
        return acc + el.Item2.upperBound;
      }
    }

    /// <summary>
    /// Yields the positions 0 through l_array.Length minus one of the tuple array, for code that
    /// walks the candidate tuples by index; an empty array yields nothing.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto), System.Runtime.CompilerServices.SpecialName, CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class ItemSequence : SequenceExpressionHelpers.GeneratedSequenceBase<int>
    {
      public ItemSequence(Tuple<int, AMSR.interval, int>[] l_array, int upperBound, int pc, int current)
      {
        this.l_array = l_array;
        this.upperBound = upperBound;
        this.pc = pc;
        this.current = current;
      }

      public override int GenerateNext(ref IEnumerable<int> next)
      {
        switch (this.pc)
        {
          case 2:
            this.upperBound = 0;
            this.pc = 3;
            break;
          case 3:
            break;
          default:
            // The array length is read when enumeration starts, so the range matches the array
            // captured in l_array.
            this.upperBound = this.l_array.Length - 1;
            this.pc = 2;
            next = Operators.OperatorIntrinsics.RangeInt32(0, 1, this.upperBound);
            return 2;
        }

        this.current = 0;
        return 0;
      }

      public override void Close()
      {
        this.pc = 3;
        this.current = 0;
      }

      public override bool CheckClose
      {
        get
        {
          return false;
        }
      }

      [System.Diagnostics.DebuggerNonUserCode]
      public override int LastGenerated
      {
        get
        {
          return this.current;
        }
      }

      [System.Diagnostics.DebuggerNonUserCode]
      public override IEnumerator<int> GetFreshEnumerator()
      {
        return new MdpSetOperations.ItemSequence(this.l_array, 0, 0, 0);
      }

      public Tuple<int, AMSR.interval, int>[] l_array;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int upperBound;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int pc;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int current;
    }

    /// <summary>
    /// Predicate that accepts multisets equal to target under F# generic equality.
    /// </summary>
    [System.Serializable]
    internal class MultisetEqualityFilter : FastFunc<AMSR.multiset, bool>
    {
      internal MultisetEqualityFilter(AMSR.multiset target)
      {
        this.target = target;
      }

      public override bool Invoke(AMSR.multiset el)
      {
        return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(el, target);
      }

      public AMSR.multiset target;
    }

    /// <summary>
    /// Keeps the triples whose source multiset is firstState, which picks the outgoing edges of one
    /// state from a multiset-keyed transition set.
    /// </summary>
    [System.Serializable]
    internal class FirstMultisetFilter : FastFunc<Tuple<AMSR.multiset, AMSR.interval, AMSR.multiset>, bool>
    {
      internal FirstMultisetFilter(AMSR.multiset firstState)
      {
        this.firstState = firstState;
      }

      public override bool Invoke(Tuple<AMSR.multiset, AMSR.interval, AMSR.multiset> tuple)
      {
        return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(tuple.Item1, firstState);
      }

      public AMSR.multiset firstState;
    }

    /// <summary>
    /// Equality predicate against the captured target multiset.
    /// </summary>
    [System.Serializable]
    internal class MultisetEqualityFilterB : FastFunc<AMSR.multiset, bool>
    {
      internal MultisetEqualityFilterB(AMSR.multiset target)
      {
        this.target = target;
      }

      public override bool Invoke(AMSR.multiset el)
      {
        return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(el, target);
      }

      public AMSR.multiset target;
    }

    /// <summary>
    /// Accepts multisets equal to target; each instance serves one target.
    /// </summary>
    [System.Serializable]
    internal class MultisetEqualityFilterC : FastFunc<AMSR.multiset, bool>
    {
      internal MultisetEqualityFilterC(AMSR.multiset target)
      {
        this.target = target;
      }

      public override bool Invoke(AMSR.multiset el)
      {
        return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(el, target);
      }

      public AMSR.multiset target;
    }

    /// <summary>
    /// Accepts an index triple whose source index equals stateValue, picking one state's outgoing
    /// entries from an index-keyed set.
    /// </summary>
    [System.Serializable]
    internal class FirstItemEqualsFilter : FastFunc<Tuple<int, AMSR.interval, int>, bool>
    {
      internal FirstItemEqualsFilter(int stateValue)
      {
        this.stateValue = stateValue;
      }

      public override bool Invoke(Tuple<int, AMSR.interval, int> tupledArg)
      {
        return tupledArg.Item1 == stateValue;
      }

      public int stateValue;
    }

    /// <summary>
    /// Returns a triple's third item, the target index; mapping a filtered set with it gives the
    /// successors of a state, with duplicates merged.
    /// </summary>
    [System.Serializable]
    internal class ThirdItemSelector : FastFunc<Tuple<int, AMSR.interval, int>, int>
    {
      internal ThirdItemSelector()
      {
      }

      public override int Invoke(Tuple<int, AMSR.interval, int> tuple)
      {
        return tuple.Item3;
      }
    }

    /// <summary>
    /// Selects the index triples for one ordered pair of states, whichever interval they carry.
    /// </summary>
    [System.Serializable]
    internal class FirstAndThirdMatcher : FastFunc<Tuple<int, AMSR.interval, int>, bool>
    {
      internal FirstAndThirdMatcher(int stateValue, int targetValue)
      {
        this.stateValue = stateValue;
        this.targetValue = targetValue;
      }

      public override bool Invoke(Tuple<int, AMSR.interval, int> tupledArg)
      {
        // Matches the transitions from stateValue to targetValue.
        return tupledArg.Item1 == stateValue && tupledArg.Item3 == targetValue;
      }

      public int stateValue;

      public int targetValue;
    }

    /// <summary>
    /// Same source-index filter as FirstItemEqualsFilter, built from its own stateValue.
    /// </summary>
    [System.Serializable]
    internal class FirstItemEqualsFilterB : FastFunc<Tuple<int, AMSR.interval, int>, bool>
    {
      internal FirstItemEqualsFilterB(int stateValue)
      {
        this.stateValue = stateValue;
      }

      public override bool Invoke(Tuple<int, AMSR.interval, int> tupledArg)
      {
        return tupledArg.Item1 == stateValue;
      }

      public int stateValue;
    }

    /// <summary>
    /// Tests a multiset for F# generic equality with target.
    /// </summary>
    [System.Serializable]
    internal class MultisetEqualityFilterD : FastFunc<AMSR.multiset, bool>
    {
      internal MultisetEqualityFilterD(AMSR.multiset target)
      {
        this.target = target;
      }

      public override bool Invoke(AMSR.multiset el)
      {
        return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(el, target);
      }

      public AMSR.multiset target;
    }

    /// <summary>
    /// The function CreateStateIndexMapper returns: it turns each end of a multiset-keyed triple
    /// into a position in chain.stateSpace, making the triple index-keyed.
    /// </summary>
    [System.Serializable]
    internal class StateIndexMapper<TValue> : FastFunc<Tuple<AMSR.multiset, TValue, AMSR.multiset>, Tuple<int, TValue, int>>
    {
      internal StateIndexMapper(AMSR.ab_markov_chain chain)
      {
        this.chain = chain;
      }

      public override Tuple<int, TValue, int> Invoke(Tuple<AMSR.multiset, TValue, AMSR.multiset> tupledArg)
      {
        // Each lookup is a linear scan that returns the first equal state, so a triple costs two
        // passes over stateSpace. For stateSpace [a, b, c], the triple (c, v, a) becomes (2, v,
        // 0). An end that is not in stateSpace makes findIndex throw, so the whole mapping fails.
        return new Tuple<int, TValue, int>(ArrayModule.findIndex(new IndexFinderFirst(tupledArg.Item1), this.chain.stateSpace), tupledArg.Item2, ArrayModule.findIndex(new IndexFinderSecond(tupledArg.Item3), this.chain.stateSpace));
      }

      public AMSR.ab_markov_chain chain;
    }

    /// <summary>
    /// Search predicate for the target end of a triple, used by StateIndexMapper.
    /// </summary>
    [System.Serializable]
    internal class IndexFinderSecond : FastFunc<AMSR.multiset, bool>
    {
      internal IndexFinderSecond(AMSR.multiset second)
      {
        this.second = second;
      }

      public override bool Invoke(AMSR.multiset el)
      {
        return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(el, second);
      }

      public AMSR.multiset second;
    }

    /// <summary>
    /// Search predicate for the source end of a triple, used by StateIndexMapper.
    /// </summary>
    [System.Serializable]
    internal class IndexFinderFirst : FastFunc<AMSR.multiset, bool>
    {
      internal IndexFinderFirst(AMSR.multiset first)
      {
        this.first = first;
      }

      public override bool Invoke(AMSR.multiset el)
      {
        return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(el, first);
      }

      public AMSR.multiset first;
    }

    /// <summary>
    /// Accepts multisets equal to the captured target.
    /// </summary>
    [System.Serializable]
    internal class MultisetEqualityFilterE : FastFunc<AMSR.multiset, bool>
    {
      internal MultisetEqualityFilterE(AMSR.multiset target)
      {
        this.target = target;
      }

      public override bool Invoke(AMSR.multiset el)
      {
        return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(el, target);
      }

      public AMSR.multiset target;
    }

    /// <summary>
    /// Equality predicate against target, one instance per state being looked for.
    /// </summary>
    [System.Serializable]
    internal class MultisetEqualityFilterF : FastFunc<AMSR.multiset, bool>
    {
      internal MultisetEqualityFilterF(AMSR.multiset target)
      {
        this.target = target;
      }

      public override bool Invoke(AMSR.multiset el)
      {
        return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(el, target);
      }

      public AMSR.multiset target;
    }

    /// <summary>
    /// Keeps (source, interval, target) triples that start at firstState.
    /// </summary>
    [System.Serializable]
    internal class FirstMultisetMatcherB : FastFunc<Tuple<AMSR.multiset, AMSR.interval, AMSR.multiset>, bool>
    {
      internal FirstMultisetMatcherB(AMSR.multiset firstState)
      {
        this.firstState = firstState;
      }

      public override bool Invoke(Tuple<AMSR.multiset, AMSR.interval, AMSR.multiset> tuple)
      {
        return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(tuple.Item1, firstState);
      }

      public AMSR.multiset firstState;
    }

    /// <summary>
    /// Returns a triple's target multiset, so mapping the outgoing triples of a state gives its set
    /// of successors.
    /// </summary>
    [System.Serializable]
    internal class ThirdItemSelectorB : FastFunc<Tuple<AMSR.multiset, AMSR.interval, AMSR.multiset>, AMSR.multiset>
    {
      internal ThirdItemSelectorB()
      {
      }

      public override AMSR.multiset Invoke(Tuple<AMSR.multiset, AMSR.interval, AMSR.multiset> tuple)
      {
        return tuple.Item3;
      }
    }

    /// <summary>
    /// Source test on multiset-keyed triples: true when the first item equals firstState.
    /// </summary>
    [System.Serializable]
    internal class FirstItemMultisetMatcher2 : FastFunc<Tuple<AMSR.multiset, AMSR.interval, AMSR.multiset>, bool>
    {
      internal FirstItemMultisetMatcher2(AMSR.multiset firstState)
      {
        this.firstState = firstState;
      }

      public override bool Invoke(Tuple<AMSR.multiset, AMSR.interval, AMSR.multiset> tuple)
      {
        return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(tuple.Item1, firstState);
      }

      public AMSR.multiset firstState;
    }

    /// <summary>
    /// Accepts multisets equal to target under F# generic equality.
    /// </summary>
    [System.Serializable]
    internal class MultisetEqualityFilterG : FastFunc<AMSR.multiset, bool>
    {
      internal MultisetEqualityFilterG(AMSR.multiset target)
      {
        this.target = target;
      }

      public override bool Invoke(AMSR.multiset el)
      {
        return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(el, target);
      }

      public AMSR.multiset target;
    }

    /// <summary>
    /// Keeps four-item transition tuples whose source is firstState.
    /// </summary>
    [System.Serializable]
    internal class FirstMultisetMatcherC : FastFunc<Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset>, bool>
    {
      internal FirstMultisetMatcherC(AMSR.multiset firstState)
      {
        this.firstState = firstState;
      }

      public override bool Invoke(Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset> tuple)
      {
        return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(tuple.Item1, firstState);
      }

      public AMSR.multiset firstState;
    }

    /// <summary>
    /// Equality test against the captured target multiset.
    /// </summary>
    [System.Serializable]
    internal class MultisetEqualityFilterH : FastFunc<AMSR.multiset, bool>
    {
      internal MultisetEqualityFilterH(AMSR.multiset target)
      {
        this.target = target;
      }

      public override bool Invoke(AMSR.multiset el)
      {
        return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(el, target);
      }

      public AMSR.multiset target;
    }

    /// <summary>
    /// Accepts a multiset equal to target.
    /// </summary>
    [System.Serializable]
    internal class MultisetEqualityFilterI : FastFunc<AMSR.multiset, bool>
    {
      internal MultisetEqualityFilterI(AMSR.multiset target)
      {
        this.target = target;
      }

      public override bool Invoke(AMSR.multiset el)
      {
        return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(el, target);
      }

      public AMSR.multiset target;
    }

    /// <summary>
    /// Selects transitions leaving firstState by their first item only.
    /// </summary>
    [System.Serializable]
    internal class FirstMultisetMatcherD : FastFunc<Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset>, bool>
    {
      internal FirstMultisetMatcherD(AMSR.multiset firstState)
      {
        this.firstState = firstState;
      }

      public override bool Invoke(Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset> tuple)
      {
        return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(tuple.Item1, firstState);
      }

      public AMSR.multiset firstState;
    }

    /// <summary>
    /// Sums the rate intervals of transition tuples bound by bound. Folding it over the transitions
    /// leaving one state gives that state's total interval; for [1, 2] and [0.5, 1] from [0, 0] the
    /// result is [1.5, 3].
    /// </summary>
    [System.Serializable]
    internal class ExitRateSumFold : OptimizedClosures.FastFunc2<AMSR.interval, Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset>, AMSR.interval>
    {
      internal ExitRateSumFold()
      {
      }

      public override AMSR.interval Invoke(AMSR.interval acc, Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset> tuple)
      {
        AMSR.interval item = tuple.Item3;
        return new AMSR.interval(acc.lowerBound + item.lowerBound, acc.upperBound + item.upperBound);
      }
    }

    /// <summary>
    /// Accepts only transitions from firstState to secondState; the target is checked only when the
    /// source matches.
    /// </summary>
    [System.Serializable]
    internal class MultisetPairMatcherB : FastFunc<Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset>, bool>
    {
      internal MultisetPairMatcherB(AMSR.multiset firstState, AMSR.multiset secondState)
      {
        this.firstState = firstState;
        this.secondState = secondState;
      }

      public override bool Invoke(Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset> tuple)
      {
        return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(tuple.Item1, firstState) && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(tuple.Item4, secondState);
      }

      public AMSR.multiset firstState;

      public AMSR.multiset secondState;
    }

    /// <summary>
    /// Adds interval bounds pairwise; over the transitions between two chosen states it gives the
    /// combined interval between them.
    /// </summary>
    [System.Serializable]
    internal class RateSumFold : OptimizedClosures.FastFunc2<AMSR.interval, Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset>, AMSR.interval>
    {
      internal RateSumFold()
      {
      }

      public override AMSR.interval Invoke(AMSR.interval acc, Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset> tuple)
      {
        AMSR.interval item = tuple.Item3;
        return new AMSR.interval(acc.lowerBound + item.lowerBound, acc.upperBound + item.upperBound);
      }
    }

    /// <summary>
    /// Keeps transition tuples whose source is firstState.
    /// </summary>
    [System.Serializable]
    internal class FirstMultisetMatcherE : FastFunc<Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset>, bool>
    {
      internal FirstMultisetMatcherE(AMSR.multiset firstState)
      {
        this.firstState = firstState;
      }

      public override bool Invoke(Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset> tuple)
      {
        return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(tuple.Item1, firstState);
      }

      public AMSR.multiset firstState;
    }

    /// <summary>
    /// Projects a transition tuple onto its target multiset.
    /// </summary>
    [System.Serializable]
    internal class FourthItemSelectorB : FastFunc<Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset>, AMSR.multiset>
    {
      internal FourthItemSelectorB()
      {
      }

      public override AMSR.multiset Invoke(Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset> tuple)
      {
        return tuple.Item4;
      }
    }

    /// <summary>
    /// Source-only test against firstState for four-item transition tuples.
    /// </summary>
    [System.Serializable]
    internal class FirstMultisetMatcherF : FastFunc<Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset>, bool>
    {
      internal FirstMultisetMatcherF(AMSR.multiset firstState)
      {
        this.firstState = firstState;
      }

      public override bool Invoke(Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset> tuple)
      {
        return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(tuple.Item1, firstState);
      }

      public AMSR.multiset firstState;
    }

    /// <summary>
    /// Matches the transitions from firstState to secondState.
    /// </summary>
    [System.Serializable]
    internal class MultisetPairMatcherC : FastFunc<Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset>, bool>
    {
      internal MultisetPairMatcherC(AMSR.multiset firstState, AMSR.multiset secondState)
      {
        this.firstState = firstState;
        this.secondState = secondState;
      }

      public override bool Invoke(Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset> tuple)
      {
        return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(tuple.Item1, firstState) && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(tuple.Item4, secondState);
      }

      public AMSR.multiset firstState;

      public AMSR.multiset secondState;
    }

    /// <summary>
    /// Predicate for equality with the captured target.
    /// </summary>
    [System.Serializable]
    internal class MultisetEqualityFilterJ : FastFunc<AMSR.multiset, bool>
    {
      internal MultisetEqualityFilterJ(AMSR.multiset target)
      {
        this.target = target;
      }

      public override bool Invoke(AMSR.multiset el)
      {
        return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(el, target);
      }

      public AMSR.multiset target;
    }

    /// <summary>
    /// Accepts multisets equal to target.
    /// </summary>
    [System.Serializable]
    internal class MultisetEqualityFilterK : FastFunc<AMSR.multiset, bool>
    {
      internal MultisetEqualityFilterK(AMSR.multiset target)
      {
        this.target = target;
      }

      public override bool Invoke(AMSR.multiset el)
      {
        return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(el, target);
      }

      public AMSR.multiset target;
    }

    /// <summary>
    /// Keeps transition tuples leaving firstState.
    /// </summary>
    [System.Serializable]
    internal class FirstMultisetMatcherG : FastFunc<Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset>, bool>
    {
      internal FirstMultisetMatcherG(AMSR.multiset firstState)
      {
        this.firstState = firstState;
      }

      public override bool Invoke(Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset> tuple)
      {
        return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(tuple.Item1, firstState);
      }

      public AMSR.multiset firstState;
    }

    /// <summary>
    /// Adds rate intervals bound by bound; from [0, 0] over [0.2, 0.3] and [0.1, 0.1] it gives
    /// [0.3, 0.4].
    /// </summary>
    [System.Serializable]
    internal class RelationExitRateSumFold : OptimizedClosures.FastFunc2<AMSR.interval, Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset>, AMSR.interval>
    {
      internal RelationExitRateSumFold()
      {
      }

      public override AMSR.interval Invoke(AMSR.interval acc, Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset> tuple)
      {
        AMSR.interval item = tuple.Item3;
        return new AMSR.interval(acc.lowerBound + item.lowerBound, acc.upperBound + item.upperBound);
      }
    }

    /// <summary>
    /// Accepts transitions from firstState to secondState, testing the source first.
    /// </summary>
    [System.Serializable]
    internal class MultisetPairMatcherD : FastFunc<Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset>, bool>
    {
      internal MultisetPairMatcherD(AMSR.multiset firstState, AMSR.multiset secondState)
      {
        this.firstState = firstState;
        this.secondState = secondState;
      }

      public override bool Invoke(Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset> tuple)
      {
        return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(tuple.Item1, firstState) && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(tuple.Item4, secondState);
      }

      public AMSR.multiset firstState;

      public AMSR.multiset secondState;
    }

    /// <summary>
    /// Sums the intervals of the tuples it is folded over; an empty set gives back the seed.
    /// </summary>
    [System.Serializable]
    internal class RelationRateSumFold : OptimizedClosures.FastFunc2<AMSR.interval, Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset>, AMSR.interval>
    {
      internal RelationRateSumFold()
      {
      }

      public override AMSR.interval Invoke(AMSR.interval acc, Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset> tuple)
      {
        AMSR.interval item = tuple.Item3;
        return new AMSR.interval(acc.lowerBound + item.lowerBound, acc.upperBound + item.upperBound);
      }
    }

    /// <summary>
    /// Source filter on four-item transition tuples.
    /// </summary>
    [System.Serializable]
    internal class FirstMultisetMatcherH : FastFunc<Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset>, bool>
    {
      internal FirstMultisetMatcherH(AMSR.multiset firstState)
      {
        this.firstState = firstState;
      }

      public override bool Invoke(Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset> tuple)
      {
        return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(tuple.Item1, firstState);
      }

      public AMSR.multiset firstState;
    }

    /// <summary>
    /// Returns the target multiset of a transition tuple.
    /// </summary>
    [System.Serializable]
    internal class FourthItemExtractorB : FastFunc<Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset>, AMSR.multiset>
    {
      internal FourthItemExtractorB()
      {
      }

      public override AMSR.multiset Invoke(Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset> tuple)
      {
        return tuple.Item4;
      }
    }

    /// <summary>
    /// Keeps the transitions whose source equals firstState.
    /// </summary>
    [System.Serializable]
    internal class FirstItemMultisetMatcherB : FastFunc<Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset>, bool>
    {
      internal FirstItemMultisetMatcherB(AMSR.multiset firstState)
      {
        this.firstState = firstState;
      }

      public override bool Invoke(Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset> tuple)
      {
        return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(tuple.Item1, firstState);
      }

      public AMSR.multiset firstState;
    }

    /// <summary>
    /// Ordered-pair matcher: both the source and the target must equal the captured states.
    /// </summary>
    [System.Serializable]
    internal class MultisetPairMatcherE : FastFunc<Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset>, bool>
    {
      internal MultisetPairMatcherE(AMSR.multiset firstState, AMSR.multiset secondState)
      {
        this.firstState = firstState;
        this.secondState = secondState;
      }

      public override bool Invoke(Tuple<AMSR.multiset, int, AMSR.interval, AMSR.multiset> tuple)
      {
        return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(tuple.Item1, firstState) && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(tuple.Item4, secondState);
      }

      public AMSR.multiset firstState;

      public AMSR.multiset secondState;
    }

    /// <summary>
    /// Fold step over paired integers that stays true only while every pair is equal; from true
    /// over (1, 1), (2, 3) it ends false. Folded over two multisets' counts, it tests that they
    /// match coordinate by coordinate.
    /// </summary>
    [System.Serializable]
    internal class EqualityFold : OptimizedClosures.FastFunc3<bool, int, int, bool>
    {
      internal EqualityFold()
      {
      }

      public override bool Invoke(bool acc, int el1, int el2)
      {
        return acc && el1 == el2;
      }
    }

    /// <summary>
    /// Yields 0 through multiset.elements.Length minus one; for two elements it yields 0 and 1.
    /// </summary>
    [System.Serializable]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto), System.Runtime.CompilerServices.SpecialName, CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class MultisetSequence : SequenceExpressionHelpers.GeneratedSequenceBase<int>
    {
      public MultisetSequence(AMSR.multiset multiset, int upperBound, int pc, int current)
      {
        this.multiset = multiset;
        this.upperBound = upperBound;
        this.pc = pc;
        this.current = current;
      }

      public override int GenerateNext(ref IEnumerable<int> next)
      {
        switch (this.pc)
        {
          case 2:
            this.upperBound = 0;
            this.pc = 3;
            break;
          case 3:
            break;
          default:
            this.upperBound = this.multiset.elements.Length - 1;
            this.pc = 2;
            next = Operators.OperatorIntrinsics.RangeInt32(0, 1, this.upperBound);
            return 2;
        }

        this.current = 0;
        return 0;
      }

      public override void Close()
      {
        this.pc = 3;
        this.current = 0;
      }

      public override bool CheckClose
      {
        get
        {
          return false;
        }
      }

      [System.Diagnostics.DebuggerNonUserCode]
      public override int LastGenerated
      {
        get
        {
          return this.current;
        }
      }

      [System.Diagnostics.DebuggerNonUserCode]
      public override IEnumerator<int> GetFreshEnumerator()
      {
        return new MdpSetOperations.MultisetSequence(this.multiset, 0, 0, 0);
      }

      public AMSR.multiset multiset;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int upperBound;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int pc;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int current;
    }

    /// <summary>
    /// Index sequence over multiset.elements, recomputed for each enumeration.
    /// </summary>
    [System.Serializable]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto), System.Runtime.CompilerServices.SpecialName, CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class MultisetSequenceB : SequenceExpressionHelpers.GeneratedSequenceBase<int>
    {
      public MultisetSequenceB(AMSR.multiset multiset, int upperBound, int pc, int current)
      {
        this.multiset = multiset;
        this.upperBound = upperBound;
        this.pc = pc;
        this.current = current;
      }

      public override int GenerateNext(ref IEnumerable<int> next)
      {
        switch (this.pc)
        {
          case 2:
            this.upperBound = 0;
            this.pc = 3;
            break;
          case 3:
            break;
          default:
            this.upperBound = this.multiset.elements.Length - 1;
            this.pc = 2;
            next = Operators.OperatorIntrinsics.RangeInt32(0, 1, this.upperBound);
            return 2;
        }

        this.current = 0;
        return 0;
      }

      public override void Close()
      {
        this.pc = 3;
        this.current = 0;
      }

      public override bool CheckClose
      {
        get
        {
          return false;
        }
      }

      [System.Diagnostics.DebuggerNonUserCode]
      public override int LastGenerated
      {
        get
        {
          return this.current;
        }
      }

      [System.Diagnostics.DebuggerNonUserCode]
      public override IEnumerator<int> GetFreshEnumerator()
      {
        return new MdpSetOperations.MultisetSequenceB(this.multiset, 0, 0, 0);
      }

      public AMSR.multiset multiset;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int upperBound;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int pc;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int current;
    }

    /// <summary>
    /// Yields each valid element position of multiset in ascending order; it yields nothing for an
    /// empty array.
    /// </summary>
    [System.Serializable]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto), System.Runtime.CompilerServices.SpecialName, CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class MultisetSequenceC : SequenceExpressionHelpers.GeneratedSequenceBase<int>
    {
      public MultisetSequenceC(AMSR.multiset multiset, int upperBound, int pc, int current)
      {
        this.multiset = multiset;
        this.upperBound = upperBound;
        this.pc = pc;
        this.current = current;
      }

      public override int GenerateNext(ref IEnumerable<int> next)
      {
        switch (this.pc)
        {
          case 2:
            this.upperBound = 0;
            this.pc = 3;
            break;
          case 3:
            break;
          default:
            this.upperBound = this.multiset.elements.Length - 1;
            this.pc = 2;
            next = Operators.OperatorIntrinsics.RangeInt32(0, 1, this.upperBound);
            return 2;
        }

        this.current = 0;
        return 0;
      }

      public override void Close()
      {
        this.pc = 3;
        this.current = 0;
      }

      public override bool CheckClose
      {
        get
        {
          return false;
        }
      }

      [System.Diagnostics.DebuggerNonUserCode]
      public override int LastGenerated
      {
        get
        {
          return this.current;
        }
      }

      [System.Diagnostics.DebuggerNonUserCode]
      public override IEnumerator<int> GetFreshEnumerator()
      {
        return new MdpSetOperations.MultisetSequenceC(this.multiset, 0, 0, 0);
      }

      public AMSR.multiset multiset;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int upperBound;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int pc;

      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public int current;
    }

    /// <summary>
    /// Fold step that is true only if every first value is at most its paired second value; from
    /// true over (0, 1), (2, 2) it stays true, and over (3, 1) it turns false.
    /// </summary>
    [System.Serializable]
    internal class LessOrEqualFold : OptimizedClosures.FastFunc3<bool, int, int, bool>
    {
      internal LessOrEqualFold()
      {
      }

      public override bool Invoke(bool acc, int el1, int el2)
      {
        return acc && el1 <= el2;
      }
    }

    /// <summary>
    /// Adds integers; from 0 over 2, 5, 3 it gives 10. In an unchecked context a total past
    /// int.MaxValue wraps to a negative value.
    /// </summary>
    [System.Serializable]
    internal class IntegerSumFold : OptimizedClosures.FastFunc2<int, int, int>
    {
      internal IntegerSumFold()
      {
      }

      public override int Invoke(int acc, int el)
      {
        return acc + el;
      }
    }
  }
}
