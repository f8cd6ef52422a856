/*
 * Runs the translator from the command line: it starts a timer, checks the arguments for the
 * unique-export flag, picks a translation by argument count and then prints the elapsed time. The
 * flag takes one argument slot, so the count is offset by three with it and by two without.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Compatibility.OCaml;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Text;
using System;
using System.Diagnostics;
using System.IO;
namespace AmsrTranslator
{
  internal static class Launcher
  {
    internal static Stopwatch RunTimer;
    internal static string[] CommandLineArgs;
    internal static bool UniqueExportRequested;
    internal static PrintfFormat<FastFunc<TimeSpan, Unit>, TextWriter, Unit, Unit> TimeTakenFormat;

    public static void Execute()
    {
      Launcher.RunTimer = Stopwatch.StartNew();
      Launcher.CommandLineArgs = Environment.GetCommandLineArgs();
      // True if any argument passes Program.UniqueFlagCheck; the scan stops at the first match.
      Launcher.UniqueExportRequested = SeqModule.exists<string>(new Program.UniqueFlagCheck(), Program.CommandArgs);
      if (Program.UniqueExportEnabled)
      {
        // For example, a length of 4 gives case 1, the run with a state space limit, and a length
        // of 3 gives the default run.
        switch (Program.CommandArgs.Length - 3)
        {
          case 0:
            new Program.ArgsTranslationDefault().Invoke(null);
            break;
          case 1:
            new Program.ArgsTranslationWithLimit().Invoke(null);
            break;
          // Any other count, too few or too many, only prints usage.
          default:
            Pervasives.print_endline("Usage : AMSR-translator.exe <input_file_path> [<state_space_limit>] [-u]");
            Pervasives.print_endline("");
            Pervasives.print_endline("-u       =   export unique prism model");
            break;
        }
      }
      else
      {
        switch (Program.CommandArgs.Length - 2)
        {
          case 0:
            new Program.ArgsTranslationDefault().Invoke(null);
            break;
          case 1:
            new Program.ArgsTranslationWithLimit().Invoke(null);
            break;
          default:
            Pervasives.print_endline("Usage : AMSR-translator.exe <input_file_path> [<state_space_limit>] [-u]");
            Pervasives.print_endline("");
            Pervasives.print_endline("-u       =   export unique prism model");
            break;
        }
      }
      Launcher.TimeTakenFormat = new PrintfFormat<FastFunc<TimeSpan, Unit>, TextWriter, Unit, Unit, TimeSpan>("Time taken = %O");
      // This runs after either branch, so a time is printed even when only the usage text was
      // shown.
      Printf.fprintfn<FastFunc<TimeSpan, Unit>>(Console.Out, Program.TimeSpanFormat).Invoke(Program.ElapsedTimer.Elapsed);
    }
  }
}
