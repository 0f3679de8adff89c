/*
 * Splits a graph into connected networks and finds shortest paths by breadth-first search over
 * GraphNode connections. GetNetworks floods out from the first unassigned node with GetNetwork and
 * takes that network out of the pool. GetPath scores nodes by hop count, and ResolvePath walks
 * those scores back from the goal. Both searches stop after 99 levels.
 */
using System.Collections.Generic;
using System.Linq;

public class GraphNetworkManager<T>
{
    public List<List<GraphNode<T>>> GetNetworks(IEnumerable<GraphNode<T>> allNodes)
    {
        var remaining = allNodes.ToList();
        var returnList = new List<List<GraphNode<T>>>();
        while (remaining.Count() > 0) 
        {
            var network = GetNetwork(remaining.ElementAt(0));
            // Removing the whole network makes the next pass start from a node of another network.
            remaining.RemoveAll(network);
            returnList.Add(network);
        }
        return returnList;
    }

    public List<GraphNode<T>> GetNetwork(GraphNode<T> from)
    {
        var ret = new List<GraphNode<T>>();
        IEnumerable<GraphNode<T>> candidates = new GraphNode<T>[] { from };

        for (int steps = 1; steps < 100; steps++)
        {
            ret.AddRange(candidates);

            candidates = candidates.NotNull().SelectMany(n => n.GetConnectedNodes()).Where(n => !ret.Contains(n)).Distinct().ToList();

            if (candidates.Count() == 0)
            {
                break;
            }
        }

        return ret;
    }

    public IEnumerable<GraphNode<T>> GetPath(GraphNode<T> from, GraphNode<T> to)
    {
        if (from == to)
            return new GraphNode<T>[] { from };

        var scores = new Dictionary<GraphNode<T>, int>();
        IEnumerable<GraphNode<T>> candidates = new GraphNode<T>[] { from };
        scores.Add(from, 0);
        for (int distance = 1; distance < 100; distance++)
        {
            candidates = candidates.SelectMany(n => n.GetConnectedNodes()).Where(n => !scores.Keys.Contains(n)).ToList();

            if (candidates.Count() == 0)
            {
                break;
            }

            foreach (var n in candidates.Distinct())
            {
                scores.Add(n, distance);
            }

            if (candidates.Contains(to))
            {
                return ResolvePath(from, to, scores);
            }
        }

        // This is null, not an empty sequence, when the goal is not reached within 99 hops, and
        // callers test for null.
        return null;
    }

    IEnumerable<GraphNode<T>> ResolvePath(GraphNode<T> from, GraphNode<T> to, Dictionary<GraphNode<T>, int> scores)
    {
        var ret = new List<GraphNode<T>>() { to };

        for (int distance = scores[to] - 1; distance >= 0; --distance)
        {
            // For A–B–C the scores are A0, B1 and C2, so the walk from C picks B at distance 1 and
            // A at 0, and reversing gives A, B, C. This needs each connection listed on both
            // nodes, as First throws when no neighbour has the wanted score.
            ret.Add(ret.Last().GetConnectedNodes().First(n => scores.ContainsKey(n) && scores[n] == distance));
        }

        ret.Reverse();
        return ret;
    }
}
