/*
 * Runs an external model checker on files named after a model path and reads its exported results
 * file back as a list of doubles, and also holds the timed entry logic plus small function objects
 * used elsewhere. Each execute method builds quoted arguments, deletes any old results file,
 * starts the process, reads its standard output to the end, waits for it to exit and then parses
 * the results. Any exception inside that sequence becomes an empty list. The function objects
 * filter transitions by source state, add up alternative counts, yield ranges of integer indices,
 * and map a property constraint to a set of state indices. ProgramEntry.Start fills the shared
 * static Stopwatch and TimeFormat, which Program.Timer and Program.TimeFormat read back, so those
 * properties hold null until Start has set them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;

public static partial class Program
{
    /// <summary>
    /// Runs any command with a ready-made argument string and parses filename + "_results.txt". The
    /// command itself must write that file; this method never puts the path into the arguments.
    /// </summary>
    public static List<Double> execute(String command, String par, String filename)
    {
        List<Double> list;
        try
        {
            using Process p = new Process();
            p.StartInfo.FileName = command;
            p.StartInfo.Arguments = par;
            // Redirecting standard output requires UseShellExecute to be false. Without it, Start
            // throws and the catch returns an empty list.
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardOutput = true;
            // The child resolves relative paths against the same directory as this process, so the
            // relative results path read later points to the same file.
            p.StartInfo.WorkingDirectory = System.Environment.CurrentDirectory;

            Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline("Process :" + p.StartInfo.FileName);

            // File.Delete does nothing when the file is absent, so the first run needs no existing
            // file.
            File.Delete(filename + "_" + "results.txt");
            p.Start();
            // Reading the output to the end before WaitForExit keeps the child from blocking on a
            // full pipe. If the order were reversed, a checker with a lot of output could hang
            // both processes.
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();

            // The results path is built as filename + "_results.txt", so callers pass the base
            // name without an extension. For "model", the file read is "model_results.txt". A
            // file from an earlier run is deleted before the start, so a checker that writes none
            // gives an empty list.
            String filepath = filename + "_" + "results.txt";
            list = AMSR.Prism_Parser.Prism_Parser.Parse(filepath);
        }
        catch (Exception e)
        {
            // This catches a failed start (for example, a command that cannot be found) as well as
            // parse errors. Callers therefore see a failed run and an empty results file the same
            // way.
            Console.WriteLine("ERROR IN PRISM INVOCATION");
            list = new List<Double>();
        }
        return list;
    }

    /// <summary>
    /// Removes every double quote from the value and wraps the rest in one pair, so a path cannot
    /// end the quoted argument early. For example, a"b becomes "ab", and an empty value becomes "".
    /// </summary>
    private static String QuoteArgument(String value)
    {
        return "\"" + value.Replace("\"", "") + "\"";
    }

    /// <summary>
    /// Runs the prism script through sh on the .pm/.pctl pair that shares the model's base name,
    /// and parses the results file that the script is told to export.
    /// </summary>
    public static List<Double> executePrismMono(string model_name)
    {
        // Drops everything from the last dot onward: "dir/m1.nm" gives "dir/m1". A name with no
        // dot makes LastIndexOf return -1, and Substring then throws. That happens before the try,
        // so the exception reaches the caller.
        String s = model_name.Substring(0, model_name.LastIndexOf("."));
        // For "dir/m1.nm" this gives "dir/m1.pm" "dir/m1.pctl" -exportresults
        // "dir/m1_results.txt". The exported path matches the one deleted and parsed below.
        String par = QuoteArgument(s + ".pm") + " " + QuoteArgument(s + ".pctl") + " -exportresults " + QuoteArgument(s + "_results.txt");
        List<Double> list;
        try
        {
            using Process p = new Process();
            p.StartInfo.FileName = "sh";
            // sh gets prism as its first argument, so it runs that script and passes the quoted
            // paths on to it.
            p.StartInfo.Arguments = "prism " + par;
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.WorkingDirectory = System.Environment.CurrentDirectory;

            Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline("Process :" + p.StartInfo.FileName);

            // Deleting the exact path named by -exportresults means Parse only ever sees output
            // from this run.
            File.Delete(s + "_results.txt");
            p.Start();
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();

            list = AMSR.Prism_Parser.Prism_Parser.Parse(s + "_results.txt");
        }
        catch (Exception e)
        {
            Console.WriteLine("ERROR IN PRISM INVOCATION");
            list = new List<Double>();
        }
        return list;
    }

    /// <summary>
    /// Builds the same arguments as executePrismMono but starts prism.bat directly instead of going
    /// through sh.
    /// </summary>
    public static List<Double> executePrismDotNET(string model_name)
    {
        String s = model_name.Substring(0, model_name.LastIndexOf("."));
        String par = QuoteArgument(s + ".pm") + " " + QuoteArgument(s + ".pctl") + " -exportresults " + QuoteArgument(s + "_results.txt");
        List<Double> list;
        try
        {
            using Process p = new Process();
            p.StartInfo.FileName = "prism.bat";
            p.StartInfo.Arguments = par;
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.WorkingDirectory = System.Environment.CurrentDirectory;

            Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline("Process :" + p.StartInfo.FileName);

            File.Delete(s + "_results.txt");
            p.Start();
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();

            list = AMSR.Prism_Parser.Prism_Parser.Parse(s + "_results.txt");
        }
        catch (Exception e)
        {
            Console.WriteLine("ERROR IN PRISM INVOCATION");
            list = new List<Double>();
        }
        return list;
    }

    /// <summary>
    /// Builds the same arguments and starts the same sh command as executePrismMono, with the same
    /// delete, run and parse sequence.
    /// </summary>
    public static List<Double> executePrismMono_on_model(string model_name)
    {
        String s = model_name.Substring(0, model_name.LastIndexOf("."));
        String par = QuoteArgument(s + ".pm") + " " + QuoteArgument(s + ".pctl") + " -exportresults " + QuoteArgument(s + "_results.txt");
        List<Double> list;
        try
        {
            using Process p = new Process();
            p.StartInfo.FileName = "sh";
            p.StartInfo.Arguments = "prism " + par;
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.WorkingDirectory = System.Environment.CurrentDirectory;

            Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline("Process :" + p.StartInfo.FileName);

            File.Delete(s + "_results.txt");
            p.Start();
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();

            list = AMSR.Prism_Parser.Prism_Parser.Parse(s + "_results.txt");
        }
        catch (Exception e)
        {
            Console.WriteLine("ERROR IN PRISM INVOCATION");
            list = new List<Double>();
        }
        return list;
    }

    /// <summary>
    /// Runs prism.bat on an exported transition system: the .tra and .sta files supply transitions
    /// and states, and the text of the .ini file supplies the -importinit value.
    /// </summary>
    public static List<Double> executePrismDotNET_on_model(string model_name)
    {
        // The whole text of the .ini file becomes an argument value, not a path to it. This read,
        // like the Substring, sits outside the try, so a missing .ini file or a name without a dot
        // throws to the caller.
        String ini = System.IO.File.ReadAllText(model_name.Substring(0, model_name.LastIndexOf(".")) + ".ini");

        String s = model_name.Substring(0, model_name.LastIndexOf("."));
        // For "net.x" with an .ini containing init.lab, this gives -importtrans "net.tra" -mdp
        // -fixdl -importstates "net.sta" -importinit "init.lab" "net.pctl" -maxiters 100000
        // -exportresults "net_results.txt".
        String par = "-importtrans " + QuoteArgument(s + ".tra") + " -mdp -fixdl " + "-importstates " + QuoteArgument(s + ".sta") + " " + "-importinit " + QuoteArgument(ini) + " " + QuoteArgument(s + ".pctl") + " -maxiters " + (100000).ToString() + " -exportresults " + QuoteArgument(s + "_results.txt");
        String command = "prism.bat" + " " + par;

        // The joined command string is only printed for logging; the process receives the file
        // name and the argument string separately.
        Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline(command);

        List<Double> list;
        try
        {

            using Process p = new Process();
            p.StartInfo.FileName = "prism.bat";
            p.StartInfo.Arguments = par;
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.WorkingDirectory = System.Environment.CurrentDirectory;

            Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline("Process :" + p.StartInfo.FileName);

            File.Delete(s + "_results.txt");
            p.Start();
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();

            list = AMSR.Prism_Parser.Prism_Parser.Parse(s + "_results.txt");
        }
        catch (Exception e)
        {
            Console.WriteLine("ERROR IN PRISM INVOCATION");
            list = new List<Double>();
        }
        return list;
    }
    
    /// <summary>
    /// Checks the argument count and hands all the arguments to ArgsLauncher. Unlike
    /// ProgramEntry.Start, it starts no timer and catches nothing.
    /// </summary>
    public static void Run()
    {
        String[] args = System.Environment.GetCommandLineArgs();
        // GetCommandLineArgs puts the executable path first. "AMSR-translator.exe in.txt" has
        // length 2, which selects case 0, and one extra argument selects case 1. Zero arguments,
        // or more than two, fall to the usage message.
        switch (args.Length - 2)
        {
            case 0:
            case 1:
                new Program.ArgsLauncher(args).Invoke(null);
                break;
            default :
                Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline("Usage : AMSR-translator.exe <input_file_path> ");
                // failwith raises an F# failure exception with an empty message, so the usage line
                // is the only text this path prints.
                Microsoft.FSharp.Core.Operators.failwith<Microsoft.FSharp.Core.Unit>("");
                break;

        }
    }

    /// <summary>
    /// Reads the stopwatch that ProgramEntry.Start creates. Elapsed therefore counts from the
    /// moment Start began, and the property is null before that.
    /// </summary>
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static System.Diagnostics.Stopwatch Timer
    {
        get
        {
            return Timing.ProgramEntry.Stopwatch;
        }
    }

    /// <summary>
    /// Returns the format that ProgramEntry.Start assigns just before printing. Read any earlier,
    /// it is null.
    /// </summary>
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static Microsoft.FSharp.Text.PrintfFormat<Microsoft.FSharp.Core.FastFunc<TimeSpan, Microsoft.FSharp.Core.Unit>, TextWriter, Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit> TimeFormat
    {
        get
        {
            return Timing.ProgramEntry.TimeFormat;
        }
    }

    internal partial class ArgsRunner : Microsoft.FSharp.Core.FastFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>
    {
        /// <summary>
        /// Holds the full argument array, executable path included, for the Invoke call that
        /// ProgramEntry.Start makes on this object.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string[] args;
        internal ArgsRunner(string[] args)
        {
            this.args = args;
        }
    }

    /// <summary>
    /// A lazily generated sequence of every valid index into properties. Three properties yield 0,
    /// 1, 2, and an empty array yields nothing, because the range 0..-1 is empty.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    [System.Runtime.CompilerServices.SpecialName]
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class PropertyIndexSequence : Microsoft.FSharp.Collections.SequenceExpressionHelpers.GeneratedSequenceBase<int>
    {
        /// <summary>
        /// The array whose length sets the range. It is read only when enumeration starts, not when
        /// the object is built.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public AMSR.property[] properties;

        /// <summary>
        /// In the first step this holds the range end, Length - 1. After the range has been handed
        /// over, it is reset to 0.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int LastIndex;

        /// <summary>
        /// StateCode 0 starts the sequence, 2 means the range has been handed over, and 3 means
        /// finished. Close also sets 3.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int StateCode;

        /// <summary>
        /// The value reported through LastGenerated. The indices themselves come from the inner
        /// range passed out through next.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int current;
        public PropertyIndexSequence(AMSR.property[] properties, int lastIndex, int stateCode, int current)
        {
            this.properties = properties;
            this.LastIndex = lastIndex;
            this.StateCode = stateCode;
            this.current = current;
        }

        /// <summary>
        /// Called once per step. The first call returns 2 and places the index range in next, so
        /// that range's values are produced. Later calls return 0 and produce no more values.
        /// </summary>
        public override int GenerateNext(ref System.Collections.Generic.IEnumerable<int> next)
        {
            switch (this.StateCode)
            {
                // Runs after the inner range has finished: it moves to the final state and returns
                // 0 to end the sequence.
                case 2:
                    this.LastIndex = 0;
                    this.StateCode = 3;
                    this.current = LastIndex;
                    return 0;
                // The finished state stays finished, so further calls keep returning 0.
                case 3:
                    this.current = 0;
                    return 0;
                default:
                    // Computed at this point, so a change to the array's length between
                    // construction and enumeration is reflected in the range.
                    this.LastIndex = this.properties.Length - 1;
                    this.StateCode = 2;
                    next = Microsoft.FSharp.Core.Operators.OperatorIntrinsics.RangeInt32(0, 1, LastIndex);
                    return 2;
            }
        }

        /// <summary>
        /// Moves straight to the finished state, so a later GenerateNext produces nothing.
        /// </summary>
        public override void Close()
        {
            this.StateCode = 3;
            this.current = 0;
        }

        /// <summary>
        /// False because the sequence holds no resource that closing would need to release.
        /// </summary>
        public override bool CheckClose
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Reports the current field as the last value this object generated itself.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        public override int LastGenerated
        {
            get
            {
                return this.current;
            }
        }

        /// <summary>
        /// Every new enumeration starts from state 0 with the same array, so two enumerations do
        /// not share progress.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        public override System.Collections.Generic.IEnumerator<int> GetFreshEnumerator()
        {
            return new Program.PropertyIndexSequence(properties, 0, 0, 0);
        }
    }

    /// <summary>
    /// A transition predicate that is true only when the transition's SourceState equals the
    /// captured StateId.
    /// </summary>
    [Serializable]
    internal class StateMatcher : Microsoft.FSharp.Core.FastFunc<AMSR.mdp_transition, bool>
    {

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int StateId;
        internal StateMatcher(int stateId)
        {
            this.StateId = stateId;
        }

        public override bool Invoke(AMSR.mdp_transition tr)
        {

            return tr.SourceState == StateId;
        }
    }

    /// <summary>
    /// A fold step that adds the transition's alternatives.Count to the running total. Starting
    /// from 0 over transitions with 2 and 3 alternatives gives 5.
    /// </summary>
    [Serializable]
    internal class AlternativeCountAccumulator : Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<int, AMSR.mdp_transition, int>
    {
        internal AlternativeCountAccumulator() { }

        public override int Invoke(int acc, AMSR.mdp_transition trSet)
        {

            return trSet.alternatives.Count + acc;
        }
    }

    /// <summary>
    /// Like StateMatcher, but the state id is looked up as indexedS[Position] on every call. Later
    /// writes to the array are therefore seen, and a Position outside the array throws on each
    /// call.
    /// </summary>
    internal class IndexedStateMatcher : Microsoft.FSharp.Core.FastFunc<AMSR.mdp_transition, bool>
    {

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int[] indexedS;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Position;
        internal IndexedStateMatcher(int[] indexedS, int position)
        {
            this.indexedS = indexedS;
            this.Position = position;
        }

        public override bool Invoke(AMSR.mdp_transition tr)
        {

            return tr.SourceState == indexedS[Position];
        }
    }

    internal partial class ArgsLauncher : Microsoft.FSharp.Core.FastFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>
    {
        /// <summary>
        /// Holds the full argument array for the Invoke call that Run makes on this object.
        /// </summary>
        public string[] args;
        internal ArgsLauncher(string[] args)
        {
            this.args = args;
        }
    }

    /// <summary>
    /// Opens a text writer on the given path. FileInfo.CreateText creates the file or overwrites an
    /// existing one, and the caller owns the returned writer and must dispose it.
    /// </summary>
    [Serializable]
    internal class StreamWriterOpener : Microsoft.FSharp.Core.FastFunc<string, StreamWriter>
    {
        internal StreamWriterOpener() { }

        public override StreamWriter Invoke(string filename)
        {
            return new FileInfo(filename).CreateText();
        }
    }

    /// <summary>
    /// Follows the same states and steps as PropertyIndexSequence: it yields 0 through
    /// properties.Length - 1 and nothing for an empty array.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    [System.Runtime.CompilerServices.SpecialName]
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    internal sealed class PropertyIndexRange : Microsoft.FSharp.Collections.SequenceExpressionHelpers.GeneratedSequenceBase<int>
    {
        public AMSR.property[] properties;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int LastIndex;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int StateCode;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int current;
        public PropertyIndexRange(AMSR.property[] properties, int lastIndex, int stateCode, int current)
        {
            this.properties = properties;
            this.LastIndex = lastIndex;
            this.StateCode = stateCode;
            this.current = current;
        }

        /// <summary>
        /// State 0 hands over the range and returns 2, state 2 ends and returns 0, and state 3
        /// keeps returning 0.
        /// </summary>
        public override int GenerateNext(ref System.Collections.Generic.IEnumerable<int> next)
        {

            switch (this.StateCode)
            {
                case 2:
                    this.LastIndex = 0;
                    this.StateCode = 3;
                    this.current = LastIndex;
                    return 0;
                case 3:
                    this.current = 0;
                    return 0;
                default:

                    this.LastIndex = this.properties.Length - 1;
                    this.StateCode = 2;
                    next = Microsoft.FSharp.Core.Operators.OperatorIntrinsics.RangeInt32(0, 1, LastIndex);
                    return 2;
            }
        }

        public override void Close()
        {
            this.StateCode = 3;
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
        public override System.Collections.Generic.IEnumerator<int> GetFreshEnumerator()
        {
            return new Program.PropertyIndexRange(properties, 0, 0, 0);
        }
    }

    /// <summary>
    /// A transition predicate that is true only when the transition's SourceState equals StateId,
    /// the same test as StateMatcher.
    /// </summary>
    [Serializable]
    internal class TransitionStateMatcher : Microsoft.FSharp.Core.FastFunc<AMSR.mdp_transition, bool>
    {

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int StateId;
        internal TransitionStateMatcher(int stateId)
        {
            this.StateId = stateId;
        }

        public override bool Invoke(AMSR.mdp_transition tr)
        {


            return tr.SourceState == StateId;
        }
    }

    /// <summary>
    /// A fold step that adds alternatives.Count to the accumulator, the same as
    /// AlternativeCountAccumulator.
    /// </summary>
    [Serializable]
    internal class AlternativeCountFolder : Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<int, AMSR.mdp_transition, int>
    {
        internal AlternativeCountFolder() { }

        public override int Invoke(int acc, AMSR.mdp_transition trSet)
        {


            return trSet.alternatives.Count + acc;
        }
    }

    /// <summary>
    /// Compares SourceState with indexedS[Position], reading the array on each call, the same as
    /// IndexedStateMatcher.
    /// </summary>
    internal class IndexedStateChecker : Microsoft.FSharp.Core.FastFunc<AMSR.mdp_transition, bool>
    {

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int[] indexedS;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Position;
        internal IndexedStateChecker(int[] indexedS, int position)
        {
            this.indexedS = indexedS;
            this.Position = position;
        }

        public override bool Invoke(AMSR.mdp_transition tr)
        {


            return tr.SourceState == indexedS[Position];
        }
    }

    /// <summary>
    /// A lazily generated sequence of 18 consecutive integers, chosen by block_count, which starts
    /// at 1.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    [System.Runtime.CompilerServices.SpecialName]
    [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    [Serializable]
    internal sealed class BlockRangeSequence : Microsoft.FSharp.Collections.SequenceExpressionHelpers.GeneratedSequenceBase<int>
    {
        /// <summary>
        /// Used only when enumeration starts. GetFreshEnumerator copies it so that each enumeration
        /// covers the same block.
        /// </summary>
        public int block_count;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int RangeStart;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int RangeEnd;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int StateCode;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int current;
        public BlockRangeSequence(int block_count, int rangeStart, int rangeEnd, int stateCode, int current)
        {
            this.block_count = block_count;
            this.RangeStart = rangeStart;
            this.RangeEnd = rangeEnd;
            this.StateCode = stateCode;
            this.current = current;
        }

        public override int GenerateNext(ref System.Collections.Generic.IEnumerable<int> next)
        {
            switch (this.StateCode)
            {
                // Runs after the block's range has finished: it clears both bounds and returns 0
                // to end the sequence.
                case 2:
                    this.RangeStart = 0;
                    this.RangeEnd = 0;
                    this.StateCode = 3;
                    this.current = (this.RangeStart + this.RangeEnd);
                    return 0;
                case 3:
                    this.current = 0;
                    return 0;
                default:
                    // The start is 18 * (block_count - 1) and the end is start + 17. A block_count
                    // of 1 gives 0..17, 3 gives 36..53, and 0 gives -18..-1.
                    this.RangeStart = 18 * (this.block_count - 1);
                    this.RangeEnd = 18 * (this.block_count - 1) + 18 - 1;
                    this.StateCode = 2;
                    next = Microsoft.FSharp.Core.Operators.OperatorIntrinsics.RangeInt32(RangeStart, 1, RangeEnd);
                    return 2;
            }
        }

        public override void Close()
        {
            this.StateCode = 3;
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
        public override System.Collections.Generic.IEnumerator<int> GetFreshEnumerator()
        {
            // The new enumerator keeps block_count but starts from state 0 with zeroed bounds, so
            // each enumeration recomputes the block.
            return new Program.BlockRangeSequence(block_count, 0, 0, 0, 0);
        }
    }

    /// <summary>
    /// A transition predicate that is true only when SourceState equals StateId, the same test as
    /// StateMatcher.
    /// </summary>
    [Serializable]
    internal class StateIdFilter : Microsoft.FSharp.Core.FastFunc<AMSR.mdp_transition, bool>
    {

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int StateId;
        internal StateIdFilter(int stateId)
        {
            this.StateId = stateId;
        }

        public override bool Invoke(AMSR.mdp_transition tr)
        {


            return tr.SourceState == StateId;
        }
    }

    /// <summary>
    /// A fold step that adds alternatives.Count to the accumulator, the same as
    /// AlternativeCountAccumulator.
    /// </summary>
    [Serializable]
    internal class AlternativeCountReducer : Microsoft.FSharp.Core.OptimizedClosures.FastFunc2<int, AMSR.mdp_transition, int>
    {
        internal AlternativeCountReducer() { }

        public override int Invoke(int acc, AMSR.mdp_transition trSet)
        {


            return trSet.alternatives.Count + acc;
        }
    }

    /// <summary>
    /// Compares SourceState with indexedS[Position], reading the array on each call, the same as
    /// IndexedStateMatcher.
    /// </summary>
    internal class IndexedStateFilter : Microsoft.FSharp.Core.FastFunc<AMSR.mdp_transition, bool>
    {

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int[] indexedS;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public int Position;
        internal IndexedStateFilter(int[] indexedS, int position)
        {
            this.indexedS = indexedS;
            this.Position = position;
        }

        public override bool Invoke(AMSR.mdp_transition tr)
        {


            return tr.SourceState == indexedS[Position];
        }
    }

    /// <summary>
    /// Maps a property to the set of indices, within indexedStateSpace, of the states in
    /// myDelimitedIMC.S that satisfy that property's constraint.
    /// </summary>
    internal class PropertyStateSetMapper : Microsoft.FSharp.Core.FastFunc<AMSR.property, Microsoft.FSharp.Collections.Set<int>>
    {

        public AMSR.ab_markov_chain myDelimitedIMC;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public AMSR.multiset[] indexedStateSpace;
        internal PropertyStateSetMapper(AMSR.ab_markov_chain myDelimitedIMC, AMSR.multiset[] indexedStateSpace)
        {
            this.myDelimitedIMC = myDelimitedIMC;
            this.indexedStateSpace = indexedStateSpace;
        }

        /// <summary>
        /// First keeps the states of S whose element at p.id passes the relation test, then turns
        /// each kept state into its position in indexedStateSpace. With p.id = 1, relation great
        /// and value 2, a state with elements [0, 3] is kept because 3 &gt; 2, and one with [1, 2]
        /// is dropped.
        /// </summary>
        public override Microsoft.FSharp.Collections.Set<int> Invoke(AMSR.property p)
        {
            Microsoft.FSharp.Core.FastFunc<int, bool> relationTest = new Program.PropertyRelationTest(p);
            var filter = new Program.MultisetPredicate(p, relationTest);

            // Each kept state costs a linear search of indexedStateSpace. A kept state that is
            // missing from that array makes findIndex throw, so every state in S must appear
            // there.
            return Microsoft.FSharp.Collections.SetModule.map(new Program.StateSpaceIndexer(indexedStateSpace), Microsoft.FSharp.Collections.SetModule.filter(filter, myDelimitedIMC.S));
        }
    }

    /// <summary>
    /// A state predicate that picks the state's count at the property's position and passes it to
    /// the captured integer test.
    /// </summary>
    [Serializable]
    internal class MultisetPredicate : Microsoft.FSharp.Core.FastFunc<AMSR.multiset, bool>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public AMSR.property Property;

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Microsoft.FSharp.Core.FastFunc<int, bool> predicate;
        internal MultisetPredicate(AMSR.property property, Microsoft.FSharp.Core.FastFunc<int, bool> predicate)
        {
            this.Property = property;
            this.predicate = predicate;
        }

        public override bool Invoke(AMSR.multiset s)
        {


            // Property.id indexes the multiset's array directly, so it must be a valid position in
            // s.Elements.
            return predicate.Invoke(s.Elements[Property.id]);
        }
    }

    /// <summary>
    /// Turns a state into the position of the first equal entry in indexedStateSpace, searching
    /// from index 0.
    /// </summary>
    internal class StateSpaceIndexer : Microsoft.FSharp.Core.FastFunc<AMSR.multiset, int>
    {

        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public AMSR.multiset[] indexedStateSpace;
        internal StateSpaceIndexer(AMSR.multiset[] indexedStateSpace)
        {
            this.indexedStateSpace = indexedStateSpace;
        }

        public override int Invoke(AMSR.multiset s)
        {



            // findIndex throws when no entry matches, so the state must be present in the array.
            return Microsoft.FSharp.Collections.ArrayModule.findIndex(new Program.MultisetEquality(s), indexedStateSpace);
        }
    }

    /// <summary>
    /// Tests an entry against Target using F# generic equality, so the result follows multiset's
    /// own equality rather than plain reference comparison.
    /// </summary>
    [Serializable]
    internal class MultisetEquality : Microsoft.FSharp.Core.FastFunc<AMSR.multiset, bool>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public AMSR.multiset Target;
        internal MultisetEquality(AMSR.multiset target)
        {
            this.Target = target;
        }

        public override bool Invoke(AMSR.multiset el)
        {


            return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<AMSR.multiset>(el, Target);
        }
    }

    /// <summary>
    /// Compares an integer count with Property.value using the comparison chosen by
    /// Property.relation.
    /// </summary>
    [Serializable]
    internal class PropertyRelationTest : Microsoft.FSharp.Core.FastFunc<int, bool>
    {
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        public AMSR.property Property;
        internal PropertyRelationTest(AMSR.property property)
        {
            this.Property = property;
        }

        public override bool Invoke(int a)
        {

            // The relation is read on every call. With GreaterOrEqual and value 2, an input of 2
            // gives true and 1 gives false.
            AMSR.Relation relation = Property.relation;

            if (relation == AMSR.Relation.great)
            {
                return a > Property.value;
            }
            else if (relation == AMSR.Relation.GreaterOrEqual)
            {
                return a >= Property.value;
            }
            else if (relation == AMSR.Relation.equal)
            {
                return a == Property.value;
            }
            else if (relation == AMSR.Relation.LessOrEqual)
            {
                return a <= Property.value;
            }
            else if (relation == AMSR.Relation.less)
            {
                return a < Property.value;
            }
            else
            {
                // A relation value outside the five handled cases raises an F# failure with an
                // empty message instead of returning a result.
                return Microsoft.FSharp.Core.Operators.failwith<Boolean>("");

            }
        }
    }
}
namespace Timing
{
    /// <summary>
    /// Entry logic that times the whole run and always prints the elapsed time, even after an
    /// error.
    /// </summary>
    internal static class ProgramEntry
    {
        /// <summary>
        /// Set at the start of Start and read back through Program.Timer when the time is printed.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static System.Diagnostics.Stopwatch Stopwatch;

        /// <summary>
        /// Assigned just before printing and read back through Program.TimeFormat, so it stays null
        /// until Start reaches that point.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static Microsoft.FSharp.Text.PrintfFormat<Microsoft.FSharp.Core.FastFunc<System.TimeSpan, Microsoft.FSharp.Core.Unit>, System.IO.TextWriter, Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit> TimeFormat;

        /// <summary>
        /// The steps are: start the clock, check the argument count, run ArgsRunner, report any
        /// exception, then print the elapsed time. The catch lets the timing line appear after a
        /// failure too.
        /// </summary>
        public static void Start()
        {
            // Starting the clock first means the printed time covers argument checking, the run
            // and the error report, not just the run.
            Stopwatch = System.Diagnostics.Stopwatch.StartNew();

            try
            {

                var args = Environment.GetCommandLineArgs();


                // The executable path is counted too, so one or two user arguments (Length 2 or 3)
                // are accepted, and any other count prints the usage line.
                switch (args.Length - 2)
                {
                    case 0:
                    case 1:
                        new Program.ArgsRunner(args).Invoke(null);
                        break;
                    default :
                        Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline("Usage : AMSR-translator.exe <input_file_path> ");
                        // The empty message means the catch below prints just "Error : " after the
                        // usage line.
                        throw new Microsoft.FSharp.Core.FailureException("");

                }

            }

            catch (Exception e)
            {

                // Any exception from the run ends up here, including ones from ArgsRunner, and
                // only its message is printed.
                Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline("Error : " + e.Message);

            }

            // %O formats the TimeSpan with its ToString, producing a line such as "Time taken =
            // 00:00:01.2345678".
            TimeFormat = new Microsoft.FSharp.Text.PrintfFormat<Microsoft.FSharp.Core.FastFunc<TimeSpan, Microsoft.FSharp.Core.Unit>, TextWriter, Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit, TimeSpan>("Time taken = %O");
            // This must follow the assignment above, because Program.TimeFormat reads back the
            // field just set. Elapsed is read while the stopwatch is still running.
            Microsoft.FSharp.Text.Printf.fprintfn<Microsoft.FSharp.Core.FastFunc<TimeSpan, Microsoft.FSharp.Core.Unit>>(Console.Out, Program.TimeFormat).Invoke(Program.Timer.Elapsed);

        }
    }
}
