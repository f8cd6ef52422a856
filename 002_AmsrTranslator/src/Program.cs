/*
 * Converts an AMSR model file into a PRISM model file (.pm) and a PCTL property file (.pctl), both
 * written next to the input and named from its path up to the last dot. The pipeline runs in a
 * fixed order: parse, set the state-space limit, build the labelled transition system, derive the
 * IMC from it, cut it with Model.cutIMC, wrap it in a MarkovDecisionProcess and print it with the
 * model's symbols. Each model property becomes a pair of Pmax/Pmin reachability queries.
 * RunTranslation reads the process command line and picks one of four FastFunc actions by the "-u"
 * flag and the argument count. The other nested classes are small predicate and fold closures over
 * transitions and multisets, and the static properties pass through values held by Launcher.
 */
using Microsoft.FSharp.Compatibility.OCaml;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Text;
using AMSR;
using AmsrTranslator;
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Diagnostics;

[Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Module)]
public static partial class Program
{
  /// <summary>
  /// Runs the full translation for one file with a limit supplied by the caller. The stages run
  /// strictly in sequence, and each consumes the previous stage's result. A console line is printed
  /// after every stage, so the last message shown tells which stage finished before a failure.
  /// Nothing is returned; the only results are the two files and the console output.
  /// </summary>
  public static void translate_to_prism_language(string filename, int limit)
  {
    // The prefix is everything before the last dot anywhere in the path. For "models/net.amsr" it
    // is "models/net", so the outputs are "models/net.pm" and "models/net.pctl".
    string prefix = filename.Substring(0, filename.LastIndexOf("."));
    Model m = AMSR.AMSR_Parser.AMSR_Parser.Parse(filename);
    // The limit is stored on the parsed model right after parsing and before toLTS, toIMC or
    // cutIMC are called.
    m.state_space_limit = limit;
    Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline((("Model in " + filename) + " parsed."));
    LabelledTransitionSystem lts = m.toLTS();
    Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline("LTS computed.");
    // toIMC is an instance call that takes the LTS just built from the same model, so toLTS must
    // run first.
    ab_markov_chain imc = m.toIMC(lts);
    Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline("IMC computed.");
    // cutIMC is static and returns a separate chain; the MDP below is built from this cut result,
    // not from imc.
    ab_markov_chain delimitedIMC = AMSR.Model.cutIMC(imc);
    Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline("Delimited IMC computed.");
    string s = "";
    AMSR.property[] properties = m.properties;
    // Collects the whole PCTL text in memory before any file is opened. With no properties the
    // text stays empty and the .pctl file is still created.
    System.Text.StringBuilder contents = new System.Text.StringBuilder();
    int i = 0;
    AMSR.property prop;
    for (; i < properties.Length; i = i + 1)
    {
      prop = properties[i];
      // AppendLine ends this comment line with Environment.NewLine, while the two query lines end
      // with a literal "\n".
      contents.AppendLine(("// " + prop.decl_string));
      // For a property whose decl_string is "x>3", one pass appends "// x>3", then "Pmax=? [ F (
      // x>3 ) ]" and "Pmin=? [ F ( x>3 ) ]". In PCTL, F means "eventually", so the pair asks for
      // the highest and lowest probability of reaching the condition.
      contents.Append("Pmax=? [ F");
      contents.Append(((" ( " + prop.decl_string) + " ) "));
      contents.Append("]\n");
      contents.Append("Pmin=? [ F");
      contents.Append(((" ( " + prop.decl_string) + " ) "));
      contents.Append("]\n");
    }
    s = contents.ToString();
    AMSR.MarkovDecisionProcess mdp = new AMSR.MarkovDecisionProcess(delimitedIMC);
    // write the model
    string filenamepm = (prefix + ".pm");
    // FileInfo.CreateText creates the file or overwrites an existing one, so an earlier .pm with
    // the same prefix is replaced.
    StreamWriter pmsw = new FileInfo(filenamepm).CreateText();
    // The model's symbols are passed in, so the printed model uses the names declared in the
    // parsed file.
    string modelText = mdp.ToPrismModel(m.symbols);
    pmsw.Write(modelText);
    pmsw.Flush();
    pmsw.Close();
    Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline((prefix + ".pm generated."));
    // write the pctl
    string filenamepctl = (prefix + ".pctl");
    // The .pctl file is written only after the .pm step has completed, so an exception while
    // producing the model leaves no new .pctl.
    StreamWriter pctlsw = new FileInfo(filenamepctl).CreateText();
    pctlsw.Write(s);
    pctlsw.Flush();
    pctlsw.Close();
    Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline((prefix + ".pctl generated."));
  }
  /// <summary>
  /// Entry dispatcher. The "-u" flag may appear anywhere in the arguments, but the file name and
  /// limit are read by position (indexes 1 and 2), so they must come before the flag.
  /// </summary>
  public static void RunTranslation()
  {
    // Environment.GetCommandLineArgs puts the program path at index 0, so the input file is at
    // index 1.
    System.String[] commandLineArguments = Environment.GetCommandLineArgs();
    // Seq.exists stops at the first element equal to "-u". A repeated flag still counts as present
    // but also raises the argument count.
    bool unique = Microsoft.FSharp.Collections.SeqModule.exists<string>(new Program.UniqueFlagMatcher(), commandLineArguments);
    if (unique)
    {
      // The 3 covers the program path, the file and "-u". For example "tool.exe net.amsr 5000 -u"
      // has length 4, which gives case 1, the limited unique translation with limit "5000".
      switch (commandLineArguments.Length - 3)
      {
      case 0:
        new Program.UniqueDefaultTranslation(commandLineArguments).Invoke(null);
        break;
      case 1:
        new Program.UniqueLimitedTranslation(commandLineArguments).Invoke(null);
        break;
      default:
        // Any other count only prints usage and returns, with no exception and no files written.
        Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline("Usage : AMSR-translator.exe <input_file_path> [<state_space_limit>] [-u]");
        Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline("");
        Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline("-u       =   export unique prism model");
        break;
      }
    }
    else
    {
      // Without the flag, the 2 covers the program path and the file. "tool.exe net.amsr" gives
      // case 0, and "tool.exe net.amsr 5000" gives case 1.
      switch (commandLineArguments.Length - 2)
      {
      case 0:
        new Program.CommandLineAction(commandLineArguments).Invoke(null);
        break;
      case 1:
        new Program.CommandLineLimitedAction(commandLineArguments).Invoke(null);
        break;
      default:
        Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline("Usage : AMSR-translator.exe <input_file_path> [<state_space_limit>] [-u]");
        Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline("");
        Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline("-u       =   export unique prism model");
        break;
      }
    }
  }
  /// <summary>
  /// Pass-through accessors. Each read returns Launcher's current value; nothing is cached in
  /// Program.
  /// </summary>
  [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static Stopwatch ElapsedTimer
  {
    get
    {
      return AmsrTranslator.Launcher.RunTimer;
    }
  }
  [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static string[] CommandArgs
  {
    get
    {
      return AmsrTranslator.Launcher.CommandLineArgs;
    }
  }
  [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static bool UniqueExportEnabled
  {
    get
    {
      return AmsrTranslator.Launcher.UniqueExportRequested;
    }
  }
  /// <summary>
  /// A printf-style format whose application yields a function that takes a TimeSpan and writes it
  /// to a TextWriter.
  /// </summary>
  [Microsoft.FSharp.Core.CompilationMapping(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
  internal static PrintfFormat<FastFunc<TimeSpan, Unit>, System.IO.TextWriter, Unit, Unit> TimeSpanFormat
  {
    get
    {
      return AmsrTranslator.Launcher.TimeTakenFormat;
    }
  }
  /// <summary>
  /// Predicate over transitions that captures an array and an index. It matches when the
  /// transition's SourceState equals the array element at that index.
  /// </summary>
  internal class IndexedStateMatcher : FastFunc<mdp_transition, bool>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int[] indexedStates;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Index;
    internal IndexedStateMatcher(int[] indexedStates, int index)
    {
      this.indexedStates = indexedStates;
      this.Index = index;
    }
    public override bool Invoke(mdp_transition tr)
    {
      // The array is held by reference and indexed on every call, so later writes to it change the
      // result. An index outside the array throws IndexOutOfRangeException.
      return tr.SourceState == indexedStates[Index];
    }
  }
  /// <summary>
  /// Predicate that matches multisets equal to the captured reference, using F#'s generic equality
  /// (the comparison behind F#'s = operator).
  /// </summary>
  [System.Serializable]
  internal class MultisetEqualsFilter : FastFunc<multiset, bool>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public multiset Reference;
    internal MultisetEqualsFilter(multiset reference)
    {
      this.Reference = reference;
    }
    public override bool Invoke(multiset el)
    {
      return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<multiset>(el, this.Reference);
    }
  }
  /// <summary>
  /// Predicate over 4-tuples that compares only the first item with the reference. The int,
  /// interval and second multiset are ignored, so two tuples with the same first multiset both
  /// match.
  /// </summary>
  [System.Serializable]
  internal class MultisetTupleChecker : FastFunc<Microsoft.FSharp.Core.Tuple<multiset, int, interval, multiset>, bool>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public multiset Reference;
    internal MultisetTupleChecker(multiset reference)
    {
      this.Reference = reference;
    }
    public override bool Invoke(Microsoft.FSharp.Core.Tuple<multiset, int, interval, multiset> tuple)
    {
      return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<multiset>(tuple.Item1, this.Reference);
    }
  }
  /// <summary>
  /// Unlike the indexed matchers, this compares SourceState with a fixed value captured at
  /// construction.
  /// </summary>
  [System.Serializable]
  internal class StateMatcher : FastFunc<mdp_transition, bool>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int ExpectedState;
    internal StateMatcher(int expectedState)
    {
      this.ExpectedState = expectedState;
    }
    public override bool Invoke(mdp_transition tr)
    {
      return tr.SourceState == this.ExpectedState;
    }
  }
  /// <summary>
  /// Fold step that adds a transition's number of alternatives to the running total. Starting from
  /// 0 over transitions with 2, 3 and 1 alternatives gives 2, then 5, then 6.
  /// </summary>
  [System.Serializable]
  internal class AlternativeCountFolder : OptimizedClosures.FastFunc2<int, mdp_transition, int>
  {
    internal AlternativeCountFolder()
    {
    }
    public override int Invoke(int acc, mdp_transition trSet)
    {
      return trSet.alternatives.Count + acc;
    }
  }
  /// <summary>
  /// Same indexed SourceState test as IndexedStateMatcher, with the array held in indexedS.
  /// </summary>
  internal class IndexedStateFilter : FastFunc<mdp_transition, bool>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int[] indexedS;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Index;
    internal IndexedStateFilter(int[] indexedS, int index)
    {
      this.indexedS = indexedS;
      this.Index = index;
    }
    public override bool Invoke(mdp_transition tr)
    {
      return tr.SourceState == indexedS[Index];
    }
  }
  /// <summary>
  /// Same indexed test again; here the index field is named i.
  /// </summary>
  internal class IndexedStateLookup : FastFunc<mdp_transition, bool>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int[] indexedStates;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int i;
    internal IndexedStateLookup(int[] indexedStates, int i)
    {
      this.indexedStates = indexedStates;
      this.i = i;
    }
    public override bool Invoke(mdp_transition tr)
    {
      return tr.SourceState == indexedStates[i];
    }
  }
  /// <summary>
  /// Same multiset equality test as MultisetEqualsFilter.
  /// </summary>
  [System.Serializable]
  internal class MultisetEqualityFilter : FastFunc<multiset, bool>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public multiset Reference;
    internal MultisetEqualityFilter(multiset reference)
    {
      this.Reference = reference;
    }
    public override bool Invoke(multiset el)
    {
      return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<multiset>(el, this.Reference);
    }
  }
  /// <summary>
  /// Matches on the first tuple item only, like MultisetTupleChecker.
  /// </summary>
  [System.Serializable]
  internal class MultisetTupleMatcher : FastFunc<Microsoft.FSharp.Core.Tuple<multiset, int, interval, multiset>, bool>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public multiset Reference;
    internal MultisetTupleMatcher(multiset reference)
    {
      this.Reference = reference;
    }
    public override bool Invoke(Microsoft.FSharp.Core.Tuple<multiset, int, interval, multiset> tuple)
    {
      return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<multiset>(tuple.Item1, this.Reference);
    }
  }
  [System.Serializable]
  internal class StateEqualityMatcher : FastFunc<mdp_transition, bool>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int ExpectedState;
    internal StateEqualityMatcher(int expectedState)
    {
      this.ExpectedState = expectedState;
    }
    public override bool Invoke(mdp_transition tr)
    {
      return tr.SourceState == this.ExpectedState;
    }
  }
  /// <summary>
  /// Same summing fold as AlternativeCountFolder.
  /// </summary>
  [System.Serializable]
  internal class AlternativeCountAccumulator : OptimizedClosures.FastFunc2<int, mdp_transition, int>
  {
    internal AlternativeCountAccumulator()
    {
    }
    public override int Invoke(int acc, mdp_transition trSet)
    {
      return trSet.alternatives.Count + acc;
    }
  }
  /// <summary>
  /// Indexed SourceState test with the same behaviour as IndexedStateFilter.
  /// </summary>
  internal class IndexedStateVerifier : FastFunc<mdp_transition, bool>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int[] indexedS;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Index;
    internal IndexedStateVerifier(int[] indexedS, int index)
    {
      this.indexedS = indexedS;
      this.Index = index;
    }
    public override bool Invoke(mdp_transition tr)
    {
      return tr.SourceState == indexedS[Index];
    }
  }
  /// <summary>
  /// Limited translation that reads its file and limit from Program.CommandArgs, which is
  /// Launcher's argument array, rather than from an array passed to its constructor.
  /// </summary>
  [System.Serializable]
  internal class ArgsTranslationWithLimit : FastFunc<Unit, Unit>
  {
    internal ArgsTranslationWithLimit()
    {
    }
    public override Unit Invoke(Unit unitVar)
    {
      string filename = Program.CommandArgs[1];
      // int.Parse throws FormatException for non-numeric text and OverflowException for values
      // outside the int range. Either one is thrown before the model is parsed.
      int limit = int.Parse(Program.CommandArgs[2]);
      string prefix = filename.Substring(0, filename.LastIndexOf("."));
      Model m = AMSR.AMSR_Parser.AMSR_Parser.Parse(filename);
      m.state_space_limit = limit;
      Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline((("Model in " + filename) + " parsed."));
      LabelledTransitionSystem lts = m.toLTS();
      Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline("LTS computed.");
      ab_markov_chain imc = m.toIMC(lts);
      Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline("IMC computed.");
      ab_markov_chain delimitedIMC = AMSR.Model.cutIMC(imc);
      Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline("Delimited IMC computed.");
      string s = "";
      AMSR.property[] properties = m.properties;
      System.Text.StringBuilder contents = new System.Text.StringBuilder();
      int i = 0;
      AMSR.property prop;
      for (; i < properties.Length; i = i + 1)
      {
        prop = properties[i];
        contents.AppendLine(("// " + prop.decl_string));
        contents.Append("Pmax=? [ F");
        contents.Append(((" ( " + prop.decl_string) + " ) "));
        contents.Append("]\n");
        contents.Append("Pmin=? [ F");
        contents.Append(((" ( " + prop.decl_string) + " ) "));
        contents.Append("]\n");
      }
      s = contents.ToString();
      AMSR.MarkovDecisionProcess mdp = new AMSR.MarkovDecisionProcess(delimitedIMC);
      // write the model
      string filenamepm = (prefix + ".pm");
      System.IO.StreamWriter pmsw = new FileInfo(filenamepm).CreateText();
      string modelText = mdp.ToPrismModel(m.symbols);
      pmsw.Write(modelText);
      pmsw.Flush();
      pmsw.Close();
      Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline((prefix + ".pm generated."));
      // write the pctl
      string filenamepctl = (prefix + ".pctl");
      System.IO.StreamWriter pctlsw = new FileInfo(filenamepctl).CreateText();
      pctlsw.Write(s);
      pctlsw.Flush();
      pctlsw.Close();
      Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline((prefix + ".pctl generated."));
      // F# unit is represented as null, so returning null is the unit result.
      return null;
    }
  }
  /// <summary>
  /// Same pipeline as ArgsTranslationWithLimit, but with no limit argument; only index 1 of the
  /// shared arguments is read.
  /// </summary>
  [System.Serializable]
  internal class ArgsTranslationDefault : FastFunc<Unit, Unit>
  {
    internal ArgsTranslationDefault()
    {
    }
    public override Unit Invoke(Unit unitVar)
    {
      string filename = Program.CommandArgs[1];
      string prefix = filename.Substring(0, filename.LastIndexOf("."));
      AMSR.Model m = AMSR.AMSR_Parser.AMSR_Parser.Parse(filename);
      // With no limit given, the model's static default limit is used.
      m.state_space_limit = AMSR.Model.default_state_space_limit;
      Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline((("Model in " + filename) + " parsed."));
      LabelledTransitionSystem lts = m.toLTS();
      Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline("LTS computed.");
      ab_markov_chain imc = m.toIMC(lts);
      Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline("IMC computed.");
      ab_markov_chain delimitedIMC = AMSR.Model.cutIMC(imc);
      Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline("Delimited IMC computed.");
      string s = "";
      AMSR.property[] properties = m.properties;
      System.Text.StringBuilder contents = new System.Text.StringBuilder();
      int i = 0;
      AMSR.property prop;
      for (; i < properties.Length; i = i + 1)
      {
        prop = properties[i];
        contents.AppendLine(("// " + prop.decl_string));
        contents.Append("Pmax=? [ F");
        contents.Append(((" ( " + prop.decl_string) + " ) "));
        contents.Append("]\n");
        contents.Append("Pmin=? [ F");
        contents.Append(((" ( " + prop.decl_string) + " ) "));
        contents.Append("]\n");
      }
      s = contents.ToString();
      AMSR.MarkovDecisionProcess mdp = new AMSR.MarkovDecisionProcess(delimitedIMC);
      // write the model
      string filenamepm = (prefix + ".pm");
      System.IO.StreamWriter pmsw = new FileInfo(filenamepm).CreateText();
      string modelText = mdp.ToPrismModel(m.symbols);
      pmsw.Write(modelText);
      pmsw.Flush();
      pmsw.Close();
      Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline((prefix + ".pm generated."));
      // write the pctl
      string filenamepctl = (prefix + ".pctl");
      System.IO.StreamWriter pctlsw = new FileInfo(filenamepctl).CreateText();
      pctlsw.Write(s);
      pctlsw.Flush();
      pctlsw.Close();
      Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline((prefix + ".pctl generated."));
      return null;
    }
  }
  /// <summary>
  /// Same "-u" test as UniqueFlagMatcher, kept as a separate closure type.
  /// </summary>
  [System.Serializable]
  internal class UniqueFlagCheck : FastFunc<string, bool>
  {
    internal UniqueFlagCheck()
    {
    }
    public override bool Invoke(string el)
    {
      return string.Equals(el, "-u");
    }
  }
  internal partial class CommandLineLimitedAction : FastFunc<Unit, Unit>
  {
    /// <summary>
    /// Holds the full argument array from RunTranslation, with the program path at index 0 and a
    /// limit expected at index 2.
    /// </summary>
    public string[] args;
    internal CommandLineLimitedAction(string[] args)
    {
      this.args = args;
    }
  }
  /// <summary>
  /// Indexed SourceState predicate; the element is read at call time, as in IndexedStateMatcher.
  /// </summary>
  internal class IndexedStateChooser : FastFunc<mdp_transition, bool>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int[] indexedStates;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Index;
    internal IndexedStateChooser(int[] indexedStates, int index)
    {
      this.indexedStates = indexedStates;
      this.Index = index;
    }
    public override bool Invoke(mdp_transition tr)
    {
      return tr.SourceState == indexedStates[Index];
    }
  }
  /// <summary>
  /// Multiset equality predicate against a captured reference.
  /// </summary>
  [System.Serializable]
  internal class MultisetEquality : FastFunc<multiset, bool>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public multiset Reference;
    internal MultisetEquality(multiset reference)
    {
      this.Reference = reference;
    }
    public override bool Invoke(multiset el)
    {
      return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<multiset>(el, this.Reference);
    }
  }
  /// <summary>
  /// First-item-only tuple predicate.
  /// </summary>
  [System.Serializable]
  internal class MultisetTupleFilter : FastFunc<Microsoft.FSharp.Core.Tuple<multiset, int, interval, multiset>, bool>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public multiset Reference;
    internal MultisetTupleFilter(multiset reference)
    {
      this.Reference = reference;
    }
    public override bool Invoke(Microsoft.FSharp.Core.Tuple<multiset, int, interval, multiset> tuple)
    {
      return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<multiset>(tuple.Item1, this.Reference);
    }
  }
  /// <summary>
  /// Fixed-state SourceState predicate.
  /// </summary>
  [System.Serializable]
  internal class StateEqualsMatcher : FastFunc<mdp_transition, bool>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int ExpectedState;
    internal StateEqualsMatcher(int expectedState)
    {
      this.ExpectedState = expectedState;
    }
    public override bool Invoke(mdp_transition tr)
    {
      return tr.SourceState == this.ExpectedState;
    }
  }
  /// <summary>
  /// Summing fold over alternatives counts.
  /// </summary>
  [System.Serializable]
  internal class AlternativeCountReducer : OptimizedClosures.FastFunc2<int, mdp_transition, int>
  {
    internal AlternativeCountReducer()
    {
    }
    public override int Invoke(int acc, mdp_transition trSet)
    {
      return trSet.alternatives.Count + acc;
    }
  }
  /// <summary>
  /// Indexed SourceState predicate over indexedS.
  /// </summary>
  internal class IndexedStateResolver : FastFunc<mdp_transition, bool>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int[] indexedS;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Index;
    internal IndexedStateResolver(int[] indexedS, int index)
    {
      this.indexedS = indexedS;
      this.Index = index;
    }
    public override bool Invoke(mdp_transition tr)
    {
      return tr.SourceState == indexedS[Index];
    }
  }
  internal partial class CommandLineAction : FastFunc<Unit, Unit>
  {
    /// <summary>
    /// Holds the full argument array, with the program path at index 0 and the input file at index
    /// 1.
    /// </summary>
    public string[] args;
    internal CommandLineAction(string[] args)
    {
      this.args = args;
    }
  }
  /// <summary>
  /// Indexed SourceState predicate over indexedStates.
  /// </summary>
  internal class IndexedStateSelector : FastFunc<mdp_transition, bool>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int[] indexedStates;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Index;
    internal IndexedStateSelector(int[] indexedStates, int index)
    {
      this.indexedStates = indexedStates;
      this.Index = index;
    }
    public override bool Invoke(mdp_transition tr)
    {
      return tr.SourceState == indexedStates[Index];
    }
  }
  /// <summary>
  /// Multiset equality predicate.
  /// </summary>
  [System.Serializable]
  internal class MultisetEqualsCheck : FastFunc<multiset, bool>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public multiset Reference;
    internal MultisetEqualsCheck(multiset reference)
    {
      this.Reference = reference;
    }
    public override bool Invoke(multiset el)
    {
      return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<multiset>(el, this.Reference);
    }
  }
  /// <summary>
  /// First-item-only tuple predicate.
  /// </summary>
  [System.Serializable]
  internal class MultisetTupleCheck : FastFunc<Microsoft.FSharp.Core.Tuple<multiset, int, interval, multiset>, bool>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public multiset Reference;
    internal MultisetTupleCheck(multiset reference)
    {
      this.Reference = reference;
    }
    public override bool Invoke(Microsoft.FSharp.Core.Tuple<multiset, int, interval, multiset> tuple)
    {
      return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<multiset>(tuple.Item1, this.Reference);
    }
  }
  /// <summary>
  /// Fixed-state SourceState predicate.
  /// </summary>
  [System.Serializable]
  internal class StateCheck : FastFunc<mdp_transition, bool>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int ExpectedState;
    internal StateCheck(int expectedState)
    {
      this.ExpectedState = expectedState;
    }
    public override bool Invoke(mdp_transition tr)
    {
      return tr.SourceState == this.ExpectedState;
    }
  }
  /// <summary>
  /// Summing fold over alternatives counts.
  /// </summary>
  [System.Serializable]
  internal class AlternativeCountSum : OptimizedClosures.FastFunc2<int, mdp_transition, int>
  {
    internal AlternativeCountSum()
    {
    }
    public override int Invoke(int acc, mdp_transition trSet)
    {
      return trSet.alternatives.Count + acc;
    }
  }
  /// <summary>
  /// Indexed SourceState predicate over indexedS.
  /// </summary>
  internal class IndexedStateTest : FastFunc<mdp_transition, bool>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int[] indexedS;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Index;
    internal IndexedStateTest(int[] indexedS, int index)
    {
      this.indexedS = indexedS;
      this.Index = index;
    }
    public override bool Invoke(mdp_transition tr)
    {
      return tr.SourceState == indexedS[Index];
    }
  }
  /// <summary>
  /// Unique-mode limited translation, run for "-u" with four arguments. It reads the file and limit
  /// from the array it was given, not from Launcher.
  /// </summary>
  internal class UniqueLimitedTranslation : FastFunc<Unit, Unit>
  {
    public string[] args;
    internal UniqueLimitedTranslation(string[] args)
    {
      this.args = args;
    }
    public override Unit Invoke(Unit unitVar)
    {
      string filename = args[1];
      // The limit must sit at index 2, just before the flag. With "tool.exe net.amsr -u 5000",
      // index 2 is "-u" and int.Parse throws FormatException.
      int limit = int.Parse(args[2]);
      string prefix = filename.Substring(0, filename.LastIndexOf("."));
      Model m = AMSR.AMSR_Parser.AMSR_Parser.Parse(filename);
      m.state_space_limit = limit;
      Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline((("Model in " + filename) + " parsed."));
      LabelledTransitionSystem lts = m.toLTS();
      Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline("LTS computed.");
      ab_markov_chain imc = m.toIMC(lts);
      Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline("IMC computed.");
      ab_markov_chain delimitedIMC = AMSR.Model.cutIMC(imc);
      Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline("Delimited IMC computed.");
      string s = "";
      AMSR.property[] properties = m.properties;
      System.Text.StringBuilder contents = new System.Text.StringBuilder();
      int i = 0;
      for (; i < properties.Length; i = i + 1)
      {
        AMSR.property prop = properties[i];
        contents.AppendLine(("// " + prop.decl_string));
        contents.Append("Pmax=? [ F");
        contents.Append(((" ( " + prop.decl_string) + " ) "));
        contents.Append("]\n");
        contents.Append("Pmin=? [ F");
        contents.Append(((" ( " + prop.decl_string) + " ) "));
        contents.Append("]\n");
      }
      s = contents.ToString();
      AMSR.MarkovDecisionProcess mdp = new AMSR.MarkovDecisionProcess(delimitedIMC);
      // write the model
      string filenamepm = (prefix + ".pm");
      StreamWriter pmsw = new FileInfo(filenamepm).CreateText();
      string modelText = mdp.ToPrismModel(m.symbols);
      pmsw.Write(modelText);
      pmsw.Flush();
      pmsw.Close();
      Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline((prefix + ".pm generated."));
      // write the pctl
      string filenamepctl = (prefix + ".pctl");
      StreamWriter pctlsw = new FileInfo(filenamepctl).CreateText();
      pctlsw.Write(s);
      pctlsw.Flush();
      pctlsw.Close();
      Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline((prefix + ".pctl generated."));
      return null;
    }
  }
  /// <summary>
  /// Unique-mode translation with the model's default limit, run when "-u" comes with exactly three
  /// arguments.
  /// </summary>
  internal class UniqueDefaultTranslation : FastFunc<Unit, Unit>
  {
    public string[] args;
    internal UniqueDefaultTranslation(string[] args)
    {
      this.args = args;
    }
    public override Unit Invoke(Unit unitVar)
    {
      // The file is taken from index 1 whatever it contains. "tool.exe -u net.amsr" puts "-u"
      // there, so "-u" is used as the file name.
      string filename = args[1];
      // If there is no dot, LastIndexOf gives -1 and Substring throws.
      string prefix = filename.Substring(0, filename.LastIndexOf("."));
      Model m = AMSR.AMSR_Parser.AMSR_Parser.Parse(filename);
      m.state_space_limit = AMSR.Model.default_state_space_limit;
      Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline((("Model in " + filename) + " parsed."));
      LabelledTransitionSystem lts = m.toLTS();
      Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline("LTS computed.");
      ab_markov_chain imc = m.toIMC(lts);
      Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline("IMC computed.");
      ab_markov_chain delimitedIMC = AMSR.Model.cutIMC(imc);
      Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline("Delimited IMC computed.");
      string s = "";
      AMSR.property[] properties = m.properties;
      System.Text.StringBuilder contents = new System.Text.StringBuilder();
      int i = 0;
      for (; i < properties.Length; i = i + 1)
      {
        AMSR.property prop = properties[i];
        contents.AppendLine(("// " + prop.decl_string));
        contents.Append("Pmax=? [ F");
        contents.Append(((" ( " + prop.decl_string) + " ) "));
        contents.Append("]\n");
        contents.Append("Pmin=? [ F");
        contents.Append(((" ( " + prop.decl_string) + " ) "));
        contents.Append("]\n");
      }
      s = contents.ToString();
      AMSR.MarkovDecisionProcess mdp = new AMSR.MarkovDecisionProcess(delimitedIMC);
      // write the model
      string filenamepm = (prefix + ".pm");
      StreamWriter pmsw = new FileInfo(filenamepm).CreateText();
      string modelText = mdp.ToPrismModel(m.symbols);
      pmsw.Write(modelText);
      pmsw.Flush();
      pmsw.Close();
      Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline((prefix + ".pm generated."));
      // write the pctl
      string filenamepctl = (prefix + ".pctl");
      StreamWriter pctlsw = new FileInfo(filenamepctl).CreateText();
      pctlsw.Write(s);
      pctlsw.Flush();
      pctlsw.Close();
      Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline((prefix + ".pctl generated."));
      return null;
    }
  }
  /// <summary>
  /// True only for the exact, case-sensitive string "-u". RunTranslation uses this check to choose
  /// a branch.
  /// </summary>
  [System.Serializable]
  internal class UniqueFlagMatcher : FastFunc<string, bool>
  {
    internal UniqueFlagMatcher()
    {
    }
    public override bool Invoke(string el)
    {
      // The static string.Equals compares ordinally and returns false for a null element rather
      // than throwing.
      return string.Equals(el, "-u");
    }
  }
  /// <summary>
  /// Indexed SourceState predicate over indexedStates.
  /// </summary>
  internal class IndexedStateFinder : FastFunc<mdp_transition, bool>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int[] indexedStates;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Index;
    internal IndexedStateFinder(int[] indexedStates, int index)
    {
      this.indexedStates = indexedStates;
      this.Index = index;
    }
    public override bool Invoke(mdp_transition tr)
    {
      return tr.SourceState == indexedStates[Index];
    }
  }
  /// <summary>
  /// Multiset equality predicate against the captured reference.
  /// </summary>
  [System.Serializable]
  internal class MultisetEqualityPredicate : FastFunc<multiset, bool>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public multiset Reference;
    internal MultisetEqualityPredicate(multiset reference)
    {
      this.Reference = reference;
    }
    public override bool Invoke(multiset el)
    {
      return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<multiset>(el, this.Reference);
    }
  }
  /// <summary>
  /// First-item-only tuple predicate; the other three tuple items do not affect the result.
  /// </summary>
  [System.Serializable]
  internal class MultisetTuplePredicate : FastFunc<Microsoft.FSharp.Core.Tuple<multiset, int, interval, multiset>, bool>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public multiset Reference;
    internal MultisetTuplePredicate(multiset reference)
    {
      this.Reference = reference;
    }
    public override bool Invoke(Microsoft.FSharp.Core.Tuple<multiset, int, interval, multiset> tuple)
    {
      return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<multiset>(tuple.Item1, this.Reference);
    }
  }
  /// <summary>
  /// Fixed-state SourceState predicate.
  /// </summary>
  [System.Serializable]
  internal class StatePredicate : FastFunc<mdp_transition, bool>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int ExpectedState;
    internal StatePredicate(int expectedState)
    {
      this.ExpectedState = expectedState;
    }
    public override bool Invoke(mdp_transition tr)
    {
      return tr.SourceState == this.ExpectedState;
    }
  }
  /// <summary>
  /// Summing fold: each call returns the accumulator plus the transition's alternatives count.
  /// </summary>
  [System.Serializable]
  internal class AlternativeCountFunc : OptimizedClosures.FastFunc2<int, mdp_transition, int>
  {
    internal AlternativeCountFunc()
    {
    }
    public override int Invoke(int acc, mdp_transition trSet)
    {
      return trSet.alternatives.Count + acc;
    }
  }
  /// <summary>
  /// Indexed SourceState predicate over indexedS. The array element is read when Invoke runs, not
  /// when the closure is created.
  /// </summary>
  internal class IndexedStateGuard : FastFunc<mdp_transition, bool>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int[] indexedS;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public int Index;
    internal IndexedStateGuard(int[] indexedS, int index)
    {
      this.indexedS = indexedS;
      this.Index = index;
    }
    public override bool Invoke(mdp_transition tr)
    {
      return tr.SourceState == indexedS[Index];
    }
  }
}
