/*
 * Drives the volumetric fog from the day-night value. DayNight starts MainFogUpdateLoop, which
 * sets the fog profile, area radius and void radius on its first pass. On each later pass it
 * recomputes fog alpha from the day value and the ShaderInfo day and night strengths. The fog is
 * turned off when that alpha is small or the player setting disables fog.
 */
using System.Collections;
using UnityEngine;
using VolumetricFogAndMist;
using Zenject;

[Bind(Bind.From.New, Bind.As.Single, true, null, null, Bind.SceneMain)]
internal class FogUpdater
{
    private bool inited;
    [Inject] private readonly PlayerSettings playerSettings;
    [Inject] private readonly ShaderInfo shaderInfo;
    [Inject] private readonly VolumetricFog fogAndMist;
    [Inject] private readonly DayNight dayNight;
    [Inject] private readonly MapSizeInfo mapSize;
    [Inject] private readonly GameObjectManager manager;

    internal IEnumerator MainFogUpdateLoop()
    {
        while (true)
        {
            // Initialisation is deferred to the first pass of the loop, and the flag is set even
            // when nothing is configured, so it runs once.
            if (!inited) InitFog();
            if (fogAndMist != null)
            {
                UpdateFogStrength();
            }
            yield return Util.EverySecond;
        }
    }
    private void UpdateFogStrength()
    {
        // Alpha blends FogDay and FogNight by day^1.5 and (1-day)^1.5. At day 1 it is FogDay; at
        // day 0.5 it is about 0.35 of their sum. A missing shaderInfo gives 0.
        var alpha = shaderInfo?.FogDay * Mathf.Pow(dayNight.day, 1.5f) + shaderInfo?.FogNight * Mathf.Pow(1 - dayNight.day, 1.5f) ?? 0;
        // Alpha at or below 0.05 turns the fog off instead of drawing almost invisible fog.
        if (alpha > 0.05f && playerSettings.Fog)
        {
            if (!fogAndMist.enabled) fogAndMist.enabled = true;
            fogAndMist.alpha = alpha;
            fogAndMist.fogAreaFollowMode = VolumetricFogAndMist.FOG_AREA_FOLLOW_MODE.RestrictToXZPlane;
            fogAndMist.fogAreaCenter = manager.gameObject;
        }
        else
        {
            if (fogAndMist.enabled) fogAndMist.enabled = false;
        }
    }
    private void InitFog()
    {
        inited = true;
        if (fogAndMist != null && shaderInfo != null && shaderInfo.FogPreset != null)
        {
            var profile = Resources.Load<VolumetricFogProfile>("fogpresets/" + shaderInfo.FogPreset);
            fogAndMist.profile = profile;
            // The fog area radius is 65% of the map size.
            fogAndMist.fogAreaRadius = (int)mapSize * 0.65f;
            fogAndMist.fogVoidRadius = shaderInfo.VoidRadius;
            fogAndMist.fogVoidFallOff = 1.5f;
        }
    }
}
