using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Analysis
{
  static partial class MdpSetOperations
  {
    /// <summary>
    /// Probabilities within this distance count as equal, as in mdp_alternative.
    /// </summary>
    internal const double Epsilon = 0.00000000001;

    internal sealed partial class AlternativeCombinationSequence
    {
      /// <summary>
      /// Walks the positions of l_array. The tuple there takes its lower bound (pc 2) and then its
      /// upper bound (pc 3), each only when the rest can still make the total 1, and each yields the
      /// combinations of the rest; the last tuple left takes what remains. pc 1 marks the end.
      /// </summary>
      public override int GenerateNext(ref IEnumerable<Set<Set<AMSR.mdp_alternative>>> next)
      {
        switch (this.pc)
        {
          case 0:
            this.enumerator = new MdpSetOperations.ItemSequence(this.l_array, 0, 0, 0).GetEnumerator();
            this.pc = 2;
            break;
          case 3:
            this.pc = 2;
            if (this.Choose(this.l_array[this.index].Item2.up))
              return 1;
            break;
          case 1:
          case 4:
            this.current = null;
            return 0;
        }

        while (this.enumerator.MoveNext())
        {
          this.index = this.enumerator.Current;
          Tuple<int, AMSR.interval, int> x = this.l_array[this.index];
          if (this.l_array.Length == 1)
          {
            double p = 1 - this.accumulator;
            if (x.Item2.low - Epsilon <= p && p <= x.Item2.up + Epsilon && this.Choose(p))
              return 1;
            continue;
          }
          this.pc = 3;
          if (this.Choose(x.Item2.low))
            return 1;
          this.pc = 2;
          if (this.Choose(x.Item2.up))
            return 1;
        }

        this.pc = 1;
        LanguagePrimitives.IntrinsicFunctions.Dispose(this.enumerator);
        this.current = null;
        return 0;
      }

      /// <summary>
      /// Gives the tuple at index the probability b when the rest can still make the total 1, and
      /// then holds the combinations of the rest in current.
      /// </summary>
      private bool Choose(double b)
      {
        Tuple<int, AMSR.interval, int> x = this.l_array[this.index];
        Set<Tuple<int, AMSR.interval, int>> rest = SetModule.filter(new MdpSetOperations.TupleDifferenceFilter(x), SetModule.of_array(this.l_array));
        double total = this.accumulator + b;
        if (rest.Count > 0 && (total + SetModule.fold(new MdpSetOperations.IntervalLowerFold(), 0d, rest) > 1 + Epsilon
            || total + SetModule.fold(new MdpSetOperations.IntervalUpperFold(), 0d, rest) < 1 - Epsilon))
          return false;
        this.current = MdpSetOperations.EnumerateCombinations(rest, total, this.partial_res.Add(new AMSR.mdp_alternative(b, x.Item3)), this.selection);
        return true;
      }
    }
  }
}
