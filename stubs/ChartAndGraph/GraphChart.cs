// Stand-in for Graph and Chart (ChartAndGraph: GraphChart and its DataSource): categories and points kept, nothing drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartAndGraph
{
    public class GraphChart : MonoBehaviour
    {
        readonly GraphData data = new GraphData();
        public GraphData DataSource => data;
    }

    /// <summary>Categories in the order added, each with its material and (x, y) points. Unknown categories throw.</summary>
    public class GraphData
    {
        sealed class Category { public Material material; public readonly List<KeyValuePair<double, double>> points = new List<KeyValuePair<double, double>>(); }
        readonly List<string> order = new List<string>();
        readonly Dictionary<string, Category> categories = new Dictionary<string, Category>();
        int batch;

        public void StartBatch() => batch++;
        /// <summary>
        /// EndBatch only lowers a counter here. In Graph and Chart, EndBatch applies the batched
        /// changes.
        /// </summary>
        public void EndBatch() { if (batch > 0) batch--; }
        public bool ContainsCategory(string category) => category != null && categories.ContainsKey(category);
        public IEnumerable<string> CurrentCategories() => order.ToArray();

        public void AddCategory(string category, Material material)
        {
            if (ContainsCategory(category)) throw new ArgumentException("A category named " + category + " already exists");
            categories[category] = new Category { material = material };
            order.Add(category);
        }

        public void ClearCategory(string category) => Get(category).points.Clear();
        public void AddPointToCategory(string category, double x, double y) => Get(category).points.Add(new KeyValuePair<double, double>(x, y));

        Category Get(string category) =>
            category != null && categories.TryGetValue(category, out var c) ? c : throw new ArgumentException("No category named " + category);
    }
}
