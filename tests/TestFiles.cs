using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AMSR.Tests
{
    /// <summary>Temporary folders, model files, the repository's folders and program runs.</summary>
    internal static class TestFiles
    {
        public static readonly string Root = FindRoot();

        private static string FindRoot()
        {
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "AMSR.sln")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }

        public static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "amsr-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Writes the model text to a new file and returns its path.</summary>
        public static string Model(string text, string name = "model.amsr")
        {
            string path = Path.Combine(NewFolder(), name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>Copies examples/race.amsr into a new folder and returns its path.</summary>
        public static string RaceExample()
        {
            string path = Path.Combine(NewFolder(), "race.amsr");
            File.Copy(Path.Combine(Root, "examples", "race.amsr"), path);
            return path;
        }

        /// <summary>Runs a program of the build with the arguments, in the folder, and returns what it printed.</summary>
        public static string Run(string program, string arguments, string folder, bool stubsOnPath = false)
        {
            var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, program + ".dll") + "\" " + arguments)
            {
                WorkingDirectory = folder,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };
            if (stubsOnPath)
                start.Environment["PATH"] = Path.Combine(Root, "stubs") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH");
            using (Process p = Process.Start(start))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }
    }
}
