/// <summary>
/// Lets an object draw its own connection arrows through an ArrowManager.
/// </summary>
public interface IArrowCreator
{
    void OnCreateArrows(ArrowManager am);
}
