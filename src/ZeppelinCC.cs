/*
 * Drives a zeppelin unit. A coroutine loop takes a logistics segment that runs between two
 * zeppelin stations and ferries its good, or else hovers near the depot. FixedUpdate steers toward
 * the shared target field that the coroutines set and then poll through Arrived. The carried
 * object and depot are saved as strings and restored after a scheduled delayed step, which
 * re-parents the carried object onto the zeppelin.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.PostProcessing;
using Zenject;

[System.Serializable] public class ZeppelinCC : BuildingCC<ZeppelinInfo>, ISerializationCallbackReceiver
{
	[Inject] GameObjectManager                   gameObjectManager;
	[Inject] Signal.ParticleEvent                particleEvent;
	[Inject] UniRx.ReactiveCollection<ZeppelinStationCC> zeppelinStations;
	[Inject] LogisticsJobManager               logisticsJobManager;

	public ZeppelinFactoryCC depot;
	public Vector3       speed;
	public Vector3       target;

	private GameObject carrying;

	public void Start()
	{
		StartCoroutine(Logic());
	}

	public bool Arrived() {
		// Counts as arrived within 0.5 units, comparing squared distance with 0.25.
		return (target - transform.position).sqrMagnitude < 1f / 4f;
	}

	void FixedUpdate()
	{
		Vector3 dir = target - transform.position;

		// Beyond one unit the pull is clamped to unit length. Closer in, it shrinks with distance,
		// which slows the zeppelin near its target.
		if (dir.sqrMagnitude > 1) dir = dir.normalized;

		speed += dir * type.Acceleration * Time.fixedDeltaTime;
		// Speed is accelerated and then damped each step, so it settles near Acceleration /
		// Resistance. With Resistance 1 and a 0.02 s step, speed is multiplied by 0.98 per step.
		speed *= 1-type.Resistance * Time.fixedDeltaTime;
		gameObject.transform.position += Time.fixedDeltaTime * speed;

		float newY = gameObject.transform.rotation.eulerAngles.y;
		// The turn rate scales with speed and with the squared pull, so the zeppelin barely turns
		// when it is slow or close to its target.
		newY = Mathf.Lerp(newY, Quaternion.LookRotation(speed, Vector3.up).eulerAngles.y, Time.fixedDeltaTime * speed.magnitude * dir.sqrMagnitude);
		gameObject.transform.rotation = Quaternion.Euler(0, newY, 0);
	}

	System.Collections.IEnumerator Logic()
	{
		while (true)
		{
			LogisticsJobSegment segment = logisticsJobManager.RequestAvailableSegment().FirstOrDefault(s => s.to is ZeppelinStationCC && s.from is ZeppelinStationCC);

			if (segment != null)
			{
				// Yielding the nested enumerator makes Unity run it to completion before the loop
				// asks for another segment.
				yield return TransportGood(segment);
			}
			else yield return Wander();
		}
	}

	System.Collections.IEnumerator Wander()
	{
		yield return null;

		if (depot != null)
		{
			// Picks a random point within ±1 on each axis around the depot, raised by the cruise
			// altitude. With no depot, the old target stays.
			target = depot.transform.position + new Vector3(Random.value * 2 - 1, Random.value * 2 - 1, Random.value * 2 - 1) + Vector3.up * type.Altitude;
		}

		yield return new WaitForSeconds(2.5f);
	}

	System.Collections.IEnumerator TransportGood(LogisticsJobSegment segment)
	{
		GameObject good = segment.job.item;
		Tile targettile = segment.targettile;
		if (good == null) throw new System.NullReferenceException("good");
		if (targettile == null) throw new System.NullReferenceException("targettile");
		// Releases the job's hold on the good and tile, then claims both for this zeppelin. Drop
		// frees them again.
		segment.job.Free(good, targettile);
		segment.reserved = true;
		this.Reserve(good);
		this.Reserve(targettile);
		Debug.Log("111 = " + 111);
		

		// The flight runs in order: above the good, down to it, pick up, climb, above the tile,
		// down, drop, then climb again.
		target = good.transform.position + Vector3.up * type.Altitude;

		while (!Arrived()) yield return Util.HalfSecond;

		target = good.transform.position;

		while (!Arrived()) yield return Util.HalfSecond;

		Pickup(good);

		target = good.transform.position + Vector3.up * type.Altitude;

		while (!Arrived()) yield return Util.HalfSecond;



		target = (Vector3)targettile + Vector3.up * type.Altitude;

		while (!Arrived()) yield return Util.HalfSecond;

		target = (Vector3)targettile;

		while (!Arrived()) yield return Util.HalfSecond;

		Debug.Log("222 = " + 222);

		Drop(targettile);

		// The segment is finalised only after the good is placed on the tile.
		logisticsJobManager.FinalizeSegment(good, targettile);

		target = (Vector3)targettile + Vector3.up * type.Altitude;

		while (!Arrived()) yield return Util.HalfSecond;
	}

	void Drop(Tile t)
	{
		carrying.SetParent(gameObjectManager.GetParentFor(carrying), true);
		// Places the good at the tile's x and y, at the height the tile type gives for its
		// children.
		carrying.transform.SetPositionAndRotation(new Vector3(t.x, t.type.ChildHeight, t.y), Quaternion.identity);
		particleEvent.Fire("DropParticleSystem", carrying);
		t.ProcessDrop(carrying, null);
		carrying.SetActive(true);
		this.Free(carrying);
		this.Free(t);
		carrying = null;
	}

	void Pickup(GameObject go) {
		// The tile holding the object is told about the pickup before the object is parented under
		// the zeppelin and zeroed locally.
		tileManager.Get(go, 0, 0).ProcessPickup(go, null);
		carrying = go;
		go.SetParent(gameObject, true);
		carrying.transform.localPosition = new Vector3(0, 0, 0);
		carrying.transform.localRotation = Quaternion.identity;

	}

	[SerializeField] private string _depot;
	[SerializeField] private string _carrying;

	public void OnBeforeSerialize()
	{
		SerializationUtil.GameObjectToString(carrying, ref _carrying);
		SerializationUtil.MonoBehaviourToString(depot, ref _depot);
	}

	public void OnAfterDeserialize()
	{
		DelayedDeserializationBehaviour.Schedule(OnDelayedDeserialize);
	}
	private void OnDelayedDeserialize()
	{
		// Only re-picks up when a carried object was saved.
		if (_carrying != null && _carrying != string.Empty)
		{
			SerializationUtil.StringToGameObject(_carrying, ref carrying);
			Pickup(carrying);
		}

		SerializationUtil.StringToMonoBehaviour(_depot, ref depot);
	}
}
