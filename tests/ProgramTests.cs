/*
 * Runs the translator and Timing programs on a race model and checks their console output, the
 * PRISM model and query files they write, and the probabilities read back from PRISM. The extern
 * alias keeps Timing's Program apart from the translator's, which is reached as global::Program.
 */
extern alias Timing;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace AMSR.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void TranslatorWithoutArgumentsPrintsUsageAndTime()
        {
            // Even the usage message is followed by the elapsed time.
            string output = TestFiles.Run("AMSR-translator", "", TestFiles.NewFolder());
            Assert.Contains("Usage : AMSR-translator.exe <input_file_path> [<state_space_limit>] [-u]", output);
            Assert.Matches(@"Time taken = \d\d:\d\d:\d\d", output);
        }

        [Fact]
        public void TimingWithoutArgumentsPrintsUsageErrorAndTime()
        {
            string output = TestFiles.Run("Timing", "", TestFiles.NewFolder());
            Assert.Contains("Usage : AMSR-translator.exe <input_file_path>", output);
            Assert.Contains("Error : ", output);
            Assert.Matches(@"Time taken = \d\d:\d\d:\d\d", output);
        }

        /// <summary>
        /// With no extra arguments the model has 10 commands; a limit of 3 with -u leaves 4.
        /// </summary>
        [Theory]
        [InlineData("", 10)]
        [InlineData(" 3 -u", 4)]
        public void TranslatorWritesPrismModelAndQueries(string more, int commands)
        {
            string model = TestFiles.RaceExample();
            string folder = Path.GetDirectoryName(model);
            string output = TestFiles.Run("AMSR-translator", "race.amsr" + more, folder);

            Assert.Contains("Model in race.amsr parsed.\nLTS computed.\nIMC computed.\nDelimited IMC computed.\nrace.pm generated.\nrace.pctl generated.\nTime taken = ", output);
            string pm = File.ReadAllText(Path.Combine(folder, "race.pm"));
            Assert.StartsWith("mdp\n\nmodule AMSR\n  S : [0..2] init 2;\n  X : [0..", pm);
            Assert.EndsWith("endmodule\n", pm);
            string[] lines = pm.Split('\n').Where(l => l.StartsWith("  []")).ToArray();
            Assert.Equal(commands, lines.Length);
            // Each of the two commands from the initial state must send probabilities 0.2 and 0.8
            // to S=1. They are compared after sorting and rounding to 10 places, which absorbs
            // floating error.
            string[] start = lines.Where(l => l.StartsWith("  [] (S=2) & (X=0) & (Y=0) & (Z=0) -> ")).ToArray();
            Assert.Equal(2, start.Length);
            foreach (string line in start)
            {
                double[] probs = Regex.Matches(line, @"([\d.]+):\(S'=1\)").Select(m => double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)).OrderBy(p => p).ToArray();
                Assert.Equal(new[] { 0.2, 0.8 }, probs.Select(p => Math.Round(p, 10)));
            }
            // The comment line ends with Environment.NewLine but each query with \n, and the whole
            // file must match exactly.
            Assert.Equal("// Z>=1" + Environment.NewLine + "Pmax=? [ F ( Z>=1 ) ]\nPmin=? [ F ( Z>=1 ) ]\n", File.ReadAllText(Path.Combine(folder, "race.pctl")));
        }

        [Fact]
        public void TimingPrintsPrismResults()
        {
            string model = TestFiles.RaceExample();
            // The expected Pmax 0.8 and Pmin 0.2 are the same two values the translator test finds
            // on the initial commands.
            string output = TestFiles.Run("Timing", "race.amsr", Path.GetDirectoryName(model), stubsOnPath: true);

            Assert.Contains("Delimited IMC computed.\nprism.bat -importtrans \"race.tra\" -mdp -fixdl -importstates \"race.sta\" -importinit \"S=2,X=0,Y=0,Z=0\"", output);
            Assert.Contains("Process :prism.bat\n// Z>=1\n", output);
            // The third argument compares to 10 decimal places.
            Assert.Equal(0.8, double.Parse(Regex.Match(output, @"Pmax=\? \[ F \( Z>=1 \) \] = (\S+)").Groups[1].Value, CultureInfo.InvariantCulture), 10);
            Assert.Equal(0.2, double.Parse(Regex.Match(output, @"Pmin=\? \[ F \( Z>=1 \) \] = (\S+)").Groups[1].Value, CultureInfo.InvariantCulture), 10);
            Assert.Matches(@"Time taken = \d\d:\d\d:\d\d", output);
        }

        [Fact]
        public void PrismMonoRunsThePrismScriptOfTheWorkingFolder()
        {
            string model = TestFiles.RaceExample();
            // Writes race.pm beside the model, whose path executePrismMono is then given.
            global::Program.translate_to_prism_language(model, 10000);
            string before = Environment.CurrentDirectory;
            // The current directory is process-wide, so it is restored in finally even when an
            // assertion throws.
            Environment.CurrentDirectory = Path.Combine(TestFiles.Root, "stubs");
            try
            {
                var results = Timing::Program.executePrismMono(Path.ChangeExtension(model, ".pm"));
                // Results come back Pmax first, then Pmin.
                Assert.Equal(new[] { 0.8, 0.2 }, results.Select(p => Math.Round(p, 10)));
            }
            finally
            {
                Environment.CurrentDirectory = before;
            }
        }
    }
}
