/*
 * Gives building controllers a set of seats built from the type's SettlerInteractionSpots. It also
 * has helpers that turn a seat's local offset and rotation into world values by adding the
 * building's position and Euler angles. Seats is filled only in Init, so the index getters return
 * zero until then. ProcessTick passes an animation frame to the voxel model.
 */
using System.Linq;
using IngameDebugConsole;
using UnityEngine;

public class BuildingInfo : ComponentInfo
{
	public bool CanOverlap;
	public string Category = "None";
	public PositionAndRotation[] SettlerInteractionSpots;
}

public class BuildingCC<T> : WorldObjectController<T> where T : BuildingInfo
{
	public class Seat
	{
		public PositionAndRotation posrot;
		public GameObject gameObject;
	}

	public Seat[] Seats;

	public bool BeingBuilt()
	{
		return GetComponent<ConstructionJobCC>() != null;
	}

	public Vector3 GetInteractionSpotLocal(int i = 0)
	{
		// If Seats is null or the lookup yields nothing, the ?? falls back to Vector3.zero.
		return Seats?.SafeGetByIndex(i)?.posrot.position ?? Vector3.zero;
	}

	public Vector3 GetInteractionRotationLocal(int i = 0)
	{
		return Seats?.SafeGetByIndex(i)?.posrot.rotation ?? Vector3.zero;
	}

	public Vector3 GetInteractionSpotGlobal(int i = 0)
	{
		// The offset is added without applying the building's rotation: a seat at (1,0,0) on a
		// building at (5,0,5) is at (6,0,5) whichever way the building faces.
		return GetInteractionSpotLocal(i) + gameObject.transform.position;
	}

	public Vector3 GetInteractionRotationGlobal(int i = 0)
	{
		return GetInteractionRotationLocal(i) + gameObject.transform.rotation.eulerAngles;
	}

	public Vector3 GetInteractionSpotGlobal(Seat s)
	{
		return s.posrot.position + gameObject.transform.position;
	}
	public Vector3 GetInteractionRotationGlobal(Seat s)
	{
		return s.posrot.rotation + gameObject.transform.rotation.eulerAngles;
	}

	public override void Init(T _type)
	{
		base.Init(_type);
		// A type with no spots leaves Seats null.
		if (type.SettlerInteractionSpots != null)
		{
			Seats = type.SettlerInteractionSpots.Select(i => new Seat()
		    {
                posrot=i
		    }).ToArray();
		}
	}

	public virtual void ProcessTick(int f)
	{
		voxelModel.SetAnimationFrame(f);
	}
}
