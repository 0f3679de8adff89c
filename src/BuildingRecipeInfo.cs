/// <summary>
/// Component data holding a building's ingredient string and its build options.
/// </summary>
public class BuildingRecipeInfo : ComponentInfo
{
    public string Ingredients;

    public bool InstaBuild;

    public bool CanBuildOutsideTerritory;

    public int MultiBuild;
}
