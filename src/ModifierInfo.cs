/// <summary>
/// Serializable map modifier metadata: display text, group membership, spawn flags that default to
/// true, and difficulty and value modifiers.
/// </summary>
[System.Serializable]
public class ModifierInfo : ComponentInfo
{
    public bool Visible = true;
    public bool SpawnOnRandomMaps = true;
    public bool AutoSpawn = true;
    public string Icon;
    public string Description;
    public string IntroText;
    public string Group;
    public bool GroupIsMandatory;
    public float DifficultyModifier;
    public float ValueModifier;
}
