/// <summary>
/// Serializable named component collection describing one map modifier, looked up by name.
/// </summary>
[System.Serializable]
public class MapModifierInfo : InfoCollection
{
}
