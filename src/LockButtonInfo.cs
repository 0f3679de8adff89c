/// <summary>
/// Serializable data component that holds an array of string identifiers.
/// </summary>
[System.Serializable]
public class LockButtonInfo : ComponentInfo
{
    public string[] Identifiers;
}
