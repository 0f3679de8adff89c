/*
 * Places overhang objects along tile borders. OverhangRepo parses each object type's Overhang
 * setting, a comma list of tileType=neighbourType pairs, into triples of tile type, neighbour type
 * and object type name. OverhangFactory walks every tile. For each triple whose first entry
 * matches the tile, it creates the object on that tile once per orthogonal neighbour whose type
 * matches, each with a rotation for that side and a random integer from 0 to 99.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Zenject;

[Bind(Bind.From.New, Bind.As.Single, true, null, null, -1)]
public class OverhangRepo : System.Collections.Generic.List<string[]>
{
    [Inject]
    public OverhangRepo(ObjectTypeRepo objectTypeRepo)
    {
        foreach (ObjectType ot in objectTypeRepo.All.Where(ot => ot.modelInfo.Overhang != string.Empty && ot.modelInfo.Overhang != null))
        {
            foreach (string s in ot.modelInfo.Overhang.CommaSplit())
            {
                // Overhang "Grass=Water" on type Reed yields {"Grass", "Water", "Reed"}. Each
                // entry must contain '=' or index 1 throws.
                this.Add(new string[] { s.Split('=')[0], s.Split('=')[1], ot.name });
            }
        }
    }
}

[Bind(Bind.From.New, Bind.As.Single, true, null, null, -1)]
public class OverhangFactory {
    [Inject]
    OverhangRepo overhangRepo;
    [Inject]
    ObjectTypeRepo objectTypeRepo;
    [Inject]
    ObjectFactory objectFactory;
    [Inject]
    TileManager tileManager;

    public void CreateOverhangsForTiles()
    {
        foreach (Tile tile in tileManager.AllTiles())
        {
            CreateOverhangsForTile(tile);
        }
    }

    private void CreateOverhangsForTile(Tile t)
    {
        foreach (string[] set in this.overhangRepo)
        {
            if (t.type.name != set[0])
                continue;
            // A null neighbour from Get compares unequal, so nothing is placed on that side.
            // Angles by side: y-1 gives 270, y+1 gives 90, x-1 gives 0 and x+1 gives 180.
            if (tileManager.Get(t.x, t.y - 1)?.type.name == set[1])
            {
                objectFactory.Create(objectTypeRepo.Get(set[2]), t.x, t.y, null, objectTypeRepo.Get(set[2]).modelInfo.HeightOverride, 270, Random.Range(0, 100));
            }
            if (tileManager.Get(t.x, t.y + 1)?.type.name == set[1])
            {
                objectFactory.Create(objectTypeRepo.Get(set[2]), t.x, t.y, null, objectTypeRepo.Get(set[2]).modelInfo.HeightOverride, 90, Random.Range(0, 100));
            }
            if (tileManager.Get(t.x - 1, t.y)?.type.name == set[1])
            {
                objectFactory.Create(objectTypeRepo.Get(set[2]), t.x, t.y, null, objectTypeRepo.Get(set[2]).modelInfo.HeightOverride, 0, Random.Range(0, 100));
            }
            if (tileManager.Get(t.x + 1, t.y)?.type.name == set[1])
            {
                objectFactory.Create(objectTypeRepo.Get(set[2]), t.x, t.y, null, objectTypeRepo.Get(set[2]).modelInfo.HeightOverride, 180, Random.Range(0, 100));
            }
        }
    }
}
