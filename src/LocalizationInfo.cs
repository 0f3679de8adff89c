/// <summary>
/// Serializable data component pairing a language with its localized content.
/// </summary>
[System.Serializable]
public class LocalizationInfo : ComponentInfo
{
    public string Language;
    public string Content;
}
