/*
 * Bundles the inputs of an analysis: rewrite rules, a term multiset, a symbol table, properties
 * and a state-space limit. It also offers static helpers that turn results into text or images.
 * ToImc and toDelimitedIMC both call toLTS and then toIMC, and the delimited form also passes the
 * chain through cutIMC. toMDPProperties_directly writes a maximum and a minimum reachability query
 * for each property. fractionString prints a number as a rational where it can, and saveGraphImage
 * renders a chain's graph to a bitmap file.
 */
using System;
using System.IO;
using System.Drawing;
using System.Text;
using Microsoft.Glee.Drawing;
using Microsoft.Glee.GraphViewerGdi;

namespace AMSR
{
    [Serializable]//the capability to be serialized
    public partial class Model
    {
        internal SymbolTable<string> symbolTable;
        internal ab_rw_rule[] ruleArray;
        internal multiset termState;
        internal property[] propertyArray;
        public int state_space_limit;

        public Model(ab_rw_rule[] rules, multiset term, SymbolTable<string> symbols,
                     property[] properties, int limit)
        {
            symbolTable = symbols; ruleArray = rules; termState = term; propertyArray = properties;
            state_space_limit = limit;
        }

        public Model(ab_rw_rule[] rules, multiset term, SymbolTable<string> symbols, property[] properties)
        {
            // Without a limit argument the model falls back to default_state_space_limit, which is
            // 10000.
            symbolTable = symbols; ruleArray = rules; termState = term; propertyArray = properties; state_space_limit = Model.default_state_space_limit;
        }

        public static int default_state_space_limit { get { return 10000; } }
        public static bool DEBUG { get { return true; } }

        public SymbolTable<string> symbols { get { return symbolTable; } }

        public ab_rw_rule[] rules { get { return ruleArray; } }

        public multiset term { get { return termState; } }

        public property[] properties { get { return propertyArray; } }

        public ab_markov_chain ToImc()
        {
            // Transform the model into an Abstract Markov chain
            var input_LTS = this.toLTS();
            var iMC = this.toIMC(input_LTS);
            return iMC;
        }

        public static string fractionString(double value)
        {
            string result = value.ToString();
            try
            {
                // If the Rational conversion throws, the plain ToString text computed above is
                // returned instead.
                var r = new myMath.Rational(value);
                result = r.ToString();
            }
            catch (Exception)
            {
            }
            return result;
        }

        public ab_markov_chain toDelimitedIMC()
        {
            // Transform the model into an Abstract Markov chain
            var input_LTS = this.toLTS();
            var iMC = this.toIMC(input_LTS);

            // The cut chain is returned in place of the full one; ToImc returns the uncut result
            // of the same two steps.
            var delimited_iMC = Model.cutIMC(iMC);

            return delimited_iMC;
        }

        public static string toMDPProperties_directly(ab_markov_chain input, property[] properties)
        {
            StringBuilder sbPRISM = new StringBuilder();

            //Add properties
            for (int index = 0; index < properties.Length; index++)
            {
                var p = properties[index];
                //PROPERTIES
                sbPRISM.AppendLine("// " + p.decl_string);
                sbPRISM.Append("Pmax=? [ F");
                sbPRISM.Append(" ( " + p.decl_string + " ) ");
                sbPRISM.Append("]\n");
                sbPRISM.Append("Pmin=? [ F");
                sbPRISM.Append(" ( " + p.decl_string + " ) ");
                sbPRISM.Append("]\n");
            }

            return sbPRISM.ToString();
        }

        public static void saveGraphImage(ab_markov_chain abMC, string outFileName)
        {
            // The working directory is captured here so it can be set back after rendering and
            // saving.
            string sdir = Directory.GetCurrentDirectory();
            Graph graph = abMC.ToGLEEGraph();
            GraphRenderer renderer = new GraphRenderer(graph);
            // The layout is calculated before the bitmap is sized from graph.Width and
            // graph.Height and before Render draws into it.
            renderer.CalculateLayout();
            using Bitmap bitmap = new Bitmap((int)graph.Width, (int)graph.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            renderer.Render(bitmap);
            bitmap.Save(outFileName);
            Directory.SetCurrentDirectory(sdir);
        }
    }
}
