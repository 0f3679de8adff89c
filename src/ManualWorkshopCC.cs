/*
 * Workshop worked by settlers and linked to input and output stockpile zones. A job counts as
 * active only while some output stockpile can take more of its output. Warning and StatusString
 * test the same conditions: no output stockpile, a product no stockpile accepts, and no assigned
 * settler. StatusString returns a localization key for the first condition that holds.
 * StockpileCollection is a list of stockpile zones that drops a zone when the zone-removed signal
 * fires. It is saved as strings and rebuilt into zones in a delayed step after deserialization.
 */
using System.Linq;
using Zenject;
using UnityEngine;
using System.Collections.Generic;
using UniRx;

public class ManualWorkshopCC : AbstractWorkshopCC, IArrowCreator
{
	public StockpileCollection outputStockpiles;
	public StockpileCollection inputStockpiles;

	[Inject] private RecipieUtil recipieUtil;

	[Inject]
	private void Init(DiContainer diContainer)
	{
		// Built through the container so each collection gets its zone manager and zone-removed
		// subscription injected.
		outputStockpiles = diContainer.Instantiate<StockpileCollection>();
		inputStockpiles = diContainer.Instantiate<StockpileCollection>();
	}

	public void PropagateProductionToTargets()
	{
		// Adds every job output to each output stockpile's filter, which satisfies the acceptance
		// check in Warning and StatusString.
		foreach (var sp in outputStockpiles.NotNull())
			foreach (var j in jobs)
				sp.typeFilter.AddType(j.output);
	}

	public bool ProduceMoreOf(Recipe j) => outputStockpiles.NotNull().Any(sp => sp.CanTakeMoreOf(j.output));

	public IEnumerable<Recipe> ActiveJobs()
	{
		return jobs.Where(ProduceMoreOf);
	}

	public override bool Warning()
	{
		if (outputStockpiles.NotNull().Count() == 0)
			return true;

		if (jobs.Any(j => outputStockpiles.None(sp => sp.typeFilter.AcceptsType(j.output))))
			return true;

		return base.Warning();
	}

	public void OnCreateArrows(ArrowManager am)
	{
		foreach (var input in inputStockpiles.NotNull())
			am.CreateArrow(this.gameObject.transform, input.GetCenter(false), this.gameObject.transform.position, am.cStockpileConnection);

		foreach (var output in outputStockpiles.NotNull())
			am.CreateArrow(this.gameObject.transform, this.gameObject.transform.position, output.GetCenter(false), am.cStockpileConnection);
	}

	internal string StatusString()
	{
		// The checks run in order and the first match wins: a workshop with no jobs and no
		// stockpiles reports NoProduct.
		if (!gameObject.Available() || !this.Available())
			return "Workshop.Status.Busy";

		if (jobs.Count() == 0)
			return "Workshop.Status.NoProduct";

		if (outputStockpiles.Count == 0)
			return "Workshop.Status.NoOutput";

		if (jobs.Any(j => outputStockpiles.None(sp => sp.typeFilter.AcceptsType(j.output))))
			return "Workshop.Status.NoOutputForProduct";

		if (Faction.Player.All.Where(ac => ac.workSystem.workshoppriority.ContainsKey(type.name) && ac.workSystem.workshoppriority[type.name] >= 1).Count() == 0)
			return "Workshop.Status.NoSettler";

		if (!IngredientsPresent())
			return "Workshop.Status.NoInput";

		if (BeingBuilt())
			return "Workshop.Status.UnderConstruction";

		return "Workshop.Status.Idle";
	}

	private bool IngredientsPresent()
	{
		foreach (var j in jobs)
		{
			// Looks only in the input stockpiles and returns true as soon as any single job's
			// ingredients are found.
			var inputs = recipieUtil.FetchIngredients(j.inputs, null, inputStockpiles, false);
			if (inputs != null)
				return true;
		}

		return false;
	}
}

[System.Serializable]
public class StockpileCollection : List<StockpileZoneCC>, ISerializationCallbackReceiver
{
	[SerializeField]
	private List<string> _elements;

	[Inject] private ZoneManager zoneManager;

	private IEnumerable<Tile> ExtractFreeTiles(StockpileZoneCC z, ObjectType type) => z.GetFreeTiles(type);

	/// <summary>
	/// Returns the first free tile across the zones in list order, or null when none has one.
	/// </summary>
	public Tile FreeTile(ObjectType type) => this.SelectMany(z => ExtractFreeTiles(z, type)).FirstOrDefault();

	public int CountContentsByType(ObjectType t) => this.Select(sp => sp.GetStoredAmount(t)).Sum();

	public int TotalTileCount() => this.Select(ZoneCC.TileCount).Sum();

	[Inject]
	private void StartCheckProcess(Signal.ZoneRemoved zoneRemoved)
	{
		zoneRemoved.AsObservable.Subscribe(CheckRemove);
	}

	private void CheckRemove(ZoneCC z)
	{
		var stockpileZone = z as StockpileZoneCC;
		if (stockpileZone != null)
			this.SafeRemove(stockpileZone);
	}

	public void OnBeforeSerialize()
	{
		// Null zones and zones that give no string are left out of the saved list.
		_elements = new List<string>();
		foreach (var z in this)
		{
			if (z == null)
				continue;
			string serializedZone = null;
			SerializationUtil.ZoneToString(z, ref serializedZone);
			if (serializedZone != null)
				_elements.Add(serializedZone);
		}
	}

	public void OnAfterDeserialize()
	{
		// Zone lookup needs the injected zoneManager and is run later through
		// DelayedDeserializationBehaviour, not inside Unity's deserialization callback.
		this.Inject();
		DelayedDeserializationBehaviour.Schedule(OnDelayedDeserialize);
	}

	private void OnDelayedDeserialize()
	{
		// Resolved zones are appended, and strings that resolve to no zone are dropped.
		foreach (var serializedZone in _elements)
		{
			StockpileZoneCC z = null;
			zoneManager.StringToZone(serializedZone, ref z);
			if (z != null)
				this.Add(z);
		}
	}
}
