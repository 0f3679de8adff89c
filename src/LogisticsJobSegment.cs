/*
 * Models a transport job as an ordered list of legs between consecutive path nodes. The static
 * helpers decide which jobs can be activated and which next legs are free.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class LogisticsJobSegment
{
    public ILogisticsClient from;
    public ILogisticsClient to;
    public Tile targettile;
    public LogisticsJob job;
    public bool reserved;
}

public static class LogisticsExt
{
    public static bool SegmentAvailable(LogisticsJobSegment s)
    {
        return s != null && !s.reserved;
    }

    public static bool JobAvailable(LogisticsJob j)
    {
        return j != null && j.item.Available();
    }

    public static LogisticsJobSegment NextSegment(LogisticsJob j)
    {
        if (j != null)
        {
            // FirstOrDefault returns null for a job with no legs left, and SegmentAvailable then
            // filters that null out.
            return j.FirstOrDefault();
        }
        return null;
    }
}

public class LogisticsJob : List<LogisticsJobSegment>
{
    //The job is itself a list of segments.
    public GameObject item;

    public LogisticsJob(LogisticsPath path, GameObject item)
    {
        if (path == null) { throw new System.NullReferenceException("path"); }
        if (item == null) { throw new System.NullReferenceException("item"); }
        this.item = item;

        // A path of n nodes gives n-1 legs: A,B,C gives A to B and B to C, and a single-node path
        // gives none.
        for(int i = 0; i < path.Count - 1; i++)
        {
            LogisticsJobSegment s = new LogisticsJobSegment();
            s.job = this;
            s.from = path[i];
            s.to = path[i + 1];
            Add(s);
        }
    }

    public bool Finished()
    {
        return Count == 0;
    }
}
