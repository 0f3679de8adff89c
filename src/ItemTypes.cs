/*
 * Collects, once injected, every object type from the repository whose IsItem flag is set.
 */
using System.Collections.Generic;
using System.Linq;
using Zenject;

[Bind]
public class ItemTypes : List<ObjectType>
{
    public ItemTypes()
    { }

    [Inject]
    private void Init(ObjectTypeRepo r)
    {
        this.AddRange(r.objecttypes.Values.Where(ot => ot.IsItem));
    }
}
