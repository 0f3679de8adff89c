/*
 * Describes where and how often something may spawn: a tile-type filter, a base frequency scaled
 * by named modifiers, and whether an occupied tile is acceptable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

public class SpawnerInfo : ComponentInfo
{

  public float SpawnFrequency;
  public string[] SpawnTiles = "Floor_Grass,Floor_Sand".CommaSplit();
  public bool SpawnCohesive;
  public int SpawnClusterExtent = 1;
  public NumRange SpawnClusterSize;
  public bool CanSpawnOnOtherItems;
  public bool RequireWalkable = false;

  public bool CanSpawnOn(string tiletype) {
    // An empty tile list allows every tile type.
    return SpawnTiles.Length == 0 || SpawnTiles.Contains(tiletype);
  }

  public float CalcSpawnFrequency(string tiletype, List<SpawnModifierInfo> spawnmodifiers) {
    float f = SpawnFrequency;
    if (spawnmodifiers != null)
    {
      foreach (var smd in spawnmodifiers.NotNull()) {
        foreach (string s in smd.SpawnModifiers.CommaSplit())
        {
          // Entries look like name*factor, and each one matching this name multiplies the
          // frequency: a base of 2 with factor 1.5 gives 3.
          if (name == s.Split('*')[0])
          {
            f *= s.Split('*')[1].ToFloat();
          }
        }
      }
    }
    return CanSpawnOn(tiletype) ? f : 0;
  }

  public bool CanSpawnScenery(Tile tile)
  {
    // An occupied tile is accepted only when spawning on other items is allowed and at most one
    // thing is on it.
    return CanSpawnOn(tile.type.name) && (Tile.Free(tile) || (CanSpawnOnOtherItems && tile.stuffOnTile.Count <= 1));
  }
}
