/*
 * Builds and animates the crane model of a picker building: a crane body, a frame and a hook,
 * created from the prefabs named in PickerInfo and parented to the building. MoveToTarget plans a
 * timed curve to a position. Move, called every frame by PickerCC, advances that curve, keeps the
 * frame lined up with the crane and drives the hook height. Load and DropOff pass the carried
 * object between a tile and the hook.
 */
using UnityEngine;
using Zenject;

public class DepotCrane
{
    public GameObject frameObject;
    public GameObject craneObject;
    public GameObject hookObject;
    public GameObject goodBeingTransported;

    Vector3 target;
    InterpolatedVectorCurve currentVectorCurve;

    DepotCraneHook hook;
    PickerInfo type;

    bool horizontal;

    [Inject]
    private TileManager tileManager;

    [Inject]
    public DepotCrane(GameObject parent, PickerInfo type, ObjectTypeRepo objectTypeRepo, ObjectFactory objectFactory)
    {
        this.type = type;
        int angle = Mathf.RoundToInt(parent.transform.rotation.eulerAngles.x);
        // The rounded x rotation chooses the frame's axis: 0 or 180 degrees counts as horizontal,
        // 90 or 270 degrees does not.
        this.horizontal = angle % 180 == 0;
        {
            ObjectType o = objectTypeRepo.Get(type.CranePrefab);
            this.craneObject = objectFactory.Create(o, parent);
            this.craneObject.transform.rotation = parent.transform.rotation;
            this.craneObject.SetParent(parent, true);
            {

                ObjectType o2 = objectTypeRepo.Get(type.FramePrefab);
                this.frameObject = objectFactory.Create(o2, parent);
                this.frameObject.transform.rotation = parent.transform.rotation;
                this.frameObject.SetParent(parent, true);
                {
                    ObjectType o3 = objectTypeRepo.Get(type.HookPrefab);
                    this.hookObject = objectFactory.Create(o3, parent);
                    // The hook is parented to the crane body so it moves along with it.
                    this.hookObject.SetParent(this.craneObject, true);

                    this.hookObject.transform.rotation = parent.transform.rotation;
                    this.hook = new DepotCraneHook(this.hookObject);
                }
            }
        }
    }

    /// <summary>
    /// With no curve planned yet, the crane counts as already arrived.
    /// </summary>
    public bool arrivedAtTarget => this.currentVectorCurve == null || this.currentVectorCurve.Finished();

    internal void Load(GameObject item)
    {
        this.goodBeingTransported = item;
        this.tileManager.Get(this.goodBeingTransported).ProcessPickup(this.goodBeingTransported, this.hookObject);
    }

    internal void DropOff(Tile tileToDropOn)
    {
        tileToDropOn.ProcessDrop(goodBeingTransported);
        this.goodBeingTransported = null;
    }

    internal void Move()
    {
        float delta = (target - this.craneObject.transform.position).magnitude;
        // Relative hook height is the remaining distance / 1.5, clamped to 0..1 by the hook, so
        // the hook rises while the crane is far away and lowers as it nears its target: 3 units
        // away gives full height and 0.75 units gives half.
        hook.SetTargetHeightRelative(delta / 1.5f);
        this.hook.Update();
        if (this.currentVectorCurve != null)
        {
            this.currentVectorCurve.MoveOneFrameForward();
            this.craneObject.transform.position = this.currentVectorCurve.GetCurrent();
            if (this.horizontal)
            {
                // The frame copies only the crane's local x, placed on the x or the z axis
                // depending on the orientation.
                frameObject.transform.localPosition = new Vector3(craneObject.transform.localPosition.x, 0, 0);
            }
            else
            {
                frameObject.transform.localPosition = new Vector3(0, 0, craneObject.transform.localPosition.x);
            }
        }
    }

    internal void MoveToTarget(Vector3 targetPosition)
    {
        this.target = targetPosition;
        // Duration is the base time plus the per-distance time times the distance; for example
        // base 1, per-distance 0.5 and 4 units away give 1 + 0.5 * 4 = 3.
        float timeToTake = this.type.CraneTransportDurationBase +
                           this.type.CraneTransportDurationPerDistance * (this.craneObject.transform.position - targetPosition).magnitude;
        this.currentVectorCurve = new InterpolatedVectorCurve(this.craneObject.transform.position, targetPosition, timeToTake);
    }
}
