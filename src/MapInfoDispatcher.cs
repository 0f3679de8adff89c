/*
 * Builds MapInfo instances for several start paths: from a scenario's modifier list, from a random
 * world position, as a bare grassland map, or from global state. CreateFromScenario is the shared
 * endpoint for the scenario-based paths. It reports an analytics level-start event with the
 * modifiers, appends each modifier's entries to the map and assigns a seed.
 * CreateGlobalOrSkirmishOrTestMap prefers a saved game file, then a preset map, and builds a fixed
 * test scenario only when neither is available.
 */
using UnityEngine;
using Zenject;
using System.Collections.Generic;

[Bind(Bind.From.New, Bind.As.Single, true, null, null, -1)]
public class MapInfoDispatcher
{
    [Inject]
    MapModifierRepo mapModifierRepo;
    [Inject]
    ScenarioCreator scenarioCreator;
    [Inject]
    ScenarioRepo scenarioRepo;
    [Inject(Optional = true)]
    SkirmishSettings skirmishSettings;
    [Inject(Optional = true)]
    GlobalInfo globalInfo;

    public MapInfo CreateFromScenario(ScenarioInfo scenarioInfo)
    {
        MapInfo map = new MapInfo();

        string mainscene = "MainScene";
        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        dictionary.Add("MapModifiers", scenarioInfo.Modifiers.Cat(","));
        UnityEngine.Analytics.AnalyticsEvent.LevelStart(mainscene, dictionary);

        foreach (string s in scenarioInfo.Modifiers)
        {
            // Entries are appended in the scenario's modifier order. An unknown modifier name
            // makes the repository's dictionary lookup throw.
            map.AddRange(mapModifierRepo.Get(s));
        }
        
        map.MapSeed = scenarioInfo.MapSeed;
        
        // A seed of zero is treated as unset, so a random one from 0 to 100000 is drawn; a
        // Random.value of 0.5 gives 50000.
        if (map.MapSeed == 0)
        {
            map.MapSeed = Mathf.RoundToInt(100000 * Random.value);
        }
        return map;
    }

    public MapInfo CreateGlobalOrSkirmishOrTestMap()
    {
        Debug.Log("globalInfo = " + globalInfo);
        Debug.Log("globalInfo.gameState = " + globalInfo?.filename);
        Debug.Log("globalInfo.MapToLoad = " + globalInfo?.MapToLoad);
        // globalInfo is an optional injection and may be absent. When it is present, a non-null
        // filename takes priority over MapToLoad; if both are null, the test scenario below is
        // used.
        if (globalInfo != null && (globalInfo.MapToLoad != null || globalInfo.filename != null)) {
            if (globalInfo.filename != null)
            {
                return globalInfo.DeserializeGameState().map.map;
            }
            else
            {
                return globalInfo.MapToLoad;
            }
        }
            
        ScenarioInfo info = scenarioCreator.CreateFromModifierString("TerrainGrassland,MapSizeSmall,SpawnSettlers,SpawnEnemyCamp,SpawnStrandedColonists,SpawnRecruitablePigs,IslandsTest");
        return CreateFromScenario(info);
    }

    public MapInfo CreateFromRandom(float x, float y)
    {
        ScenarioInfo info = scenarioCreator.CreateRandom(x, y);
        return CreateFromScenario(info);
    }

    public MapInfo CreateEmptyMap()
    {
        ScenarioInfo info = scenarioCreator.CreateFromModifierString("TerrainGrassland");
        return CreateFromScenario(info);
    }
}
