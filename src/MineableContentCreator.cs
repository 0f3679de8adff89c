/*
 * Fills an object's mineable content from its MineableInfo: the item names parsed from the minesto
 * string, plus randomLootAmount random item type names. With AttachToSoil, the content goes to the
 * first object on the tile beneath, and the object is parented to that one. Otherwise the content
 * is added to the object itself.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

public class MineableInfo : ComponentInfo
{
    public string minesto;
    public int randomLootAmount = 0;
    public int RandomLootTier = 0;
    public bool AttachToSoil = false;
}

[Bind(Bind.From.New, Bind.As.Single)]
public class MineableContentCreator
{
    [Inject] private ItemTypes itemTypes;
    [Inject] private TileManager tileManager;

    public void Create(GameObject go, MineableInfo mineableInfo)
    {
        List<string> contentTypes = new List<string>();

        if (mineableInfo.minesto != null)
        {
            contentTypes = mineableInfo.minesto.ParseRecipieString()?.ToList();
        }

        for (int i = 0; i < mineableInfo.randomLootAmount; i++)
        {
            // Each loop adds one random item type, so duplicates are possible.
            var rty = itemTypes.RandomOrDefault();
            contentTypes.Add(rty.name);
        }

        if (mineableInfo.AttachToSoil)
        {
            var tile = tileManager.Get(go, 0, 0);
            // The first non-null object on the tile is taken as the soil.
            var soil = tile?.stuffOnTile.NotNull().FirstOrDefault();
            if (soil != null)
            {
                soil.AccessMineableContent().AddRange(contentTypes);
                go.SetParent(soil, true);
            }
            else
            {
                Debug.LogError("Nothing to attach to.");
            }

        }
        else
        {
            go.AccessMineableContent().AddRange(contentTypes);
        }
    }
}
