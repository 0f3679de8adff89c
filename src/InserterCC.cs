/*
 * An inserter arm swings an item from its input tile to its output tile, with mode and angleCurve
 * acting as a state machine. Idle searches for a pickup each frame, and Pickup swings to
 * +angleExtent. From there the arm either swings straight to -angleExtent to drop off, or parks at
 * angle 0 until the output accepts. The two arm parts are built one frame after Start and posed
 * from the current angle, and the carried item follows the angle along a raised arc. The input
 * belt and output track are cached and refreshed when their collections change size.
 */
using System.Linq;
using UniRx;
using UnityEngine;
using Vexe.Runtime.Extensions;

[System.Serializable]
public partial class InserterCC : BuildingCC<InserterInfo>, ISerializationCallbackReceiver
{
    public enum Mode
    {
        Idle,
        Pickup,
        TransportToCenter,
        TransportToDropoff
    }

    [Zenject.Inject]
    public  ObjectTypeFilter        typeFilter;
    [Zenject.Inject]
    ObjectFactory                   objectFactory;
    [Zenject.Inject]
    ObjectTypeRepo                  objectTypeRepo;
    [Zenject.Inject]
    private ReactiveCollection<TrainWagonCC> trainWagonCollection;
    [Zenject.Inject]
    private ReactiveCollection<TrackCC> trackCollection;
    [Zenject.Inject]
    private ReactiveCollection<ConveyorBeltCC> beltCollection;

    public GameObject               toPickUp;
    public GameObject               transporting;

    /// <summary>
    /// Tiles at the rotated InputSpot and OutputSpot offsets, set in Start and again after
    /// deserialization.
    /// </summary>
    [System.NonSerialized] public   Tile InputTile;
    [System.NonSerialized] public   Tile OutputTile;

    private GameObject               part1Cont;
    private GameObject               part1;
    private GameObject               part2Cont;
    private GameObject               part2;

    // (Heights of the Gripping point relative to the origin of the inserter object)
    [System.NonSerialized] public InterpolatedFloatCurve angleCurve;
    private float startHeight;
    private float endHeight;
    public Mode mode;

    private TrackCC OutputTrack;
    /// <summary>
    /// The angle last applied. Each new curve starts from it, so a swing continues from where the
    /// arm is.
    /// </summary>
    float currentAngle;
    private ConveyorBeltCC inputConveyorBelt;

    /// <summary>
    /// Rotates a local offset by the inserter's rotation and returns the tile found there.
    /// </summary>
    private Tile ToTile(Vector3 v)
    {
        return tileManager.Get(gameObject, gameObject.transform.rotation * v);
    }

    void Start()
    {
        typeFilter.SetAllToAccepted();

        InputTile = ToTile(type.InputSpot);
        OutputTile = ToTile(type.OutputSpot);

        // Until the parts exist one frame later, UpdateAngle only records the angle.
        Observable.TimerFrame(1).SubscribeVoid(() =>
        {
            CreatePartObjects();
        }).AddTo(this);
        
        // Each lookup runs once now and again whenever the belt or track collection changes size.
        OnConveyorRepoChanged();
        beltCollection.ObserveCountChanged().Subscribe(_ => { OnConveyorRepoChanged(); }).AddTo(this);

        OnTrackRepoChanged();
        trackCollection.ObserveCountChanged().Subscribe(_ => { OnTrackRepoChanged(); }).AddTo(this);
    }

    /// <summary>
    /// Each part hangs under an empty pivot raised by its offset and is shifted back down by the
    /// same amount. Rotating the pivot therefore turns the part about a point that height above its
    /// origin. part2's pivot is parented to part1, so it follows part1's tilt.
    /// </summary>
    void CreatePartObjects()
    {
        part1Cont = new GameObject {};
        part1Cont.transform.SetParent(gameObject.transform);
        part1Cont.transform.localPosition = Vector3.up * type.part1Offset;
        part1Cont.transform.localRotation = Quaternion.identity;
        part1 = objectFactory.Create(objectTypeRepo.Get(type.part1Prefab), part1Cont);
        part1.transform.SetParent(part1Cont.transform);
        part1.transform.localPosition = -Vector3.up * type.part1Offset;
        part1.transform.localRotation = Quaternion.identity;

        part2Cont = new GameObject {};
        part2Cont.transform.SetParent(part1.transform);
        part2Cont.transform.localPosition = Vector3.up * type.part2Offset;
        part2Cont.transform.localRotation = Quaternion.identity;
        part2 = objectFactory.Create(objectTypeRepo.Get(type.part2Prefab), part2Cont);
        part2.transform.SetParent(part2Cont.transform);
        part2.transform.localPosition = -Vector3.up * type.part2Offset;
        part2.transform.localRotation = Quaternion.identity;

        UpdateAngle(0);
    }

    void OnConveyorRepoChanged ()
    {
        // We can stay with the first one as belts have no question set.
        inputConveyorBelt = InputTile.stuffOnTile.FirstComponent<ConveyorBeltCC>();
    }

    void OnTrackRepoChanged()
    {
        // we can stay with the first one as nothing can be stacked onto
        // a track.
        OutputTrack = OutputTile.stuffOnTile.FirstComponent<TrackCC>();
    }

    void Update()
    {
        // We don't want to change during a transport!!
        if (mode == Mode.Idle)
        {
            QueuePickupJobIfPossible();
            // If the inserter is still Idle, no pickup was found, so it asks the belt to hold its
            // next item. A later queued pickup withdraws that request.
            if (inputConveyorBelt != null && mode == Mode.Idle)
            {
                inputConveyorBelt.ReserveNextPickup(this);
            }
        }
        // A finished curve triggers the next state, which usually replaces angleCurve, so the
        // carried item is placed using the new curve.
        if (angleCurve != null)
        {
            angleCurve.MoveOneFrameForward();
            UpdateAngle(angleCurve.GetCurrent());
            if (angleCurve.Finished())
            {
                OnTargetReached();
            }

            if (transporting != null)
            {
                // With r = |angle / angleExtent|, height = 0.3 - 0.2 * r^1.5: 0.3 at the centre
                // and 0.1 at either end. Horizontally, +angleExtent puts the item one unit toward
                // local back and -angleExtent one unit toward local forward.
                var height = 0.3f-0.2f*Mathf.Pow(Mathf.Abs(angleCurve.GetCurrent()/type.angleExtent), 1.5f);
                transporting.transform.position = gameObject.transform.position
                                                  + gameObject.transform.rotation*((angleCurve.GetCurrent()/type.angleExtent)*Vector3.back)
                                                  + Vector3.up*height;
            }
        }
    }

    /// <summary>
    /// part1 tilts by -angle and part2 by 180 + 1.5 * angle about X. For example, angle 30 gives
    /// -30 and 225 degrees.
    /// </summary>
    void UpdateAngle(float angle)
    {
        currentAngle = angle;
        if (part1Cont != null && part2Cont != null)
        {
            part1Cont.transform.localRotation = Quaternion.Euler(-angle, 0, 0);
            part2Cont.transform.localRotation = Quaternion.Euler(180f + 1.5f*angle, 0, 0);
        }
    }

    /// <summary>
    /// The checks run in order. A ship on the output tile accepts even if the tile is not
    /// available; otherwise the tile must be available. A track defers to its wagon, and the first
    /// workshop found accepts only if this tile is one of its inputs. Otherwise the tile's capacity
    /// for the type decides.
    /// </summary>
    public bool CanDropOff(ObjectType type)
    {
        // Special ship drop
        if (OutputTile.stuffOnTile.Any(ExtGameObject.HasComponent<ShipCC>))
        {
            return true;
        }

        // Everything else
        if (!OutputTile.Available())
        {
            return false;
        }

        // Special train drop
        if (OutputTrack != null)
        {
            // With no wagon on the track the result is null, which is not true, so the answer is
            // false.
            return OutputTrack.WagonOnTrack()?.CanLoad() == true;
        }

        // Special automatic workshop input
        // ReSharper disable once LoopCanBeConvertedToQuery
        foreach (var t in OutputTile.stuffOnTile.Select(s => s.GetComponent<AutomaticWorkshopCC>()))
        {
            if (t != null)
            {
                return t.InputTiles.Contains(OutputTile);
            }
        }

        if (OutputTile.CanTakeOneMoreOf(type))
        {
            return true;
        }

        return false;
    }

    void OnTargetReached ()
    {
        switch (mode)
        {
            case Mode.Pickup:
                // After the pickup, if the output accepts, the arm does one full swing from
                // +angleExtent to -angleExtent. Otherwise it heads to the centre in
                // TransportToCenter mode, and the case below starts the drop-off once CanDropOff
                // passes.
                PickUp(toPickUp);

                if (toPickUp != null &&
                        toPickUp.Meta() != null &&
					    CanDropOff(toPickUp.GetObjectType()))
				{
                    this.Reserve(OutputTile);
				    mode = Mode.TransportToDropoff;
				    angleCurve = new InterpolatedFloatCurve(type.angleExtent, -type.angleExtent, type.TransportDurationFull);
				}
				else
				{
				    QueueGotoCenterJob(Mode.TransportToCenter);
				}
				break;
                
            case Mode.TransportToCenter:
                // toPickUp still names the carried object, because PickUp does not clear it.
                if (toPickUp != null &&
				        toPickUp.Meta() != null &&
					    CanDropOff(toPickUp.GetObjectType()))
				{
				    this.Reserve(OutputTile);
				    mode = Mode.TransportToDropoff;
                    // A half swing from the centre, 0 to -angleExtent.
                    angleCurve = new InterpolatedFloatCurve(0f, -type.angleExtent, type.TransportDurationHalf);
				}
                break;

            case Mode.TransportToDropoff:
                // Tile converts to a position here. The item is freed and handed to the output
                // tile, then the arm either queues the next pickup or returns to the centre as
                // Idle.
                transporting.transform.position = OutputTile;
                this.Free(transporting, OutputTile);
                OutputTile.ProcessDrop(transporting);
                transporting = null;
                if (!QueuePickupJobIfPossible())
                {
                    QueueGotoCenterJob(Mode.Idle);
                }
                break;
        }
    }

    /// <summary>
    /// Makes the item visible and unloads the wagon if the item's parent is one. It then removes
    /// the item from both the input tile and the tile it actually lies on before the arm carries
    /// it.
    /// </summary>
    void PickUp (GameObject _toPickUp)
    {
        VisibilityUpdater.MakeVisible(_toPickUp);
        _toPickUp.transform.parent.gameObject.GetComponent<TrainWagonCC>()?.UnloadCargo();
        InputTile.ProcessPickup(_toPickUp);
        tileManager.Get(_toPickUp).ProcessPickup(_toPickUp);
        transporting = _toPickUp;
    }

    /// <summary>
    /// Sets the new mode and swings from the current angle to 0 over the half duration.
    /// </summary>
    void QueueGotoCenterJob (Mode newMode)
    {
        mode = newMode;
        angleCurve = new InterpolatedFloatCurve(currentAngle, 0, type.TransportDurationHalf);
    }

    bool MatchesType(GameObject arg)
    {
        return typeFilter.acceptedtypes.Contains(arg.GetObjectType());
    }

    /// <summary>
    /// Prefers the first available input-tile item that passes the type filter. Otherwise it takes
    /// the cargo of a wagon on the input tile whose locomotive has speed 0, which is null if that
    /// wagon carries nothing.
    /// </summary>
    GameObject GoodToPickup()
    {
        var goodToPickup = InputTile.itemsOnTile.AvailableElements().Where(MatchesType).FirstOrDefault();
        if (goodToPickup == null)
        {
            var wagon = trainWagonCollection.FirstOrDefault(x => tileManager.Get(x) == InputTile && x.train.locomotive.speed == 0);
            goodToPickup = wagon?.cargo;
        }
        return goodToPickup;
    }

    /// <summary>
    /// Reserves the chosen item and swings to +angleExtent, taking the full duration from a
    /// negative angle and the half duration otherwise. When nothing is found, mode is unchanged but
    /// toPickUp is set to null.
    /// </summary>
    bool QueuePickupJobIfPossible ()
    {
        toPickUp = GoodToPickup();
        if (toPickUp != null)
        {
            this.Reserve(toPickUp);
            mode = Mode.Pickup;
            angleCurve = new InterpolatedFloatCurve(currentAngle, type.angleExtent, currentAngle < 0 ? type.TransportDurationFull : type.TransportDurationHalf);
            if (inputConveyorBelt != null)
            {
                inputConveyorBelt.UnreserveNextPickup(this);
            }
            return true;
        }
        return false;
    }
}
