/*
 * Defines a graph node by the nodes it is connected to.
 */
using System.Collections.Generic;

public interface GraphNode<T>
{
    IEnumerable<GraphNode<T>> GetConnectedNodes();
}
