/*
 * Defines the data types of a Markov-chain model. These are a multiset that counts occurrences per
 * symbol index and renders them as PRISM-style text, a property record, a state id, a closed
 * interval with addition and equality, a two-way SymbolTable between integer slots and symbols,
 * and MyMath, a log-gamma helper whose constants come from Analysis.MdpSetOperations. The multiset
 * renderers that take a SymbolTable read the name for count i from slot i. The table must hold a
 * symbol at every index the multiset uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace AMSR
{
    [Serializable()]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public class multiset : System.IComparable
    {
        /// <summary>
        /// One count per symbol index, so the array length is the number of symbols, not the number
        /// of items. The array-taking constructor stores the caller's array itself, so later writes
        /// through either reference are shared.
        /// </summary>
        internal int[] elements;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public int[] Elements
        {
            get
            {
                return this.elements;
            }
        }

        [OverloadID("ctor1")]
        public multiset(int size)
        {
            // Starts with size zero counts, an empty multiset over size symbols.
            this.elements = ArrayModule.create<int>(size, 0);
        }

        [OverloadID("ctor2")]
        public multiset(int[] array)
        {
            this.elements = array;
        }

        public void add(int i)
        {
            // Increments the count at index i. An index outside the array throws
            // IndexOutOfRangeException.
            this.elements[i] = this.elements[i] + 1;
        }

        public void add(int i, int t)
        {
            this.elements[i] = this.elements[i] + t;
        }

        /// <summary>
        /// Counts slots, not items, so it always equals the array length. For counts {2,0,3} it
        /// gives 3 even though five items are held.
        /// </summary>
        public int size
        {
            get
            {
                return Enumerable.Count(this.elements);
            }
        }

        public int cardinality
        {
            get
            {
                // Folds IntegerSumFold over the counts, starting from 0.
                return ArrayModule.fold<int, int>(new Analysis.MdpSetOperations.IntegerSumFold(), 0, this.elements);
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("[");
            // For counts {2,0,3} this yields "[ 2 0 3]", with each count preceded by a space.
            for (int i = 0; i < this.elements.Length; i++)
                sb.Append(" " + this.elements[i]);
            return sb.Append("]").ToString();
        }

        public string ToPRISMInitString(SymbolTable<string> symbols)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < this.elements.Length; i++)
            {
                // Looks up the name of index i. An index with no symbol makes get return null, so
                // reading Value throws. For names a, b and counts {2,0} this builds "a=2,b=0,".
                sb.Append(((symbols.get(i)).Value + "=") + ((this.elements[i])) + ",");
            }
            if ((this.elements.Length > 0))
            {
                // Drops the trailing comma, giving "a=2,b=0". The length guard keeps an empty
                // multiset from removing a character that was never appended.
                sb.Remove((sb.Length - 1), 1);
            }
	      
            return sb.Append("").ToString();
        }

        public string ToPRISMString()
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < this.elements.Length; i++)
            {
                // Counts only, comma separated. {2,0,3} becomes "2,0,3".
                sb.Append(((this.elements[i])) + ",");
            }
            if (this.elements.Length > 0)
            {
                sb.Remove(sb.Length - 1, 1);
            }
	      
            return sb.Append("").ToString();
        }

        public string ToPRISMString2(string[] symbols)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < this.elements.Length; i++)
            {
                // Each term is " (name=count) &". Removing the last character drops only the final
                // '&', so {2,0} over x, y gives " (x=2) & (y=0) " with a trailing space.
                sb.Append(" (" + symbols[i] + "=" + (this.elements[i]) + ") &");
            }
            if (this.elements.Length > 0)
            {
                sb.Remove(sb.Length - 1, 1);
            }
	      
            return sb.Append("").ToString();
        }

        public string ToString(SymbolTable<string> symbols)
        {
            StringBuilder sb = new StringBuilder("[");
            for (int i = 0; i < this.elements.Length; i++)
            {
                int t = this.elements[i];
                // Zero counts are skipped. {2,0,3} over a, b, c gives "[ a*2 c*3]", and that
                // output no longer shows how many slots exist.
                if (t != 0)
                    sb.Append(" " + ((symbols.get(i)).Value) + "*" + (this.elements[i]));
            }
            return sb.Append("]").ToString();
        }

        public static bool submultiset(AMSR.multiset m1, AMSR.multiset m2)
        {
            // Multisets of different lengths return false without folding. Otherwise the count
            // pairs are folded with LessOrEqualFold, starting from true.
            if (m1.elements.Length == m2.elements.Length)
            {
                return ArrayModule.fold2<bool, int, int>(new Analysis.MdpSetOperations.LessOrEqualFold(), true, m1.elements, m2.elements);
            }
            else
                return false;
        }

        override public bool Equals(object y)
        {
            AMSR.multiset that = y as AMSR.multiset;
            if (that != null)
            {
                if (this.elements.Length == that.elements.Length)
                {
                    // Equal only when lengths match and every count is the same; GetHashCode below
                    // hashes the counts, so equal multisets hash alike.
                    return ArrayModule.fold2<bool, int, int>(new Analysis.MdpSetOperations.EqualityFold(), true, this.elements, that.elements);
                }
                else
                    return false;
            }
            else
                return false;
        }

        public override int GetHashCode()
        {
            // Starts from the length and mixes in each count. For {1,2}: 2, then 2*31+1=63, then
            // 63*31+2=1955. Large values wrap around silently in the default unchecked context.
            int hash = this.elements.Length;
            for (int i = 0; i < this.elements.Length; i++)
                hash = hash * 31 + this.elements[i];
            return hash;
        }

        int IComparable.CompareTo(object y)
        {
            AMSR.multiset that = y as AMSR.multiset;
            if (that != null)
            {
                // Orders by F# generic structural comparison of the count arrays. Any object that
                // is not a multiset, including null, compares as -1.
                return LanguagePrimitives.HashCompare.GenericComparisonIntrinsic<int[]>(this.elements, that.elements);
            }
            else
                return -1;
        }
    }

    [Serializable()]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public class property
    {
        public int id;
        public Relation relation;
        public int value;
        public string decl_string;

        /// <summary>
        /// Stores the four values as given, with no validation of id or value.
        /// </summary>
        public property(int id, Relation relation, int value, string decl_string)
        {
            this.id = id;
            this.relation = relation;
            this.value = value;
            this.decl_string = decl_string;
        }

        /// <summary>
        /// Defaults are id 0, Relation.equal, value 0 and an empty declaration string.
        /// </summary>
        public property()
        {
            this.id = 0;
            this.relation = Relation.equal;
            this.value = 0;
            this.decl_string = "";
        }

        public void toPrismProperty()
        {
            
        }
    }

    [Serializable()]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public class state
    {
        /// <summary>
        /// A state is identified only by this integer, which is exposed through id and never
        /// changed after construction.
        /// </summary>
        internal int stateId;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public int id
        {
            get
            {
                return this.stateId;
            }
        }

        public state(int id)
        {
            this.stateId = id;
        }
    }

    [Serializable()]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class interval : System.IComparable
    {
        /// <summary>
        /// Bounds are kept as given. Nothing here checks that lowerBound does not exceed
        /// upperBound.
        /// </summary>
        internal double lowerBound;
        internal double upperBound;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public double low
        {
            get
            {
                return this.lowerBound;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public double up
        {
            get
            {
                return this.upperBound;
            }
        }

        public override string ToString()
        {
            return "[" + this.lowerBound + "," + this.upperBound + "]";
        }

        public string ToFractionString()
        {
            // Bounds of 0, 1 and -1 print as plain numbers. Any other bound goes through
            // Model.fractionString.
            return "[" + ((((this.lowerBound == 0) || (this.lowerBound == 1)) || (this.lowerBound == -1)) ? ((this.lowerBound).ToString()) : Model.fractionString(this.lowerBound)) + "," + ((((this.upperBound == 0) || (this.upperBound == 1)) || (this.upperBound == -1)) ? ((this.upperBound).ToString()) : Model.fractionString(this.upperBound)) + "]";
        }

        public double get_Item(int i)
        {
            // Indexes the interval like a pair: 0 is the lower bound, 1 the upper. Any other index
            // calls failwith, which throws an exception with an empty message.
            switch (i)
            {
                case 0:
                    return this.lowerBound;
                case 1:
                    return this.upperBound;
                default:
                    return Operators.failwith<double>("");
            }
        }

        public static AMSR.interval add(AMSR.interval i1, AMSR.interval i2)
        {
            // Adds bounds component-wise. [0.1,0.2] plus [0.3,0.4] gives roughly [0.4,0.6],
            // subject to floating-point rounding.
            return new interval(i1.lowerBound + i2.lowerBound, i1.upperBound + i2.upperBound);
        }

        public override int GetHashCode()
        {
            // Hashes the bounds that Equals compares, so equal intervals hash alike.
            return this.lowerBound.GetHashCode() * 31 + this.upperBound.GetHashCode();
        }

        override public bool Equals(object y)
        {
            AMSR.interval that = y as AMSR.interval;
            if (that != null)
            {
                // Uses exact double equality on both bounds, so values that differ only by
                // rounding are unequal. A NaN bound never equals itself.
                if ((this.lowerBound == that.lowerBound))
                {
                    return (this.upperBound == that.upperBound);
                }
                else
                    return false;
            }
            else
                return false;
        }

        int IComparable.CompareTo(object y)
        {
            AMSR.interval that = y as AMSR.interval;
            if (that != null)
            {
                // Returns 0 only when both bounds match exactly and 1 for every other interval,
                // whichever one is larger. A non-interval gives -1.
                if ((this.lowerBound == that.lowerBound))
                {
                    if ((this.upperBound == that.upperBound))
                        return 0;
                    else
                        return 1;
                }
                else
                    return 1;
            }
            else
                return -1;
        }
    }

    [Serializable()]
    [CompilationMapping(SourceConstructFlags.ObjectType)]

    public class SymbolTable<T>
    {
        /// <summary>
        /// table maps a slot to its symbol. inverse_table maps a symbol to its slot plus one, and
        /// every lookup below subtracts that one.
        /// </summary>
        public Dictionary<int, T> table;
        public Dictionary<T, int> inverse_table;
        public SymbolTable()
        {
            this.table = new Dictionary<int, T>();
            this.inverse_table = new Dictionary<T, int>();
        }

        public Option<T> get(int i)
        {
            // An unknown slot yields null rather than an Option, so callers must check before
            // reading Value.
            if (this.table.TryGetValue(i, out T some))
            {
                return  new Option<T>(some);
            }
            else
                return null;
        }

        public Option<int> inverse_get(T i)
        {
            if (this.inverse_table.TryGetValue(i, out int some))
            {
                // Undoes the stored offset: a symbol recorded as 3 sits in slot 2.
                return  new Option<int>(some-1);
            }
            else
                return null;
        }

        public int add(T elem)
        {
            // A symbol already present returns its existing slot, so adding a duplicate changes
            // nothing. For example, adding a and then b gives slots 0 and 1. After a is removed,
            // adding c reuses slot 0.
            if (this.inverse_table.TryGetValue(elem, out int some))
                return some-1;
            else
            {
                // The new symbol takes the first free slot, one a removed symbol may have left;
                // the inverse entry records slot plus one.
                int slot = 0;
                while (this.table.ContainsKey(slot)) slot++;
                this.table.Add(slot, elem);
                this.inverse_table.Add(elem, slot + 1);
                return slot;
            }
        }

        public void remove(T elem)
        {
            // Removes both directions, using the offset value to find the slot. An unknown symbol
            // is ignored.
            if (this.inverse_table.TryGetValue(elem, out int some))
            {
                _ = this.inverse_table.Remove(elem);
                _ = this.table.Remove(some - 1);
                return;
            }
            else
                return;
        }
    }

    [CompilationMapping(SourceConstructFlags.Module)]
    public static class MyMath
    {
        /// <summary>
        /// Needs at least eleven coefficients in Gamma_dk, since the loop bound is the literal 11
        /// and not Gamma_n. Term i adds Gamma_dk[i]/(z+i-1).
        /// </summary>
        internal static double LogGamma(double z)
        {
            double sum = Gamma_dk[0];
            for (int i = 1; i < 11; i++)
            {
                sum = sum + Gamma_dk[i] / (z + (i - 1));
            }
            // Log of the Lanczos-style sum plus the scaling terms; expects z above 0.5 so the
            // logarithm's argument stays positive.
            return Math.Log(sum) + Math.Log(2) + 0.5 * Math.Log(Math.E / Math.PI) + (z - 0.5) * Math.Log((z - 0.5 + Gamma_r) / Math.E);
        }

        /// <summary>
        /// Each property here returns the matching member of Analysis.MdpSetOperations on every
        /// read, so MyMath holds no values of its own.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Value)]
        public static double PI
        {
            get
            {
                return Analysis.MdpSetOperations.Pi;
            }
        }

        [CompilationMapping(SourceConstructFlags.Value)]
        public static double E
        {
            get
            {
                return Analysis.MdpSetOperations.E;
            }
        }

        [CompilationMapping(SourceConstructFlags.Value)]
        public static int Gamma_n
        {
            get
            {
                return Analysis.MdpSetOperations.LanczosTermCount;
            }
        }

        [CompilationMapping(SourceConstructFlags.Value)]
        public static double Gamma_r
        {
            get
            {
                return Analysis.MdpSetOperations.GammaShift;
            }
        }

        /// <summary>
        /// LogGamma indexes this array on each loop step, so its length and order must match the
        /// term formula there.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Value)]
        public static double[] Gamma_dk
        {
            get
            {
                return Analysis.MdpSetOperations.LanczosCoefficients;
            }
        }
    }
}
