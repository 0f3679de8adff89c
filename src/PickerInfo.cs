/*
 * Crane settings for picker buildings: prefab names for the crane, frame and hook, plus the base
 * move time and the per-distance factor.
 */
using Zenject;

public class PickerInfo : BuildingInfo
{
    public float CraneTransportDurationPerDistance;

    public string CranePrefab;
    public string FramePrefab;
    public string HookPrefab;

    public float CraneTransportDurationBase = 1f;
}
