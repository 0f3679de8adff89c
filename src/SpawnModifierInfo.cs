/// <summary>
/// Serializable component carrying a single SpawnModifiers string.
/// </summary>
[System.Serializable]
public class SpawnModifierInfo : ComponentInfo {

    public string SpawnModifiers;
}
