/*
 * Command-line driver that parses a reaction model, builds the LTS, then the interval chain, then
 * the cut chain and then the MDP, printing a line after each stage. It writes the MDP in PRISM's
 * explicit format next to the model and then runs PRISM on the model path. ArgsRunner and
 * ArgsLauncher both pass their args to translate_and_check, and Main only hands control to
 * ProgramEntry.Start. The files have to be written before executePrismDotNET_on_model is called,
 * and that call must return two numbers per property, Pmax first and then Pmin.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

public static partial class Program
{
    /// <summary>
    /// args: program, model file, optional state space limit (10000 when absent). Builds the MDP
    /// of the delimited chain, writes it next to the model as explicit .sta, .tra and .ini files
    /// with the .pctl queries, runs PRISM on them and prints each property's Pmax and Pmin.
    /// </summary>
    internal static void translate_and_check(string[] args)
    {
        string filename = args[1];
        // A third argument that is not an integer makes int.Parse throw a FormatException.
        int limit = args.Length > 2 ? int.Parse(args[2]) : AMSR.Model.default_state_space_limit;
        // For "models/race.amsr" the prefix is "models/race". A filename with no dot gives
        // LastIndexOf -1, and Substring then throws.
        string prefix = filename.Substring(0, filename.LastIndexOf("."));
        AMSR.Model m = AMSR.AMSR_Parser.AMSR_Parser.Parse(filename);
        // The limit is set before toLTS, because state exploration stops once that many states
        // exist.
        m.state_space_limit = limit;
        Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline("Model in " + filename + " parsed.");
        AMSR.LabelledTransitionSystem lts = m.toLTS();
        Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline("LTS computed.");
        AMSR.ab_markov_chain imc = m.toIMC(lts);
        Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline("IMC computed.");
        AMSR.ab_markov_chain delimitedIMC = AMSR.Model.cutIMC(imc);
        Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline("Delimited IMC computed.");
        AMSR.MarkovDecisionProcess mdp = new AMSR.MarkovDecisionProcess(delimitedIMC);
        var open = new Program.StreamWriterOpener();

        // A state's position in this array is the number written in .sta and used as TargetIndex
        // in .tra.
        AMSR.multiset[] states = Microsoft.FSharp.Collections.SetModule.to_array(mdp.multisetsS);
        var names = new List<string>();
        for (int i = 0; i < mdp.InitialState.size; i++)
            names.Add(m.symbols.get(i).Value);
        using (StreamWriter sta = open.Invoke(prefix + ".sta"))
        {
            // The header names the variables in symbol order, so each .sta row lists its counts in
            // the same order.
            sta.WriteLine("(" + string.Join(",", names) + ")");
            for (int i = 0; i < states.Length; i++)
                sta.WriteLine(i + ":(" + states[i].ToPRISMString() + ")");
        }

        int[] indexedS = Microsoft.FSharp.Collections.SetModule.to_array(mdp.S);
        using (StreamWriter tra = open.Invoke(prefix + ".tra"))
        {
            // The .tra header gives the number of states, the number of choices and the total
            // number of alternatives, which the fold sums over all transitions.
            tra.WriteLine(indexedS.Length + " " + mdp.transitions.Count + " "
                + Microsoft.FSharp.Collections.SetModule.fold(new Program.AlternativeCountAccumulator(), 0, mdp.transitions));
            for (int i = 0; i < indexedS.Length; i++)
            {
                // c numbers the choices of state i from 0 and becomes the second column of each
                // row.
                int c = 0;
                foreach (AMSR.mdp_transition tr in Microsoft.FSharp.Collections.SetModule.filter(new Program.IndexedStateMatcher(indexedS, i), mdp.transitions))
                {
                    foreach (AMSR.mdp_alternative alt in tr.alternatives)
                        tra.WriteLine(i + " " + c + " " + alt.TargetIndex + " " + alt.prob.ToString("R", CultureInfo.InvariantCulture));
                    c++;
                }
            }
        }

        using (StreamWriter ini = open.Invoke(prefix + ".ini"))
            ini.Write(mdp.InitialState.ToPRISMInitString(m.symbols));
        using (StreamWriter pctl = open.Invoke(prefix + ".pctl"))
            pctl.Write(AMSR.Model.toMDPProperties_directly(delimitedIMC, m.properties));

        // The results come in pairs per property: for property k, results[2k] is Pmax and
        // results[2k+1] is Pmin. Property 1, for example, reads results[2] and results[3].
        List<double> results = Program.executePrismDotNET_on_model(filename);
        foreach (int k in new Program.PropertyIndexSequence(m.properties, 0, 0, 0))
        {
            string decl = m.properties[k].decl_string;
            Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline("// " + decl);
            Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline("Pmax=? [ F ( " + decl + " ) ] = " + results[2 * k].ToString(CultureInfo.InvariantCulture));
            Microsoft.FSharp.Compatibility.OCaml.Pervasives.print_endline("Pmin=? [ F ( " + decl + " ) ] = " + results[2 * k + 1].ToString(CultureInfo.InvariantCulture));
        }
    }

    internal partial class ArgsRunner
    {
        public override Microsoft.FSharp.Core.Unit Invoke(Microsoft.FSharp.Core.Unit unitVar)
        {
            // The unit result is null, the only value of F# unit.
            Program.translate_and_check(args);
            return null;
        }
    }

    internal partial class ArgsLauncher
    {
        public override Microsoft.FSharp.Core.Unit Invoke(Microsoft.FSharp.Core.Unit unitVar)
        {
            // The same check as ArgsRunner, run on this launcher's own args field.
            Program.translate_and_check(args);
            return null;
        }
    }
}

namespace Timing
{
    internal static class EntryPoint
    {
        public static void Main()
        {
            ProgramEntry.Start();
        }
    }
}
