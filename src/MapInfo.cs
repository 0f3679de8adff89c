/*
 * Serializable map description holding a seed and component entries; CopyFrom replaces both with
 * another map's contents.
 */
using System.Collections.Generic;

[System.Serializable]
public class MapInfo : InfoCollection
{
    public int MapSeed;

    public void CopyFrom(MapInfo loaded_map)
    {
		MapSeed = loaded_map.MapSeed;

		while (this.Count > 0)
		{
			this.RemoveAt (0);
		}
			
		this.AddRange(loaded_map);
    }   
}
