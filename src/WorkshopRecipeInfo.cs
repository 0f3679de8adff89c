/// <summary>
/// Holds workshop recipe data as strings for outputs, inputs and workshops; ProductionTime defaults
/// to 15.
/// </summary>
public class WorkshopRecipeInfo : ComponentInfo
{
    public string Outputs;
    public string Inputs;
    public string Workshops;
    public int    ProductionTime = 15;
}
