using System;

public class BaseInfo : ComponentInfo
{
  public Faction Faction;
  public float AddHeightForItems; //used for the blue windmill
  public bool Serializable = true;
  //Pathfinding
  public int size = 1;
  /// <summary>
  /// An empty array rather than null, so a component without tags in its file needs no null check.
  /// </summary>
  public string[] Tags = new string[0];
}
