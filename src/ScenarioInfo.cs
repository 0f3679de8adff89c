/// <summary>
/// Named component collection for a scenario, plus its modifier, description, icon, number and seed
/// data.
/// </summary>
public class ScenarioInfoCollection : InfoCollection
{
}

public class ScenarioInfo : ComponentInfo
{
    public string[] Modifiers;
    public string Description;
    public string Icon;
    public int Number;
    public int MapSeed;
}
