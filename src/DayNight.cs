/*
 * Runs a day-night cycle and drifts the clouds. A coroutine started in Start advances the time
 * value on each step, derives the 0 to 1 daylight value from it, and pushes that value into the
 * clock text, the sun light and the ambient light. Update separately slides this object along the
 * world x axis. If a FogUpdater is injected, its fog loop is started here too, and it reads this
 * object's day value. Rain from an injected WeatherController dims the sun.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using VolumetricFogAndMist;
using Signal;
using Zenject;

[Bind(Bind.From.ComponentInHierarchy, Bind.As.Single, true, null, null, Bind.SceneAll)]
public class DayNight : MonoBehaviour
{
    public float time;
    public float day;
    public bool adjustday = true;
    public float cyclelength = 120;
    public float cloudSpeed = 0.2f;
    public AnimationCurve brightnesscurve = AnimationCurve.Linear(0, 0, 1, 1);
    public float nightAmbience = 0.25f;
    public float dayAmbience = 1.75f;
    public Gradient SunColor;
    public Gradient SkyColor;
    public Light sun;
    public VolumetricFog fogAndMist;
    public TextMeshProUGUI timeDisplay;

    [InjectOptional] WeatherController weatherController;
    [InjectOptional] FogUpdater fogUpdater;
    private int lasthour;

    internal void SetTime(float newday, float newhour)
    {
        // Time counts in days, and its fraction is the hour over 24. For example, newday 2 and
        // newhour 6 give 2.25.
        time = newday + (newhour / 24);
    }

    private void Start()
    {
        if (fogUpdater != null) StartCoroutine(fogUpdater.MainFogUpdateLoop());
        StartCoroutine(UpdateStuff());
    }
    private void Update()
    {
        MoveClouds();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    void MoveClouds()
    {
        // Cloud position grows with Time.time, so the clouds drift along x at cloudSpeed units per
        // second, 5 units above the origin.
        gameObject.transform.position = Vector3.up * 5 + Vector3.right * Time.time * cloudSpeed;
        gameObject.transform.LookAt(Vector3.right * Time.time * cloudSpeed, Vector3.up);
    }

    private IEnumerator UpdateStuff()
    {
        while (true)
        {
            // Each loop step adds 0.5 / cyclelength, so one full day takes 2 * cyclelength steps.
            // With the default of 120, that is 240 steps.
            time += 0.5f / cyclelength;
            if (adjustday)
            {
                // The sine is shifted so that a day fraction of 0 maps to 0 and a fraction of 0.5
                // maps to 1. The curve's output is then clamped into 0..1.
                day = Mathf.Clamp01(brightnesscurve.Evaluate(Mathf.Sin(time * 2 * Mathf.PI - Mathf.PI / 2) / 2 + 0.5f));
            }
            UpdateTimeDisplay();
            UpdateSunAndClouds();
            yield return Util.HalfSecond;
        }
    }

    public void UpdateTimeDisplay()
    {
        // The hour comes from the fractional day. For example, time 2.25 gives 54 % 24 = 6.
        int hour = Mathf.FloorToInt((time * 24) % 24);
        int day = Mathf.FloorToInt(time) + 1;
        // The text is only rewritten when the hour changes.
        if (hour != lasthour && timeDisplay != null)
        {
            timeDisplay.text = string.Empty + day + "d " + hour + "h";
            lasthour = hour;
        }
    }

    private void UpdateSunAndClouds()
    {
        float rain = 0;
        if (weatherController != null) rain = weatherController.rain;
        sun.color = SunColor.Evaluate(day);

        // Full rain cuts strength to 30% of daylight. At day 1 and rain 1, strength is 0.3 and
        // intensity is 0.36.
        float strength = day * (0.3f + 0.7f * (1 - Mathf.Clamp01(rain)));
        sun.intensity = Mathf.Lerp(0, 1.2f, strength);

        RenderSettings.ambientIntensity = Mathf.Lerp(nightAmbience, dayAmbience, day);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool IsDayTime() { return time % 1 >= 0.2f && time % 1 < 0.7; }


}
