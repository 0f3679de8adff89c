/// <summary>
/// Serializable map size component; converts implicitly to int, yielding its Size.
/// </summary>
[System.Serializable]
public class MapSizeInfo : ComponentInfo {

    public int Size;
    public int MinimumHostileDistance;

    public static implicit operator int(MapSizeInfo msi)
    {
        return msi.Size;
    }
}
