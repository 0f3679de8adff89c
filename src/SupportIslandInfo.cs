/// <summary>
/// Serializable support island entry: name, goods, load and travel times.
/// </summary>
[System.Serializable]
public class SupportIslandInfo : ComponentInfo {
    public string IslandName;
    public string[] Goods;
    public float TimeToLoad = 30f;
    public float TimeToTravel = 90f;
}
