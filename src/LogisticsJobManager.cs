/*
 * Turns the logistics graph into transport jobs and hands out their legs. GetJobs lazily pairs
 * each item a client offers with each path from that client whose end wants it. ActivateJobs
 * reserves the item and a drop tile for each leg and keeps the job active. Workers take the first
 * unreserved leg of each active job and report it done through FinalizeSegment, which moves the
 * job to its next leg.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

[Bind(Bind.From.New, Bind.As.Single, true, null, null, Bind.SceneAll)]
public class LogisticsJobManager
{
    [Inject]
    LogisticsSystem logisticsSystem;

    List<LogisticsJob> ActivatedJobs = new List<LogisticsJob>();

    public IEnumerable<LogisticsJob> GetJobs()
    {
        foreach (ILogisticsClient from in logisticsSystem.NotNull())
        {
            List<LogisticsPath> paths = logisticsSystem.GetPathsStartingFrom(from);
            foreach(GameObject go in from.ProvidedItems().NotNull().AvailableElements())
            {
                foreach(LogisticsPath path in paths)
                {
                    if (path.To().WantsToHave(go))
                    {
                        yield return new LogisticsJob(path, go);
                    }
                }
            }
        }
    }

    public IEnumerable<LogisticsJobSegment> RequestAvailableSegment()
    {
        ActivateJobs();
        return ActivatedJobs.Select(LogisticsExt.NextSegment).Where(LogisticsExt.SegmentAvailable);
    }

    void ActivateJobs()
    {
        foreach(LogisticsJob job in GetJobs().Where(LogisticsExt.JobAvailable))
        {
            Dictionary<LogisticsJobSegment, Tile> assignments = 
                job.ToDictionary(
                    s => s, 
                    s => s.to.AvailableTileForLogisticsSystem()
                );
            // A job is activated only if every leg has a free tile at its destination; otherwise
            // nothing is reserved for it.
            if (assignments.Values.Any(v => v == null)) continue;

            job.Reserve(job.item);
            foreach(var segment in job)
            {
                segment.targettile = assignments[segment];
                job.Reserve(segment.targettile);
            }
            Debug.Log("4444 = " + 4444);
            ActivatedJobs.Add(job);
        }
    }

    internal void FinalizeSegment(GameObject item, Tile tileToDropOn)
    {
        // Single needs exactly one active job carrying this item and throws otherwise.
        LogisticsJob job = ActivatedJobs.Single(j => j.item == item);
        if (job.Count > 0)
        {
            job.RemoveAt(0);
        }
        if (job.Count == 0)
        {
            ActivatedJobs.Remove(job);
            return;
        }
        // The item is reserved again for the next leg; a job with no legs left was already dropped
        // above.
        job.Reserve(item);
    }
}
