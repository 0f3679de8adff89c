/*
 * Runs the shared side of a workshop building. On Start it turns the type's input and output
 * offsets into world tiles, spawns box objects on them, attaches a warning-flag spawner and builds
 * a WorkshopEffects helper. ExecuteProduction is the single production step. It destroys the
 * consumed inputs and creates the recipe output at the first output spot. It then tags the output
 * with this workshop's faction, hands it to the actor if there is one, frees the stockpile spot
 * and returns a transport task to it. The jobs list holds the chosen recipes, and after
 * deserialization each entry is swapped for the type's own recipe with the same output name.
 */
using Zenject;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Actions;
using UniRx;

[System.Serializable]
public abstract class AbstractWorkshopCC : BuildingCC<AbstractWorkshopInfo>, ISerializationCallbackReceiver, IWarningFlagTarget
{
	[Inject] private UnlockChecker unlockChecker;
	[Inject] protected ObjectFactory objectFactory;
	[Inject] protected ObjectTypeRepo objectTypeRepo;
	[Inject] private TransportJobFactory transportJobFactory;
	[Inject] private Signal.ParticleEvent particleEvent;
	[Inject] private ObjectDestroyer objectDestroyer;
	[Inject] private Signal.WorkshopStateChanged stateChanged;
	[Inject] private DiContainer DiContainer;

	public List<Tile> InputTiles;
	public List<Tile> OutputTiles;
	public List<Recipe> jobs = new List<Recipe>();

	protected List<GameObject> inputBoxes;
	protected List<GameObject> outputBoxes;

	[System.NonSerialized]
	public WorkshopEffects effects;

	private GameObject CreateInputBox(Tile t)
	{
		var go2 = objectFactory.Create("InputBox", t.x, t.y);
		go2.SetParent(gameObject);
		return go2;
	}

	public virtual void Start()
	{
		// Each offset is rotated by the building's rotation before being added to its position, so
		// a turned building keeps its spots in world space; a null spot array leaves the tile list
		// null.
		InputTiles = type.inputSpots?.Select(p => tileManager.Get(transform.position + transform.rotation * p)).ToList();
		OutputTiles = type.outputSpots?.Select(p => tileManager.Get(transform.position + transform.rotation * p)).ToList();

		DiContainer.InstantiateComponent<WarningFlagSpawnerCC>(gameObject).Init(this);

		SpawnBoxes();

		effects = DiContainer.Instantiate<WorkshopEffects>().Init(this);
		effects.StopProductionEffects();
		Observable.TimerFrame(2).SubscribeVoid(effects.StopProductionEffects);

		// With exactly one recipe it is chosen at once; with several, jobs stays empty until set
		// elsewhere, which Warning then reports.
		if (type.recipies.Count() == 1)
			jobs.Add(type.recipies.First());
	}

	private void SpawnBoxes()
	{
		inputBoxes = type.SpawnInputBoxes ? InputTiles.Select(CreateInputBox).ToList() : new List<GameObject>();
		// Output boxes are also made by CreateInputBox, so they are "InputBox" objects too.
		outputBoxes = type.SpawnOutputBoxes ? OutputTiles.Select(CreateInputBox).ToList() : new List<GameObject>();
	}

	public void ToggleWorker(ActorCC ac)
	{
		// Priority cycles through 0, 1 and 2: a current value of 2 becomes (2 + 1) % 3 = 0.
		ac.workSystem.workshoppriority.AddReplace(type.name, (ac.workSystem.workshoppriority[type.name] + 1) % 3);
	}

	public Task ExecuteProduction(ActorCC actor, Recipe job, List<GameObject> inputs, Tile stockpilespot)
	{
		if (job == null)
			throw new System.NullReferenceException("job");

		if (job.output == null)
			throw new System.NullReferenceException("job.output");

		// Inputs are destroyed before the output is created, so the recipe's ingredients are gone
		// before the product exists.
		DestroyInputs(inputs);

		var go = CreateOutput(job);
		RegisterProduction(actor, job, go);

		if (effects != null)
			effects.StopProductionEffects();
		particleEvent.Fire("BuildParticleSystem", gameObject);

		if (stockpilespot != null)
			this.Free(stockpilespot);

		return transportJobFactory.Create(stockpilespot, go);
	}

	private void RegisterProduction(ActorCC actor, Recipe job, GameObject go)
	{
		unlockChecker.RegisterType(job.output, go);
		go.Meta().SetFaction(this.Meta().faction);
		if (actor != null)
			actor.GetComponent<CarryCC>().Pickup(go);
	}

	private GameObject CreateOutput(Recipe job)
	{
		// GetSpots never runs out, so FirstOrDefault always yields a position: the first output
		// spot, or the building's own position when outputSpots is null or empty.
		var t = tileManager.Get(GetSpots(this.type.outputSpots).FirstOrDefault());
		var go = objectFactory.Create(job.output, t);

		if (go == null)
			throw new System.NullReferenceException("go");

		return go;
	}

	private void DestroyInputs(List<GameObject> inputs)
	{
		if (inputs != null)
			foreach (var input in inputs.NotNull())
				objectDestroyer.Destroy(input);
	}

	/// <summary>
	/// Yields each offset in world space, then the building position endlessly; callers must take a
	/// bounded number of items, as an unbounded ToList or Count would never finish.
	/// </summary>
	public IEnumerable<Vector3> GetSpots(Vector3[] spots)
	{
		if (spots != null)
			foreach (var p in spots)
			{
				yield return gameObject.transform.position + gameObject.transform.localRotation * p;
			}

		while (true)
			yield return gameObject.transform.position;
	}

	public virtual bool Warning()
	{
		if (this.jobs.Count() == 0)
			return true;

		// Manual workshops also warn when no player actor has priority 1 or 2 for this type's
		// name.
		if(this is ManualWorkshopCC && Faction.Player.All.Where(ac => ac.workSystem.workshoppriority.ContainsKey(type.name) && ac.workSystem.workshoppriority[type.name] >= 1).Count() == 0)
			return true;

		return false;
	}

	public virtual Vector3 WarningFlagPosition()
	{
		// For a base size of 3, baseSize is 2 and the flag sits at offset (-1, 0, 1).
		var baseSize = this.gameObject.GetObjectType().baseInfo.size - 1;
		return this.gameObject.transform.position + new Vector3(-0.5f * baseSize, 0f, 0.5f * baseSize);
	}

	public void OnBeforeSerialize()
	{
	}
	public void OnAfterDeserialize()
	{
		Debug.Log("jobs.Count = " + jobs.Count());
		var jobs2 = new List<Recipe>();
		foreach (var j in this.jobs)
		{
			// Saved recipes are matched by output name against the type's own list; any without a
			// match are dropped with a warning, so jobs can shrink here.
			var j2 = type.recipies.FirstOrDefault(r => r.output.name == j.output.name);
			if (j2 == null)
			{
				Debug.LogWarning("Recipe not found");
				continue;
			}

			jobs2.Add(j2);
		}

		// The list is cleared and refilled instead of replaced, so the same list object stays in
		// place.
		this.jobs.Clear();
		this.jobs.AddRange(jobs2);

		Debug.Log("jobs.Count2 = " + jobs.Count());
	}
}
