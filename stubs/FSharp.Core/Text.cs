// Stand-in for the F# 1.9 runtime (FSharp.Core and its OCaml compatibility part): formatted
// printing as the project's files call it.
using System;
using System.IO;
using Microsoft.FSharp.Core;

namespace Microsoft.FSharp.Text
{
    /// <summary>A format text for Printf; P is the function type that printing returns.</summary>
    public class PrintfFormat<P, S, R, Res>
    {
        public PrintfFormat(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }

    public class PrintfFormat<P, S, R, Res, Tup> : PrintfFormat<P, S, R, Res>
    {
        public PrintfFormat(string value) : base(value)
        {
        }
    }

    public static class Printf
    {
        /// <summary>
        /// Returns the function that writes the format to the writer, with %O replaced by its
        /// argument's ToString(), then a newline.
        /// </summary>
        public static P fprintfn<P>(TextWriter writer, PrintfFormat<P, TextWriter, Unit, Unit> format)
        {
            Type argument = typeof(P).GetGenericArguments()[0];
            return (P)Activator.CreateInstance(typeof(LineWriter<>).MakeGenericType(argument), writer, format.Value);
        }

        private sealed class LineWriter<T> : FastFunc<T, Unit>
        {
            private readonly TextWriter writer;
            private readonly string format;

            public LineWriter(TextWriter writer, string format)
            {
                this.writer = writer;
                this.format = format;
            }

            public override Unit Invoke(T arg)
            {
                writer.WriteLine(format.Replace("%O", arg == null ? "<null>" : arg.ToString()));
                return null;
            }
        }
    }
}

namespace Microsoft.FSharp.Compatibility.OCaml
{
    public static class Pervasives
    {
        public static void print_endline(string text)
        {
            Console.WriteLine(text);
        }
    }
}
