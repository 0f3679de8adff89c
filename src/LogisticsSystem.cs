/*
 * Holds the logistics clients, adding each stockpile zone and zeppelin station as it is added to
 * its injected collection. Links are the direct targets that each client names.
 * GetPathsStartingFrom grows routes from one client one hop per round until no new endpoint
 * appears or the round limit is reached.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

[Bind(Bind.From.New, Bind.As.Single, true, null, null, Bind.SceneAll)]
public class LogisticsSystem : List<ILogisticsClient>
{
    [Inject]
    void SubStockpiles(ReactiveCollection<StockpileZoneCC> stockpileZones)
    {
        stockpileZones.ObserveAdd().Subscribe(e => Add(e.Value));
    }

    [Inject]
    void SubZeppelinStations(ReactiveCollection<ZeppelinStationCC> zeppelinStations)
    {
        zeppelinStations.ObserveAdd().Subscribe(e => Add(e.Value));
    }

    public IEnumerable<System.Tuple<ILogisticsClient,ILogisticsClient>> GetLinks()
    {
        foreach(ILogisticsClient from in this)
        {
            foreach(ILogisticsClient to in from.GetLogisticsTargets())
            {
                yield return System.Tuple.Create(from, to);
            }
        }
    }

    public List<LogisticsPath> GetPathsStartingFrom(ILogisticsClient from)
    {
        if (from == null) { throw new System.NullReferenceException("from"); }
        List<LogisticsPath> Paths = new List<LogisticsPath>();

        foreach (ILogisticsClient pathoutput in from.GetLogisticsTargets().NotNull())
        {
            Paths.Add(new LogisticsPath(from, pathoutput));
        }

        // At most 20 rounds run; if the last round still finds new paths a warning is logged and
        // nothing deeper is explored.
        for (int i = 0; i < 20; i++)
        {
            List<LogisticsPath> foundExtensions = FindSubsequentPaths(from, Paths);
            if (foundExtensions.Count == 0)
            {
                break;
            }
            else
            {
                if (i >= 19)
                {
                    Debug.LogWarning("Exceeded 20 hops in path generation.");
                }
            }
            Paths.AddRange(foundExtensions);
        }

        return Paths;
    }

    static List<LogisticsPath> FindSubsequentPaths(ILogisticsClient startNode, List<LogisticsPath> existing)
    {
        List<LogisticsPath> newPaths = new List<LogisticsPath>();
        // A path is extended only to targets that are neither the start node nor the endpoint of
        // an existing path, so each client is reached by the first route found. With links A to B,
        // B to C and C to A, starting at A: round one adds A,B,C; in round two C is already an
        // endpoint and A is the start, so the search stops.
        foreach(LogisticsPath path in existing)
        {
            foreach (ILogisticsClient pathoutput in path.To().GetLogisticsTargets().NotNull())
            {
                if (pathoutput == startNode)
                {
                    continue;
                }
                else if (existing.Any(p => p.To() == pathoutput))
                {
                    continue;
                }
                else
                {
                    newPaths.Add(new LogisticsPath(path, pathoutput));
                }
            }
        }
        return newPaths;
    }
}
