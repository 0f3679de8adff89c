using Zenject;

/// <summary>
/// A new instance is made each time it is resolved.
/// </summary>
[Bind(Bind.From.New, Bind.As.Transient, true, null, null, 255)]
public class AssetLoader
{
    [Inject]
    private XMLReflectionReader                 xmlrr;
    [Inject]
    private DiContainer                         diContainer;
}
