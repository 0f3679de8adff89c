/*
 * Schedules the enemy waves defined on the map and shows the next one in the objective panel. The
 * constructor copies the map's WaveInfo entries. Update builds the panel on its first call, then
 * calls CheckWaveArrival on every call. Only one wave is armed at a time: the remaining wave with
 * the earliest Time, compared against Time.time. When that time passes, its enemies are spawned
 * and the next wave is armed, with its icons rebuilt in the same call.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

[Bind(Bind.From.New,
    Bind.As.Single,
    lazy: false, scene: Bind.SceneMain | Bind.SceneMenu | Bind.SceneTest)]
public class WaveTracker
{
    List<WaveInfo> wavesLeft = new List<WaveInfo>();
    WaveInfo currentWave;
    float timeleft;
    GameObject waveGroup;
    GameObject waveContainer;
    bool wavesinitialised;

    [Zenject.Inject]
    private EnemySpawner enemySpawner;

    [Zenject.Inject]
    private ObjectTypeRepo objectTypeRepo;

    [Zenject.Inject]
    private UIRepo uiRepo;

    [Zenject.Inject]
    private Signal.EnemyWaveStateChange enemyWaveStateChange;

    [Zenject.Inject]
    public WaveTracker(MapInfo mapInfo)
    {
        wavesLeft = mapInfo.CIs<WaveInfo>().ToList();
    }

    internal void CheckWaveArrival()
    {
        if (currentWave != null)
        {
            timeleft = currentWave.Time - Time.time;
            if (timeleft < 0)
            {
                enemySpawner.SpawnAtRandomPositions(currentWave.ToSpawn);
                // Clearing the current wave lets the block below arm the next wave within this
                // same call.
                currentWave = null;
            }
        }
        if (currentWave == null && wavesLeft.Count() > 0)
        {
            // Picks the earliest Time; on ties, list order decides because OrderBy is stable.
            currentWave = wavesLeft.OrderBy(w => w.Time).First();
            wavesLeft.Remove(currentWave);

            // waveContainer exists only if waves were present when the UI was built. Update builds
            // it before this method runs.
            waveContainer.ClearChildren();

            foreach (string enemyonewave in currentWave.ToSpawn.CommaSplit())
            {
                // Entries of the form "3*X" give a count of 3 and type X; an entry without '*'
                // counts as 1.
                int pre = enemyonewave.Contains("*") ? enemyonewave.Split('*')[0].ToInt() : 1;
                ObjectType type = objectTypeRepo.Get(enemyonewave.Contains("*") ? enemyonewave.Split('*')[1] : enemyonewave);
                // Adds one icon per entry; its count label is re-evaluated when the
                // EnemyWaveStateChange signal fires.
                uiRepo.LabelIcon(waveContainer).UIIcon(type.modelInfo.icon)
                    .UIText(enemyWaveStateChange, () => $"{pre}")
                    .UITooltip(() => new TooltipInfo(type));
            }
        }
    }

    internal void Update()
    {
        if (!wavesinitialised)
        {
            InitializeWaveUI();
        }
        CheckWaveArrival();
    }

    private void InitializeWaveUI()
    {
        // The flag is set first, so the UI is built once even when no waves exist.
        wavesinitialised = true;
        if (wavesLeft.Count() > 0)
        {
            // Needs a WinLossTracker in the scene; it reuses that tracker's group prefab and
            // parents the group under it.
            WinLossTracker winLossTracker = Object.FindObjectOfType<WinLossTracker>();
            waveGroup = Object.Instantiate(winLossTracker.prefabObjectiveGroup, winLossTracker.transform);
            waveGroup.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = $"Next enemy wave";
            waveContainer = uiRepo.IconGridContainer(waveGroup, 1);
        }
    }
}
