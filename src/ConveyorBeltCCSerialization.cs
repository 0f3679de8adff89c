/*
 * Saves the belt's object references as strings and restores them in two stages. Right after
 * deserialization the belt is injected, finds its tile, and reserves it if the item was
 * registered. The string references are resolved later in a scheduled callback. That callback
 * rebuilds the tile and item reservations and empties the inserter list.
 */
using UnityEngine;
using Vexe.Runtime.Extensions;

public partial class ConveyorBeltCC : ISerializationCallbackReceiver

{
    [SerializeField] string _nextBelt;
    [SerializeField] string _previousBelt;
    [SerializeField] string _objectOnBelt;

    public void OnBeforeSerialize()
    {
        SerializationUtil.GameObjectToString(objectOnBelt, ref _objectOnBelt);
        SerializationUtil.MonoBehaviourToString(nextBelt, ref _nextBelt);
        SerializationUtil.MonoBehaviourToString(previousBelt, ref _previousBelt);
    }

    public void OnAfterDeserialize()
    {
        this.Inject();
        tile = tileManager.Get(gameObject);
        if (objectRegisteredToTile)
        {
            this.Reserve(tile);
        }
        DelayedDeserializationBehaviour.Schedule(OnDelayedDeserialize);
    }

    private void OnDelayedDeserialize()
    {
        SerializationUtil.StringToGameObject(_objectOnBelt, ref objectOnBelt);
        SerializationUtil.StringToMonoBehaviour(_nextBelt, ref nextBelt);
        SerializationUtil.StringToMonoBehaviour(_previousBelt, ref previousBelt);

        if (objectOnBelt != null)
        {
            this.Reserve(tile);
        }

        // An unregistered item was in transit, so the belt holds it reserved again.
        if (objectOnBelt != null && objectRegisteredToTile == false)
        {
            this.Reserve(objectOnBelt);
        }


        // Idle inserters call ReserveNextPickup again from their own Update, so the list refills.
        reservingInserters.Clear();
    }
}
