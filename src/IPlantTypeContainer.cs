/// <summary>
/// Exposes a zone's crop choice together with its status text and warning state.
/// </summary>
public interface IPlantTypeContainer
{
    ObjectType GetPlantType();
    void SetPlantType(ObjectType t);
    string FarmStatus();
    bool Warning();
}
