/*
 * Holds the state carried between the menu, world map and main scenes: the chosen map, the
 * player's cargo, the current island and an optional save filename. Cargo is filled from a fixed
 * loadout string when the object is injected, and SetCargo can add to it later. When filename is
 * set, DeserializeGameState reads that file and keeps the result in _sr.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenject;

[Bind(Bind.From.New, Bind.As.Single, true, null, null, Bind.SceneMenu | Bind.SceneWorldMap)]
public class GlobalInfo
{
    [NonSerialized]
    public MapInfo MapToLoad;
    public List<ObjectType> cargo;
    public Island playerPosition;
    public string filename;
    SerializableRepresentationOfGameState _sr;
    
    /// <summary>
    /// Each entry has the form count*name; it is parsed once in Init to fill cargo with object
    /// types.
    /// </summary>
    private string defaultLoadout = "5*Log,3*HarvestedBerries,3*WaterBucket,5*MinedRock,1*WoodHammer,1*WoodShovel,1*WoodPickaxe,1*WoodSword";
    
    public SerializableRepresentationOfGameState DeserializeGameState()
    {
        // A null result makes the method throw below, so callers never receive a null state.
        _sr = WorldExporterImporter.DeserializeFromFile<SerializableRepresentationOfGameState>(filename);

        if (_sr == null)
        {
            throw new NullReferenceException("sr");
        }
        
        _sr.Inject();
        
        return _sr;
    }
    
    [Inject]
    private void Init(ObjectTypeRepo objectTypeRepo)
    {
        // Names that objectTypeRepo cannot resolve are passed through NotNull before cargo is
        // built.
        cargo = Util.ParseRecipieString(defaultLoadout).Select(objectTypeRepo.Get).NotNull().ToList();
    }

    public void SetPlayerPosition(Island i)
    {
        playerPosition = i;
    }

    /// <summary>
    /// Adds each key Value times to the cargo already there, for example {Log: 2} adds two Log
    /// entries; a count of zero or less adds nothing.
    /// </summary>
    public void SetCargo(Dictionary<ObjectType, int> cont)
    {
        foreach (var kvp in cont)
        {
            for (int i = 0; i < kvp.Value; ++i)
            {
                cargo.Add(kvp.Key);
            }
        }
    }

    public IEnumerable<ObjectType> GetCargo()
    {
        // Returns an empty sequence rather than null when cargo was never set.
        return cargo ?? Enumerable.Empty<ObjectType>();
    }
}
