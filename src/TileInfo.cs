/// <summary>
/// Component data describing a tile; walkable and buildable ground default to true.
/// </summary>
public class TileInfo : ComponentInfo
{
    public float ChildHeight;

    public bool FixedRotation;

    public bool Fertile;

    public string SpawnOnTop;

    public bool Walkable = true;

    public bool BuildableGround = true;
}
