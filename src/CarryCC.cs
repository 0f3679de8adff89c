/*
 * Lets an object carry one item. Pickup takes the item off its tile and places it at a fixed local
 * offset, and Drop hands it to a tile. The carried item is saved as a string reference and picked
 * up again in a delayed callback after loading.
 */
using UnityEngine;
using Zenject;
using System;

[System.Serializable]
public class CarryCC : MetaWorldObjectController, ISerializationCallbackReceiver
{
    public GameObject carrying;

    [Inject] private TileManager tileManager;
    [SerializeField] private string _carrying;

    public void Pickup(GameObject itemToCarry)
    {
        if (itemToCarry == null)
        {
            // Fails at once on a null item rather than partway through the pickup.
            throw new NullReferenceException("itemToCarry");
        }

        var tile = tileManager.Get(itemToCarry);
        // Items not on any tile are taken without tile processing.
        if (tile != null) tile.ProcessPickup(itemToCarry, gameObject);

        carrying = itemToCarry;
        // Half a unit up and half a unit forward in local space.
        carrying.transform.localPosition = new Vector3(0, 0.5f, 0.5f);
        carrying.transform.localRotation = Quaternion.identity;
    }

    public void Drop(Tile tile, Vector3? exactPosition = null)
    {
        if (carrying != null)
        {
            tile.ProcessDrop(carrying, exactPosition);
        }
        // Cleared even when nothing was carried.
        carrying = null;
    }


    public void OnBeforeSerialize()
    {
        SerializationUtil.GameObjectToString(carrying, ref _carrying);
    }

    public void OnAfterDeserialize()
    {
        this.Inject();

        DelayedDeserializationBehaviour.Schedule(OnDelayedDeserialize);
    }

    private void OnDelayedDeserialize()
    {
        if (_carrying != String.Empty && _carrying != null)
        {
            GameObject temp = null;
            SerializationUtil.StringToGameObject(_carrying, ref temp);

            if (temp != null)
            {
                // Re-runs Pickup so the tile is updated and the offset restored, then forces the
                // item visible.
                Pickup(temp);
                VisibilityUpdater.MakeVisible(temp);
            }
        }
    }
}
