/*
 * Runs the main-scene startup as a coroutine. Static registries are cleared and the material
 * combiner and icon generator are set up before anything is loaded. The world then comes from a
 * save file or from map generation, and the coroutine waits in turn for mesh combining, icon
 * generation and a keypress. Only at the end are buttons locked and gameplay systems started in
 * Finish.
 */
using System.Collections;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

[Bind(Bind.From.ComponentInHierarchy)]
public class WorldController : MonoBehaviour
{
    [Inject] private LoadingScreenController loadingScreenController;
    [Inject] private MapSizeInfo mapSize;
    [Inject] private TileFactoryFromMapGeneration tileFactory;
    [Inject] private GlobalInfo globalInfo;
    [Inject] private PlayerSettingsWatchdog playerSettingsApplier;
    [Inject] private InGameIconGenerator inGameIconGenerator;
    [Inject] private CameraController cameraController;
    [Inject] private ObjectiveWatchdog objectiveWatchdog;
    [Inject] private DayNight dayNight;
    [Inject] private Signal.LoadingPhaseChanged loadingPhaseChanged;
    [Inject] private ReactiveCollection<ActorCC> actorCollection;
    [Inject] private HintSystem hintSystem;
    [Inject] private MapInfo mapInfo;
    [Inject] private WelmeraButtonLockerHighlighter buttonLocker;
    [Inject] private Localization localization;
    [Inject] private ObjectMaterialCombiner materialCombiner;
    [Inject] private Signal.InvalidateNavmesh invalidateNavmesh;
    [Inject] private ObjectMeshCombinerStarter meshCombiner;
    [Inject] private AutoSaver autoSaver;
    [Inject] private LeafParticleSystemInitialiser leafParticleSystemInitialiser;

    public bool IsFinished = false;

    void Start()
    {
        loadingPhaseChanged.Fire(localization.Get("LoadingPhase.InitializingGame"));
        StartCoroutine(BuildWorld());
    }

    public IEnumerator BuildWorld()
    {
        MetaRepository.Clear();
        ReflectionSerializer.Clear();

        materialCombiner.Initialize();
        inGameIconGenerator.Initialize();

        // A filename means a saved game is loaded; objectives are created only for a newly
        // generated map.
        if (globalInfo.filename != null)
        {
            yield return globalInfo.DeserializeGameState().Deserialize();
        }
        else
        {
            yield return tileFactory.BuildMap(true, true);
            objectiveWatchdog.CreateObjectivesForMap();
        }
        
        yield return meshCombiner.StartAndWaitForCompletion();
        // The navmesh signal fires only after mesh combining has completed.
        invalidateNavmesh.Fire();
        
        yield return null;
        
        loadingPhaseChanged.Fire(localization.Get("LoadingPhase.IconGeneration"));
        // Waits until the inGameIconGenerator reference compares equal to null.
        yield return new WaitUntil(() => inGameIconGenerator == null);

        yield return loadingScreenController.WaitForKeypress();

        LockButtons();
        Finish();
    }

    void LockButtons()
    {
        // Every identifier listed in the map's LockButtonInfo entries is disabled, so maps can
        // switch off chosen buttons.
        foreach (var str in mapInfo.CIs<LockButtonInfo>().SelectMany(lockButtonInfo => lockButtonInfo.Identifiers))
        {
            buttonLocker.SetButtonEnabled(str, false);
        }
    }

    void Finish()
    {
        // dayNight may be missing; it is enabled only when present.
        if (dayNight)
        {
            dayNight.enabled = true;
        }

        // Actors are activated only now, after loading and the keypress.
        foreach (var actorCC in actorCollection)
        {
            actorCC.Activate();
        }

        playerSettingsApplier.ApplyAll();
        loadingScreenController.Finish();
        // IsFinished turns true after the loading screen closes but before the camera and hints
        // are initialised.
        IsFinished = true;
        cameraController.Initialize();
        hintSystem.Initialize();
    }

    public void LeaveMap()
    {
        Debug.Log("LeaveMap()");
    }
}
