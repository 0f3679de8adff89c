/*
 * Runs one actor in the world. Init names it, re-applies its faction and adds a carry component.
 * SetFaction moves it between faction lists and builds fresh profession, work, color, need and
 * state objects. Start adds a once-a-second coroutine that updates needs, but only while the actor
 * is alive and activated. Activate starts the work system's task generator. The house reference
 * and activation flag pass through string and bool fields during serialization, and the flag
 * re-activates the actor in a deferred step once loading is done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;
using UniRx;
using Actions;

[Serializable]
public class ActorCC : WorldObjectController<ActorInfo>, IArrowCreator, ISerializationCallbackReceiver {

	public bool activated { get; private set; }

	public bool Sleeping;
	public HouseCC house;
	public bool dead;

	[NonSerialized] public Profession profession;
	public NeedCollection needCollection;
	public ActorWorkSystem workSystem;
	public ActorColorRestriction colorRestriction;
	public ActorStateCollection stateCollection;

	public List<ArrowRenderer> arrows = new List<ArrowRenderer>();

	[Inject] public NavMeshUtil navMesh;
	[Inject] ItemTypes itemTypes;
	[Inject] ObjectFactory objectFactory;
	[Inject] DiContainer diContainer;
	[Inject] Task.Pool taskPool;
	[Inject] Goto.Pool gotoPool;
	[Inject] Scout.Pool scoutPool;

	[SerializeField] string _house;
	[SerializeField] bool _activated;

	/// <summary>
	/// Net mood score: the sum of the effects of all currently active states.
	/// </summary>
	public int GetActorStateModifier() {
		return stateCollection.Score;
	}

	public static bool Alive(ActorCC b) {
		return !b.dead;
	}

	public override void Init(ActorInfo _type) {
		base.Init(_type);
		gameObject.isStatic = false;
		gameObject.Meta().givenname = type.Names.RandomOrDefault();
		// Passing the current faction re-registers the actor and builds all of its subsystems.
		SetFaction(faction);
		diContainer.InstantiateComponent<CarryCC>(gameObject);
	}

	void Start() {
		gameObject.AddSingleComponent<VisibilityUpdater>();
		StartCoroutine(NeedUpdater());
	}

	IEnumerator NeedUpdater() {
		// Loops for the object's lifetime, so a dead or inactive actor still ticks; it just skips
		// the need update.
		while (true) {
			if (!dead && activated) {
				needCollection.Update();
			}
			yield return Util.EverySecond;
		}
	}

	void Update() {
		UpdateArrows();
	}

	public void Activate() {
		// The guard keeps repeated calls from starting a second generator loop.
		if (!activated) {
			StartCoroutine(workSystem.TaskGeneratorLoop(false));
			activated = true;
		}
	}

	void OnDisable() {
		// Not through faction: ObjectDestroyer unregisters the meta that holds it before the deferred destroy.
		Faction.Player.All.Remove(this);
		Faction.Enemy.All.Remove(this);
		Faction.Neutral.All.Remove(this);
	}

	/// <summary>
	/// Living actors within sight whose faction is hostile to this actor's.
	/// </summary>
	public IEnumerable<ActorCC> VisibleEnemies() {
		return VisibleActors().Where(a => faction != null && faction.isHostile(a.faction));
	}

	internal bool CanAccess(GameObject o) {
		return colorRestriction.CanAccess(this, o);
	}

	internal bool CanAccess(MonoBehaviour o) {
		return colorRestriction.CanAccess(this, o);
	}

	internal bool CanLiveIn(HouseCC h) {
		// Colonist is defined as !Animal, so exactly one of the two house flags applies to any
		// actor type.
		return (type.Animal && h.type.AllowAnimals) || (type.Colonist && h.type.AllowColonists);
	}

	internal bool CanAccess(Tile t) {
		return colorRestriction.CanAccess(this, t);
	}

	public void UpdateArrows() {
		foreach (ArrowRenderer arrow in arrows) {
			if (arrow != null) {
				arrow.start = transform.position + Vector3.up;
				// Hides arrows whose ends are within 3 units, since 9 is the squared distance. For
				// example, start (0,1,0) to end (2,1,2) gives 8, so that arrow is hidden.
				arrow.gameObject.SetActive((arrow.start - arrow.end).sqrMagnitude > 9f);
			}
		}
	}

	public void SetFaction(Faction f) {
		if (faction != null) {
			faction.All.Remove(this);
		}
		// The faction is read again after the meta update, so the add goes to the new faction's
		// list.
		gameObject.Meta().SetFaction(f);
		faction.All.Add(this);

		profession = diContainer.Instantiate<Profession>().Init(this, f);
		workSystem = diContainer.Instantiate<ActorWorkSystem>();
		colorRestriction = diContainer.Instantiate<ActorColorRestriction>();
		workSystem.Initialize(this);
		// Needs must exist before states, because ActorStateCollection.Init reads
		// needCollection.needs.
		needCollection = diContainer.Instantiate<NeedCollection>().Init(this);
		stateCollection = diContainer.Instantiate<ActorStateCollection>().Init(this);
	}

	/// <summary>
	/// StopAllCoroutines also stops NeedUpdater and any running task generator; both are restarted
	/// here, the generator with true.
	/// </summary>
	public void ResetWorkSystem() {
		needCollection.preventsleep = 10;
		workSystem.Abort();
		StopAllCoroutines();
		StartCoroutine(NeedUpdater());
		StartCoroutine(workSystem.TaskGeneratorLoop(true));
	}

	public void Kill() {
		workSystem.Abort();
		dead = true;
		// Each loot item is picked on its own from all item types. An amount of zero or less drops
		// nothing.
		for (int i=0; i<type.randomLootAmount; i++) {
            var elem = itemTypes.RandomOrDefault();
            objectFactory.Create(elem, gameObject);
		}
	}

	public void OnCreateArrows(ArrowManager am) {
		var pos = workSystem.task?.activetask?.gizmoPosition() ?? Vector3.zero;
		// Vector3.zero doubles as "no task position", so a gizmo exactly at the origin gets no
		// arrow.
		if (pos != Vector3.zero) {
			am.ArrowSettlerToObject(this, pos, am.cSettlerActiveTask);
		}
	}
	public void ManualGotoCommand(Tile hovertile) {
		// Builds a task that pairs a goto to the hovered tile with a scout, queues it, and then
		// resets the work system to interrupt current work.
		var task = taskPool.Spawn().Init(
			gotoPool.Spawn().Init(hovertile, false, 0.125f, false), scoutPool.Spawn()
		);
		workSystem.QueueTask(task);
		ResetWorkSystem();
	}

	public bool IsTrespassing() {
		var f = tileManager.Get(gameObject)?.faction;
		// A missing tile or an unowned tile (null faction) does not count as trespassing.
		return f != null && f != faction;
	}

	public bool WantsToEquip(ToolCC t) {
		if (t == null) return false;
		if (t.owner != null) return false;
		if (t.type.TaskType != workSystem.ToolTaskType()) return false;
		if (!CanAccess(t)) return false;
		// If nothing is equipped, or the equipped item serves another task type, any matching tool
		// is wanted.
		if (workSystem.equippedToolOrWeapon == null || workSystem.equippedToolOrWeapon.type.TaskType != workSystem.ToolTaskType()) return true;
		// Otherwise the new tool must be strictly stronger: an equipped Effect of 3 rejects
		// another 3 and accepts a 4.
		return workSystem.equippedToolOrWeapon.Effect < t.Effect;
	}

	public void OnBeforeSerialize() {
		SerializationUtil.MonoBehaviourToString(house, ref _house);
		_activated = activated;
	}
	public void OnAfterDeserialize() {
		// Restores injected dependencies and the work system's back-reference. The house lookup
		// and activation wait for the deferred callback.
		this.Inject();
		workSystem.actor = this;
		DelayedDeserializationBehaviour.Schedule(OnDelayedDeserialize);
	}

	void OnDelayedDeserialize() {
		colorRestriction.Inject();
		SerializationUtil.StringToMonoBehaviour(_house, ref house);
		// A settler saved at work goes on working; the work system has restored its task by now.
		if (_activated) Activate();
	}
}
