using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace AMSR.Prism_Parser
{
    /// <summary>
    /// Reads the results file that PRISM exports: the values are the lines that are numbers.
    /// </summary>
    public class Prism_Parser
    {
        public static List<double> Parse(string path)
        {
            List<double> results = new List<double>();
            foreach (string line in File.ReadAllLines(path))
            {
                if (double.TryParse(line.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
                    results.Add(value);
            }
            return results;
        }
    }
}
