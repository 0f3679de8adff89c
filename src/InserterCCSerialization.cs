/*
 * Stores the inserter's curve as JSON and its object references as strings. After deserialization
 * the inserter is injected and the curve restored. Tiles and references are resolved in a
 * scheduled callback. That callback reserves the pickup target again, runs PickUp on the carried
 * item, and reserves the output tile if a drop-off swing was under way.
 */
using UnityEngine;
using Vexe.Runtime.Extensions;

public partial class InserterCC : ISerializationCallbackReceiver
{
    [SerializeField] string _OutputTrack;
    [SerializeField] string _toPickUp;
    [SerializeField] string _transporting;
    [SerializeField] string _angleCurve;

    public void OnBeforeSerialize()
    {
        _angleCurve = UnityEngine.JsonUtility.ToJson(angleCurve);
        SerializationUtil.MonoBehaviourToString(OutputTrack, ref _OutputTrack);
        SerializationUtil.GameObjectToString(toPickUp, ref _toPickUp);
        SerializationUtil.GameObjectToString(transporting, ref _transporting);
    }

    public void OnAfterDeserialize()
    {
        this.Inject();
        angleCurve = JsonUtility.FromJson<InterpolatedFloatCurve>(_angleCurve);

        DelayedDeserializationBehaviour.Schedule(OnDelayedDeserialize);
    }

    private void OnDelayedDeserialize()
    {
        InputTile = ToTile(type.InputSpot);
        OutputTile = ToTile(type.OutputSpot);

        SerializationUtil.StringToGameObject(_toPickUp, ref toPickUp);
        SerializationUtil.StringToGameObject(_transporting, ref transporting);

        if (toPickUp != null)
        {
            this.Reserve(toPickUp);
        }

        if (transporting != null)
        {
            this.Reserve(transporting);
            // PickUp takes the item off its tiles again and sets transporting to it.
            PickUp(transporting);
        }

        if (mode == Mode.TransportToDropoff)
        {
            this.Reserve(OutputTile);
        }

        SerializationUtil.StringToMonoBehaviour(_OutputTrack, ref OutputTrack);
    }
}
