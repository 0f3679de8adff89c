using System;

/// <summary>
/// Abstract base class for info containers that are serialized from XML.
/// Info containers will also have their fields populated by the XMLReflectionReader.
/// </summary>
[Serializable]
public class ComponentInfo
{
    /// <summary>
    /// Also used as the key for repository lookups and spawn modifier matching.
    /// </summary>
    public string name;

    /// <summary>
    /// Will be overwritten by concrete class; allows Zenject to figure out concrete type from faction (not yet used) maybe allows making overridden interface methods
    /// </summary>
    public virtual Type InstantiationType { get { return null; } }
}
