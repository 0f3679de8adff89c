/*
 * Schedules rain showers by stepping WeatherController.rain. After a wait derived from
 * RainTimeBetween, the rain ramps to 1 and is held for a period derived from RainDuration, then
 * ramps back to 0. A cycle with weather disabled in the settings is skipped.
 */
using System.Collections;
using UnityEngine;
using Zenject;

[Bind(Bind.From.NewComponentOnNewGameObject, Bind.As.Single, false, null, null, Bind.SceneMain)]
public class RainScheduler : MonoBehaviour
{
    [Inject] private readonly WeatherController weatherController;
    [Inject] private readonly ShaderInfo shaderInfo;
    [Inject] private readonly PlayerSettings settings;


    // Use this for initialization
    void Start()
    {
        StartCoroutine(RainUpdater());
    }
    private IEnumerator RainUpdater()
    {
        // The local rain value lasts across cycles. Each cycle that runs ends back at 0.
        float rain = 0;
        while (true)
        {
            // The wait comes from the PlusMinus50Percent helper applied to RainTimeBetween.
            yield return new WaitForSeconds(shaderInfo.RainTimeBetween.PlusMinus50Percent());
            if(settings.Weather)
            {

                // Each frame adds deltaTime / RainTransitionTime, so a full ramp takes about
                // RainTransitionTime seconds.
                while (rain < 1)
                {
                    rain = Mathf.Clamp01(rain + Time.deltaTime / shaderInfo.RainTransitionTime);
                    weatherController.rain = rain;
                    yield return null;
                }

                yield return new WaitForSeconds(shaderInfo.RainDuration.PlusMinus50Percent());

                while (rain > 0)
                {
                    rain = Mathf.Clamp01(rain - Time.deltaTime / shaderInfo.RainTransitionTime);
                    weatherController.rain = rain;
                    yield return null;
                }
            }
        }
    }
}
