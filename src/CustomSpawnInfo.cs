/*
 * Plain data component holding spawn settings: spawn names, terrain, recruit condition, map
 * location, faction.
 */
using System;

public class CustomSpawnInfo : ComponentInfo
{
    public string ToSpawn;
    public string EnemySpawn;
    public string Terrain;
    public string RecruitCondition;
    public UnityEngine.Vector2 Location;
    public Boolean MainPlayerSpawn;
    public Faction Faction;
}
