/*
 * Builds a map in two stages. Initialize rerolls seeds for the terrain noise until the terrain
 * checker finds every walkable region connected. GenerateObjects then scatters spawn points and
 * places the configured custom spawns at the points nearest their requested locations. Every
 * remaining point gets a weighted random object type chosen by the terrain under it. Enemy types
 * are not placed within the minimum hostile distance of the main player spawn.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public class MapGenerator : AbstractMapGenerator
{
	public int blockrange = 10;

	public PerlinNoiseGenerator terraingenerator;

	public PerlinNoiseGenerator difficultyzonegenerator;

	public SpawnPointGenerator spawnpointgenerator;

	public TerrainInfo terrainInfo;

	public List<SpawnModifierInfo> spawnmodifierinfo;

	public MapSizeInfo mapsizeInfo;

	public List<CustomSpawnInfo> customSpawnInfo;

	Vector2 playerspawnpoint;

	[Inject]
	private Localization localization;

	[Inject]
	private MapInfo map;

	[Inject]
	private ObjectTypeRepo objectTypeRepo;

	[Inject]
	private MapSpawner mapSpawner;

	[Inject]
	private TerrainChecker terrainChecker;

	[Inject]
	private Signal.LoadingPhaseChanged loadingPhaseChanged;

	/// <summary>
	/// Map configuration is read first, because later steps and GetTerrainType rely on terrainInfo
	/// and mapsizeInfo being set.
	/// </summary>
	public override void Initialize(int randomseed)
	{
		terrainInfo = map.CI<TerrainInfo>();
		mapsizeInfo = map.CI<MapSizeInfo>();
		spawnmodifierinfo = map.CIs<SpawnModifierInfo>().ToList();

		customSpawnInfo = map
			.Select(c => c as CustomSpawnInfo)
			.NotNull().ToList();

		var complt = false;
		var tryGenerateMap = 0;

		while (!complt)
		{
			if (tryGenerateMap > 1000)
			{
				Debug.LogError("Map Generation not possiple :(");
				return;
			}

			// Each retry shifts the seed by the attempt count, so the configured seed (or
			// randomseed if none is set) gives seed, seed+1, … up to roughly a thousand attempts
			// before giving up.
			terraingenerator.seed = difficultyzonegenerator.seed = (terrainInfo.Seed ?? randomseed) + tryGenerateMap;
			terraingenerator.size = difficultyzonegenerator.size = spawnpointgenerator.size = mapsizeInfo.Size;
			var cutoffs = terrainInfo.TerrainFrequencies;

			// Each terrain modifier scales the six per-category frequencies. The result is
			// normalized and becomes the target share of map area for each quantizer band.
			foreach (var c in map.CIs<TerrainModifierInfo>())
			{
				for (var i = 0; i < 6; i++)
				{
					cutoffs[i] *= c.TerrainFrequencyModifiers[i];
				}
			}

			terraingenerator.UpdateCutoffs(cutoffs.Normalize().ToArray());
			complt = terrainChecker.CheckForNoUnreachables(terraingenerator);
			tryGenerateMap++;
		}

		if (tryGenerateMap > 3)
		{
			Debug.LogWarning("Repetitions required for map generation: " + tryGenerateMap);
		}

		spawnpointgenerator.frequency = terrainInfo.SpawnDensity;
	}

	/// <summary>
	/// Custom spawns run first so they claim their points and set playerspawnpoint before the
	/// generic pass checks distances against it.
	/// </summary>
	public override IEnumerator GenerateObjects()
	{
		var spawns = spawnpointgenerator.GetSpawns();
		yield return GenerateCustomSpawns(spawns);
		yield return GenerateSpawns(spawns);
	}

	public override string GetTerrainType(int x, int y)
	{
		// The cell is converted to 0..1 coordinates, which is the range the noise generator
		// samples. With size 256, cell (128, 64) becomes (0.5, 0.25).
		var fx = (float)x / mapsizeInfo.Size;
		var fy = (float)y / mapsizeInfo.Size;

		var category = terraingenerator.EvaluateCategory(fx, fy);
		var floor = terrainInfo.FloorByHeight[category];

		return floor;
	}

	/// <summary>
	/// Each failing custom spawn is logged and skipped so the rest still run. The coroutine yields
	/// after every second entry to keep the frame responsive.
	/// </summary>
	IEnumerator GenerateCustomSpawns(List<Vector2> spawns)
	{
		var i = 0;
		foreach (var spawn in customSpawnInfo)
		{
			try
			{
				ExecuteCustomSpawn(spawns, spawn);
			}
			catch (Exception e)
			{
				Debug.LogError("Error GenerateCustomSpawns " + spawn.name + e);
			}

			i++;
			loadingPhaseChanged.Fire(localization.Get(
				"LoadingPhase.ExplicitSpawns",
				Mathf.Round(100f * i / customSpawnInfo.Count())));

			if (i % 2 == 0) yield return null;
		}
	}

	private void ExecuteCustomSpawn(List<Vector2> spawns, CustomSpawnInfo spawn)
	{
		// FindSpawnPoint returns Vector2.zero when no point qualifies. Remove then finds nothing
		// to take, and the spawn happens at the origin.
		var spawnPoint = FindSpawnPoint(spawns, spawn);
		spawns.Remove(spawnPoint);

		var stuffSpawned = new List<GameObject>();

		if (spawn.MainPlayerSpawn)
		{
			playerspawnpoint = spawnPoint;
		}

		var typeNames = Util.ParseRecipieString(spawn.ToSpawn);
		foreach (var type in typeNames.Select(objectTypeRepo.Get))
		{
			// Listed types spawn under the entry's faction, while EnemySpawn types are forced to
			// Faction.Enemy. Everything spawned is collected for the recruiting setup.
			var obj = mapSpawner.DoSpawn(spawnPoint, type, spawn.Faction, false);
			stuffSpawned.AddRange(obj);
		}

		var enemies = Util.ParseRecipieString(spawn.EnemySpawn).Select(objectTypeRepo.Get);
		foreach (var eType in enemies)
		{
			var obj = mapSpawner.DoSpawn(spawnPoint, eType, Faction.Enemy, false);
			stuffSpawned.AddRange(obj);
		}

		InitializeRecruitingFlags(spawn, stuffSpawned);
	}

	private void InitializeRecruitingFlags(CustomSpawnInfo spawn, List<GameObject> stuffSpawned)
	{
		var recruitingCcs = stuffSpawned.SelectComponents<RecruitingCC>();

		foreach (var recruiting in recruitingCcs)
		{
			var hostile = new List<ActorCC>();
			hostile.AddRange(stuffSpawned.SelectComponents<ActorCC>().Where(a => a.faction != Faction.Enemy));

			var otherEnemies = new List<ActorCC>();
			otherEnemies.AddRange(stuffSpawned.SelectComponents<ActorCC>().Where(a => a.faction == Faction.Enemy));

			// RecruitCondition is a comma list of "count*type" pairs. For example, "2*A,5*B" maps
			// type A to 2 and B to 5. A repeated type makes ToDictionary throw, and that error is
			// caught by GenerateCustomSpawns.
			recruiting.InitLists(hostile, otherEnemies,
				spawn.RecruitCondition.CommaSplit()
					.ToDictionary(s => objectTypeRepo.Get(s.Split('*')[1]),
						s => s.Split('*')[0].ToInt()));
		}
	}

	private Vector2 FindSpawnPoint(List<Vector2> spawns, CustomSpawnInfo spawn)
	{
		// Picks the nearest in-bounds point whose terrain appears in the entry's comma-separated
		// terrain list, measured by squared distance to spawn.Location.
		return spawns.Where(PointValid)
			.Where(v => spawn.Terrain.CommaSplit().Contains(GetTerrainType(v)))
			.OrderBy(v => (v - spawn.Location).sqrMagnitude)
			.FirstOrDefault();
	}

	bool TooCloseToPlayer(ObjectType ot, Vector2 v) =>
		ot.baseInfo.Faction == Faction.Enemy && (v - playerspawnpoint).sqrMagnitude <
		mapsizeInfo.MinimumHostileDistance * mapsizeInfo.MinimumHostileDistance;

	IEnumerator GenerateSpawns(List<Vector2> spawns)
	{
		// For each distinct floor type, maps every object type to its spawn weight on that floor.
		// Types without SpawnerInfo get weight 0.
		var spawnTable = terrainInfo.FloorByHeight.Distinct().ToDictionary(tt => tt,
			tt => objectTypeRepo.All.ToDictionary(ot => ot,
				ot => ot.CI<SpawnerInfo>()?.CalcSpawnFrequency(tt, spawnmodifierinfo) ?? 0.0f));

		// The total is at least 1, so weights summing below 1 leave room for empty picks. If the
		// weights sum to 0.4, the roll covers 0..1 and about 60% of points spawn nothing.
		var spawnSum = terrainInfo.FloorByHeight.Distinct()
			.ToDictionary(tt => tt, tt => Mathf.Max(1, spawnTable[tt].Values.Sum()));

		var hostileTypes = objectTypeRepo.All.Where(ot => ot.baseInfo.Faction == Faction.Enemy);

		// A point is kept only while a ship instance exists and the point lies farther than
		// blockrange from it. With no instance, the lifted comparison is false and every point is
		// dropped.
		var validSpawns = spawns.Where(PointValid)
			.Where(p => ShipCC.instance?.gameObject?.Dist2(p) > blockrange * blockrange);
		var i = 0;

		foreach (var v in validSpawns)
		{
			FindSuitableSpawnObjectAndCreateIt(spawnTable, spawnSum, hostileTypes, v);

			i++;
			// Progress fires and the coroutine yields every ten points and once more at the last
			// point.
			if ((i % 10 == 0) || (i == validSpawns.Count()))
			{
				loadingPhaseChanged.Fire(
					localization.Get("LoadingPhase.GenericSpawns", Mathf.Round(100f * i / validSpawns.Count())));
				yield return null;
			}
		}
	}

	/// <summary>
	/// Roulette selection: a roll in 0..sum walks the cumulative weights, and the first type whose
	/// running total passes the roll is chosen. Weights 0.3 and 0.5 with a roll of 0.6 pick the
	/// second type.
	/// </summary>
	private void FindSuitableSpawnObjectAndCreateIt(
		Dictionary<string, Dictionary<ObjectType, float>> spawnTable,
		Dictionary<string, float> spawnSum,
		IEnumerable<ObjectType> hostileTypes, Vector2 v)
	{
		var terrainType = GetTerrainType(v);
		var spawnPerTT = spawnTable[terrainType];

		var top = 0f;
		var rnd = UnityEngine.Random.value * spawnSum[terrainType];

		foreach (var kvp in spawnPerTT.AsEnumerable())
		{
			if ((top += kvp.Value) > rnd)
			{
				var tooCloseToPlayer = (v - playerspawnpoint).sqrMagnitude <
				                       mapsizeInfo.MinimumHostileDistance * mapsizeInfo.MinimumHostileDistance;
				// A chosen hostile type that is too close to the player is skipped, not redrawn,
				// so that point stays empty.
				if (!tooCloseToPlayer || !hostileTypes.Contains(kvp.Key))
				{
					mapSpawner.DoSpawn(v, kvp.Key, kvp.Key.baseInfo.Faction, true);
				}

				break;
			}
		}
	}
}
