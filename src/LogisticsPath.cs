/*
 * Stores a route through the logistics graph as an ordered list of clients, from its first node to
 * the client returned by To.
 */
using System.Collections.Generic;
using System.Linq;

public class LogisticsPath : List<ILogisticsClient>
{
    ILogisticsClient pathoutput;

    public LogisticsPath(params ILogisticsClient[] nodes) : base()
    {
        AddRange(nodes);
    }
    /// <summary>
    /// Copies every node of the shorter path and appends one more, leaving the shorter path
    /// unchanged.
    /// </summary>
    public LogisticsPath(LogisticsPath firstpath, ILogisticsClient newnode)
    {
        AddRange(firstpath);
        Add(newnode);
    }
    
    public ILogisticsClient From
    {
        get
        {
            return this.First();
        }
    }

    public override string ToString()
    {
        return this.Select(e => e.ToString()).Cat(",");
    }
}

public static class LogisticsPathExt
{
    public static ILogisticsClient To(this LogisticsPath lp)
    {
        return lp.Last();
    }
}
