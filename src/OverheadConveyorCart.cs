/*
 * Defines a cart that runs on an overhead conveyor network and carries one item on a hook. Each
 * frame, Update lets the current OverheadConveyorCartJob set both velocities and then moves the
 * cart and the hook height. The job calls back into Load and DropOff. SetJob creates the job and
 * holds a reservation on the item. After a save is loaded, a carried item is attached to the hook
 * again.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

/// <summary>
/// Speeds are per second, since they are multiplied by Time.deltaTime. The two heights are the
/// hook's local offsets above the cart: elevated while travelling, lowered to pick up and drop.
/// </summary>
public class OverheadConveyorCartInfo : BuildingInfo
{
    public string HookPrefab;
	public float Speed = 1f;
	public float VerticalSpeed = 1f;
	public float HeightElevated = 0.75f;
	public float HeightLowered = -0.125f;

    public override Type InstantiationType
	{
		get
		{
			return typeof(OverheadConveyorCartCC);
		}
	}
}

[Serializable]
public class OverheadConveyorCartCC : BuildingCC<OverheadConveyorCartInfo>, ISerializationCallbackReceiver
{
    [Inject]
    ObjectFactory objectFactory;

    [Inject]
    ObjectTypeRepo objectTypeRepo;

    [Inject]
    DiContainer diContainer;

    public OverheadConveyorCC Conveyor
	{
		get
		{
			// Looks for the conveyor component among the objects on the cart's own tile. The
			// spawner destroys carts for which this gives null.
			return tileManager.Get(this).stuffOnTile.FirstNotNullOrDefault(s => s.GetComponent<OverheadConveyorCC>());
		}
	}

	public GameObject hook;

	public Vector3 velocity = Vector3.zero;

    public OverheadConveyorCartJob job;

    public float id;
    public float height;
    public float verticalVelocity;

    public GameObject goodBeingTransported;

    [SerializeField]
    private string _goodBeingTransported;

    void Start()
    {
        hook = objectFactory.Create(objectTypeRepo.Get(type.HookPrefab), this.gameObject);
        hook.SetParent(this.gameObject, true);
        height = type.HeightElevated;
        verticalVelocity = 0;

        // A loaded id is kept; only a fresh cart, still at 0, gets a random one.
        if (id == 0f)
        {
            id = UnityEngine.Random.value;
        }
    }

	void Update()
	{
        // A destroyed item compares equal to null in Unity, so a job whose item is gone is
        // dropped.
        if (job != null && job.item == null)
        {
            job = null;
        }

        if (job != null)
        {
            job.Process(ref velocity, ref verticalVelocity);
            if (job.state == OverheadConveyorCartJob.State.FINISHED)
            {
                job = null;
            }
        }
        else
        {
            // With no job the cart stops moving, both horizontally and vertically.
            velocity = Vector3.zero;
            verticalVelocity = 0;
        }

        height += verticalVelocity * Time.deltaTime;
        transform.position = transform.position + velocity * Time.deltaTime;
        hook.transform.localPosition = Vector3.up * height;
    }

    public void Load(GameObject item)
    {
        goodBeingTransported = item;
        // The tile the item currently lies on handles the pickup, and the hook receives the item.
        tileManager.Get(goodBeingTransported).ProcessPickup(goodBeingTransported, hook);
    }

    public void DropOff(Tile tileToDropOn)
    {
        this.Free(goodBeingTransported);
        tileToDropOn.ProcessDrop(goodBeingTransported);
        goodBeingTransported = null;
    }

    public void SetJob(GameObject item, OverheadConveyorCC source, OverheadConveyorCC target)
    {
        job = diContainer.Instantiate<OverheadConveyorCartJob>();
        // Reserved before Init, and released again when Init ends the job at once.
        this.Reserve(item);
        job.Init(item, source, target, this);
        if (job.state == OverheadConveyorCartJob.State.FINISHED)
        {
            this.Free(item);
        }
    }

    public void OnBeforeSerialize()
    {
        ReflectionSerializer.Serialize(this);
    }

    public void OnAfterDeserialize()
    {
        ReflectionSerializer.Deserialize(this);
        DelayedDeserializationBehaviour.Schedule(() =>
        {
            if (goodBeingTransported != null)
            {
                Load(goodBeingTransported);
            }
        });
    }
}
