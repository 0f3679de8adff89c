/*
 * Hopper that receives outgoing items, limited to the types its filter accepts.
 */
using UnityEngine;
using Zenject;

public class ExitHopperCC : AbstractHopper
{
    public ObjectTypeFilter typeFilter = new ObjectTypeFilter();
}
