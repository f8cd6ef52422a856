// Stand-in for the GLEE graph layout and renderer (Microsoft.Glee.Drawing and
// Microsoft.Glee.GraphViewerGdi), which no registry serves: nodes on a grid, edges as lines.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Microsoft.Glee.Drawing
{
    public class Graph
    {
        internal readonly List<string> Nodes = new List<string>();
        internal readonly List<string[]> Edges = new List<string[]>();

        public double Width { get; internal set; }
        public double Height { get; internal set; }

        /// <summary>Adds an edge, and its source and target nodes when they are new.</summary>
        public void AddEdge(string source, string edgeLabel, string target)
        {
            if (!Nodes.Contains(source)) Nodes.Add(source);
            if (!Nodes.Contains(target)) Nodes.Add(target);
            Edges.Add(new[] { source, edgeLabel, target });
        }
    }
}

namespace Microsoft.Glee.GraphViewerGdi
{
    using Microsoft.Glee.Drawing;

    public class GraphRenderer
    {
        private const int CellWidth = 160, CellHeight = 100, BoxWidth = 110, BoxHeight = 30, Stagger = 24;
        private readonly Graph graph;
        private readonly Dictionary<string, Point> centres = new Dictionary<string, Point>();

        public GraphRenderer(Graph graph)
        {
            this.graph = graph;
        }

        /// <summary>Puts the nodes on a square grid and sizes the graph to hold it.</summary>
        public void CalculateLayout()
        {
            int columns = Math.Max(1, (int)Math.Ceiling(Math.Sqrt(graph.Nodes.Count)));
            int rows = Math.Max(1, (graph.Nodes.Count + columns - 1) / columns);
            for (int i = 0; i < graph.Nodes.Count; i++)
                centres[graph.Nodes[i]] = new Point(i % columns * CellWidth + CellWidth / 2, i / columns * CellHeight + CellHeight / 2 + i % 2 * Stagger);
            graph.Width = columns * CellWidth;
            graph.Height = rows * CellHeight + Stagger;
        }

        /// <summary>Lines for the edges (a loop above the box for an edge to itself), boxes for the nodes, then the edge labels.</summary>
        public void Render(Image image)
        {
            using (var g = Graphics.FromImage(image))
            using (var font = new Font(FontFamily.GenericSansSerif, 8))
            {
                g.Clear(Color.White);
                var labels = new List<KeyValuePair<string, Point>>();
                foreach (string[] edge in graph.Edges)
                {
                    Point a = centres[edge[0]], b = centres[edge[2]];
                    if (edge[0] == edge[2])
                    {
                        g.DrawEllipse(Pens.Gray, a.X - 12, a.Y - BoxHeight / 2 - 16, 24, 20);
                        labels.Add(new KeyValuePair<string, Point>(edge[1], new Point(a.X + 12, a.Y - BoxHeight / 2 - 18)));
                    }
                    else
                    {
                        g.DrawLine(Pens.Gray, a, b);
                        labels.Add(new KeyValuePair<string, Point>(edge[1], new Point((a.X + b.X) / 2, (a.Y + b.Y) / 2)));
                    }
                }
                foreach (var node in centres)
                {
                    var box = new Rectangle(node.Value.X - BoxWidth / 2, node.Value.Y - BoxHeight / 2, BoxWidth, BoxHeight);
                    g.FillRectangle(Brushes.LightYellow, box);
                    g.DrawRectangle(Pens.Black, box);
                    g.DrawString(node.Key, font, Brushes.Black, box, new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center });
                }
                foreach (var label in labels)
                    g.DrawString(label.Key, font, Brushes.Blue, label.Value);
            }
        }
    }
}
