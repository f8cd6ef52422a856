// Stand-in for the F# 1.9 runtime (FSharp.Core): the members of Microsoft.FSharp.Core that the
// project's files call. No registry serves that runtime, and today's FSharp.Core renamed this API.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.FSharp.Core
{
    /// <summary>A function value: F# closures derive from it and override Invoke.</summary>
    [Serializable]
    public abstract class FastFunc<T, U>
    {
        public abstract U Invoke(T arg);
    }

    public static class OptimizedClosures
    {
        /// <summary>A curried two-argument function whose two-argument Invoke does the work.</summary>
        [Serializable]
        public abstract class FastFunc2<T1, T2, U> : FastFunc<T1, FastFunc<T2, U>>
        {
            public abstract U Invoke(T1 arg1, T2 arg2);

            public override FastFunc<T2, U> Invoke(T1 arg1)
            {
                return new Applied(this, arg1);
            }

            [Serializable]
            private class Applied : FastFunc<T2, U>
            {
                private readonly FastFunc2<T1, T2, U> f;
                private readonly T1 arg1;

                internal Applied(FastFunc2<T1, T2, U> f, T1 arg1)
                {
                    this.f = f;
                    this.arg1 = arg1;
                }

                public override U Invoke(T2 arg2)
                {
                    return f.Invoke(arg1, arg2);
                }
            }
        }

        /// <summary>A curried three-argument function whose three-argument Invoke does the work.</summary>
        [Serializable]
        public abstract class FastFunc3<T1, T2, T3, U> : FastFunc<T1, FastFunc<T2, FastFunc<T3, U>>>
        {
            public abstract U Invoke(T1 arg1, T2 arg2, T3 arg3);

            public override FastFunc<T2, FastFunc<T3, U>> Invoke(T1 arg1)
            {
                return new Applied(this, arg1);
            }

            [Serializable]
            private class Applied : FastFunc2<T2, T3, U>
            {
                private readonly FastFunc3<T1, T2, T3, U> f;
                private readonly T1 arg1;

                internal Applied(FastFunc3<T1, T2, T3, U> f, T1 arg1)
                {
                    this.f = f;
                    this.arg1 = arg1;
                }

                public override U Invoke(T2 arg2, T3 arg3)
                {
                    return f.Invoke(arg1, arg2, arg3);
                }
            }
        }
    }

    /// <summary>The unit type; null is its only value.</summary>
    [Serializable]
    public sealed class Unit
    {
        private Unit()
        {
        }
    }

    /// <summary>An option: null is None, an instance is Some(Value).</summary>
    [Serializable]
    public sealed class Option<T>
    {
        private readonly T value;

        public Option(T value)
        {
            this.value = value;
        }

        public T Value
        {
            get { return value; }
        }
    }

    [Serializable]
    public class Tuple<A, B, C> : IComparable
    {
        public Tuple(A item1, B item2, C item3)
        {
            Item1 = item1;
            Item2 = item2;
            Item3 = item3;
        }

        public A Item1 { get; }
        public B Item2 { get; }
        public C Item3 { get; }

        public override bool Equals(object obj)
        {
            var t = obj as Tuple<A, B, C>;
            return t != null
                && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(Item1, t.Item1)
                && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(Item2, t.Item2)
                && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(Item3, t.Item3);
        }

        public override int GetHashCode()
        {
            // Every tuple hashes to 0 in this stub, unlike FSharp.Core, whose tuples build their
            // hash from their items, so a hashed collection puts all tuples into one bucket.
            return 0;
        }

        public int CompareTo(object obj)
        {
            var t = (Tuple<A, B, C>)obj;
            int c = LanguagePrimitives.HashCompare.GenericComparisonIntrinsic(Item1, t.Item1);
            if (c == 0) c = LanguagePrimitives.HashCompare.GenericComparisonIntrinsic(Item2, t.Item2);
            return c != 0 ? c : LanguagePrimitives.HashCompare.GenericComparisonIntrinsic(Item3, t.Item3);
        }
    }

    [Serializable]
    public class Tuple<A, B, C, D> : IComparable
    {
        public Tuple(A item1, B item2, C item3, D item4)
        {
            Item1 = item1;
            Item2 = item2;
            Item3 = item3;
            Item4 = item4;
        }

        public A Item1 { get; }
        public B Item2 { get; }
        public C Item3 { get; }
        public D Item4 { get; }

        public override bool Equals(object obj)
        {
            var t = obj as Tuple<A, B, C, D>;
            return t != null
                && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(Item1, t.Item1)
                && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(Item2, t.Item2)
                && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(Item3, t.Item3)
                && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(Item4, t.Item4);
        }

        public override int GetHashCode()
        {
            // Every four-item tuple also hashes to 0 here, unlike FSharp.Core, which hashes the
            // items.
            return 0;
        }

        public int CompareTo(object obj)
        {
            var t = (Tuple<A, B, C, D>)obj;
            int c = LanguagePrimitives.HashCompare.GenericComparisonIntrinsic(Item1, t.Item1);
            if (c == 0) c = LanguagePrimitives.HashCompare.GenericComparisonIntrinsic(Item2, t.Item2);
            if (c == 0) c = LanguagePrimitives.HashCompare.GenericComparisonIntrinsic(Item3, t.Item3);
            return c != 0 ? c : LanguagePrimitives.HashCompare.GenericComparisonIntrinsic(Item4, t.Item4);
        }
    }

    public enum SourceConstructFlags
    {
        ObjectType,
        Field,
        Closure,
        Module,
        Value
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class CompilationMappingAttribute : Attribute
    {
        /// <summary>
        /// Both constructors drop their arguments in this stub, while FSharp.Core's attribute keeps
        /// the flags and sequence number as properties.
        /// </summary>
        public CompilationMappingAttribute(SourceConstructFlags flags)
        {
        }

        public CompilationMappingAttribute(SourceConstructFlags flags, int sequenceNumber)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property)]
    public sealed class OverloadIDAttribute : Attribute
    {
        public OverloadIDAttribute(string id)
        {
        }
    }

    /// <summary>The exception that failwith raises.</summary>
    [Serializable]
    public class FailureException : Exception
    {
        public FailureException(string message) : base(message)
        {
        }
    }

    public static class Operators
    {
        public static T failwith<T>(string message)
        {
            throw new FailureException(message);
        }

        public static class OperatorIntrinsics
        {
            /// <summary>start, start + step, … up to and including stop.</summary>
            public static IEnumerable<int> RangeInt32(int start, int step, int stop)
            {
                // A step of zero is not rejected here, unlike FSharp.Core, which throws an
                // ArgumentException. With step 0 and start at or above stop this loop never ends.
                for (long i = start; step > 0 ? i <= stop : i >= stop; i += step)
                    yield return (int)i;
            }
        }
    }

    public static class LanguagePrimitives
    {
        public static IEqualityComparer FSharpEqualityComparer()
        {
            return GenericEqualityComparer.Instance;
        }

        private sealed class GenericEqualityComparer : IEqualityComparer
        {
            internal static readonly GenericEqualityComparer Instance = new GenericEqualityComparer();

            public new bool Equals(object x, object y)
            {
                return HashCompare.GenericEqualityIntrinsic(x, y);
            }

            public int GetHashCode(object obj)
            {
                return obj == null ? 0 : obj.GetHashCode();
            }
        }

        public static class HashCompare
        {
            /// <summary>Null-safe structural equality: arrays item by item, else Equals.</summary>
            public static bool GenericEqualityIntrinsic<T>(T x, T y)
            {
                object a = x, b = y;
                if (a == null || b == null)
                    return a == null && b == null;
                if (a is Array aa && b is Array ba)
                {
                    if (aa.Length != ba.Length)
                        return false;
                    for (int i = 0; i < aa.Length; i++)
                        if (!GenericEqualityIntrinsic(aa.GetValue(i), ba.GetValue(i)))
                            return false;
                    return true;
                }
                return a.Equals(b);
            }

            public static bool GenericEqualityWithComparerIntrinsic<T>(IEqualityComparer comparer, T x, T y)
            {
                return comparer.Equals(x, y);
            }

            /// <summary>Structural comparison: arrays by length, then item by item; else CompareTo.</summary>
            public static int GenericComparisonIntrinsic<T>(T x, T y)
            {
                object a = x, b = y;
                if (a == null || b == null)
                    return a == null ? (b == null ? 0 : -1) : 1;
                if (a is Array aa && b is Array ba)
                {
                    if (aa.Length != ba.Length)
                        return aa.Length < ba.Length ? -1 : 1;
                    for (int i = 0; i < aa.Length; i++)
                    {
                        int c = GenericComparisonIntrinsic(aa.GetValue(i), ba.GetValue(i));
                        if (c != 0)
                            return c;
                    }
                    return 0;
                }
                return ((IComparable)a).CompareTo(b);
            }
        }

        public static class IntrinsicFunctions
        {
            public static void Dispose<T>(T resource) where T : IDisposable
            {
                if (resource != null)
                    resource.Dispose();
            }
        }
    }
}
