/// <summary>
/// Serializable component holding an array of terrain frequency modifiers.
/// </summary>
[System.Serializable]
public class TerrainModifierInfo : ComponentInfo
{
    public float[] TerrainFrequencyModifiers;
}
