/*
 * While debug settings are on, input is polled each frame: the Debug button opens the debug build
 * panel, and DebugReveal either advances the day-night time by 0.1 when control is held and a
 * DayNight exists, or reveals the whole map.
 */
using UnityEngine;
using Zenject;

public class DebugPanelShower : MonoBehaviour
{
    public DebugBuildPanel PanelDebug;

    [Inject] private TileManager tileManager;
    [Inject] private FogOfWarController fogOfWarController;
    [Inject] private PlayerSettings settings;
    [InjectOptional] private DayNight dayNight;
    [Inject] private InputUtil inputUtil;

    public static bool MapRevealUsed;

    private void Update()
    {
        if(settings.Debug)
        {
            if (Input.GetButtonDown("Debug"))
            {
                PanelDebug.ActivatePanel();
            }

            if (Input.GetButtonDown("DebugReveal"))
            {
                if (inputUtil.control() && dayNight != null)
                {
                    dayNight.time += 0.1f;
                }
                else
                {
                    RevealMap();
                }
            }
        }
    }

    /// <summary>
    /// Every tile is revealed in the fog of war and made visible, and MapRevealUsed records that
    /// this was done.
    /// </summary>
    void RevealMap()
    {
        MapRevealUsed = true;
        foreach (var t in tileManager.AllTiles())
        {
            fogOfWarController.TryReveal(t);
            t.MakeVisible();
        }
    }
}
