/*
 * Hopper whose type marks it as a source of incoming depot items.
 */
using Zenject;

public class EntryHopperCC : AbstractHopper
{
}
