// Stand-in for the F# 1.9 runtime (FSharp.Core): the members of Microsoft.FSharp.Collections that
// the project's files call.
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Core;

namespace Microsoft.FSharp.Collections
{
    /// <summary>
    /// An immutable set. Some element types answer CompareTo with only 0 or 1, so membership is found
    /// by comparing with every element; a new element goes before the first element it compares
    /// below, else at the end.
    /// </summary>
    [Serializable]
    public sealed class Set<T> : IEnumerable<T>, IComparable
    {
        private readonly List<T> items;

        internal Set(List<T> items)
        {
            this.items = items;
        }

        public int Count
        {
            get { return items.Count; }
        }

        /// <summary>
        /// Membership is a linear scan against every element, unlike FSharp.Core's sets, which
        /// search a balanced tree by ordering in logarithmic time.
        /// </summary>
        internal int IndexOf(T value)
        {
            for (int i = 0; i < items.Count; i++)
                if (LanguagePrimitives.HashCompare.GenericComparisonIntrinsic(items[i], value) == 0)
                    return i;
            return -1;
        }

        public Set<T> Add(T value)
        {
            if (IndexOf(value) >= 0)
                return this;
            var list = new List<T>(items);
            int at = list.FindIndex(x => LanguagePrimitives.HashCompare.GenericComparisonIntrinsic(value, x) < 0);
            list.Insert(at < 0 ? list.Count : at, value);
            return new Set<T>(list);
        }

        public Set<T> Remove(T value)
        {
            int at = IndexOf(value);
            if (at < 0)
                return this;
            var list = new List<T>(items);
            list.RemoveAt(at);
            return new Set<T>(list);
        }

        public override bool Equals(object obj)
        {
            var other = obj as Set<T>;
            return other != null && other.Count == Count && items.TrueForAll(x => other.IndexOf(x) >= 0);
        }

        public override int GetHashCode()
        {
            return Count;
        }

        public int CompareTo(object obj)
        {
            var other = (Set<T>)obj;
            if (Equals(other))
                return 0;
            // Two different sets of the same size compare as 1 both ways, e.g. {1} against {2} and
            // {2} against {1}, unlike FSharp.Core, where set comparison is a total order over the
            // sorted elements.
            return Count < other.Count ? -1 : 1;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public static class SetModule
    {
        public static Set<T> empty<T>()
        {
            return new Set<T>(new List<T>());
        }

        public static Set<T> singleton<T>(T value)
        {
            return empty<T>().Add(value);
        }

        public static Set<T> filter<T>(FastFunc<T, bool> predicate, Set<T> set)
        {
            var list = new List<T>();
            foreach (T x in set)
                if (predicate.Invoke(x))
                    list.Add(x);
            return new Set<T>(list);
        }

        public static Set<U> map<T, U>(FastFunc<T, U> mapping, Set<T> set)
        {
            Set<U> result = empty<U>();
            foreach (T x in set)
                result = result.Add(mapping.Invoke(x));
            return result;
        }

        public static State fold<State, T>(FastFunc<State, FastFunc<T, State>> folder, State state, Set<T> set)
        {
            return SeqModule.fold(folder, state, set);
        }

        public static T[] to_array<T>(Set<T> set)
        {
            return new List<T>(set).ToArray();
        }

        public static Set<T> of_array<T>(T[] array)
        {
            Set<T> result = empty<T>();
            foreach (T x in array)
                result = result.Add(x);
            return result;
        }

        public static Set<T> unionMany<T>(IEnumerable<Set<T>> sets)
        {
            Set<T> result = empty<T>();
            foreach (Set<T> set in sets)
                foreach (T x in set)
                    result = result.Add(x);
            return result;
        }
    }

    public static class ArrayModule
    {
        public static T[] create<T>(int count, T value)
        {
            var array = new T[count];
            Array.Fill(array, value);
            return array;
        }

        public static State fold<State, T>(FastFunc<State, FastFunc<T, State>> folder, State state, T[] array)
        {
            return SeqModule.fold(folder, state, array);
        }

        public static State fold2<State, T1, T2>(FastFunc<State, FastFunc<T1, FastFunc<T2, State>>> folder, State state, T1[] array1, T2[] array2)
        {
            if (array1.Length != array2.Length)
                throw new ArgumentException("The arrays have different lengths.");
            var f = folder as OptimizedClosures.FastFunc3<State, T1, T2, State>;
            for (int i = 0; i < array1.Length; i++)
                state = f != null ? f.Invoke(state, array1[i], array2[i]) : folder.Invoke(state).Invoke(array1[i]).Invoke(array2[i]);
            return state;
        }

        /// <summary>The index of the first item that satisfies the predicate.</summary>
        public static int findIndex<T>(FastFunc<T, bool> predicate, T[] array)
        {
            for (int i = 0; i < array.Length; i++)
                if (predicate.Invoke(array[i]))
                    return i;
            throw new KeyNotFoundException("An index satisfying the predicate was not found in the collection.");
        }
    }

    public static class SeqModule
    {
        public static bool exists<T>(FastFunc<T, bool> predicate, IEnumerable<T> source)
        {
            foreach (T x in source)
                if (predicate.Invoke(x))
                    return true;
            return false;
        }

        internal static State fold<State, T>(FastFunc<State, FastFunc<T, State>> folder, State state, IEnumerable<T> source)
        {
            var f = folder as OptimizedClosures.FastFunc2<State, T, State>;
            foreach (T x in source)
                state = f != null ? f.Invoke(state, x) : folder.Invoke(state).Invoke(x);
            return state;
        }
    }

    public static class SequenceExpressionHelpers
    {
        /// <summary>
        /// The base of compiled sequence expressions. GenerateNext answers 0 at the end, 1 to yield
        /// LastGenerated, 2 to yield every item of next before it is called again.
        /// </summary>
        [Serializable]
        public abstract class GeneratedSequenceBase<T> : IEnumerable<T>, IEnumerator<T>
        {
            private IEnumerator<T> inner;
            private bool fromInner;

            public abstract int GenerateNext(ref IEnumerable<T> next);

            public abstract IEnumerator<T> GetFreshEnumerator();

            public abstract T LastGenerated { get; }

            public abstract void Close();

            public abstract bool CheckClose { get; }

            public IEnumerator<T> GetEnumerator()
            {
                return GetFreshEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            public bool MoveNext()
            {
                while (true)
                {
                    if (inner != null)
                    {
                        if (inner.MoveNext())
                        {
                            fromInner = true;
                            return true;
                        }
                        inner.Dispose();
                        inner = null;
                    }
                    fromInner = false;
                    IEnumerable<T> next = null;
                    switch (GenerateNext(ref next))
                    {
                        case 0:
                            return false;
                        case 1:
                            return true;
                        default:
                            inner = next.GetEnumerator();
                            break;
                    }
                }
            }

            public T Current
            {
                get { return fromInner ? inner.Current : LastGenerated; }
            }

            object IEnumerator.Current
            {
                get { return Current; }
            }

            public void Reset()
            {
                throw new NotSupportedException();
            }

            public void Dispose()
            {
                if (inner != null)
                {
                    inner.Dispose();
                    inner = null;
                }
                Close();
            }
        }
    }
}
