/*
 * Repeatedly plays a named clip from an object, as ambience or as a plain sound depending on its
 * AudioInfo. Start runs a coroutine that first waits a random fraction of the interval, so objects
 * created together do not play in unison. It then loops: it fires the clip when the time-of-day
 * and rain checks allow, then waits about one interval. If the day/night or weather service is
 * missing, the matching check passes.
 */
using System.Collections;
using UnityEngine;
using Zenject;

public class AudioInfo : ComponentInfo
{
    public string ClipName;

    public bool ActiveAtNighttime = false;
    public float Interval = 20;
    public bool ActiveAtDaytime = true;
    public bool ActiveWhenRaining = true;
    public bool Ambience = true;
    public override System.Type InstantiationType => typeof(AudioEveryCC);
}

public class AudioEveryCC : WorldObjectController<AudioInfo>
{
    [Inject] private Signal.SoundEvent soundEvent;
    [Inject] private Signal.AmbienceEvent ambienceEvent;
    [Inject(Optional = true)] private DayNight dayNight;
    [Inject(Optional = true)] private WeatherController weatherController;

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(AudioLoop());
    }

    private bool CorrectTime()
    {
        // Daytime needs ActiveAtDaytime and nighttime needs ActiveAtNighttime.
        return dayNight == null || (dayNight.IsDayTime() && type.ActiveAtDaytime || !dayNight.IsDayTime() && type.ActiveAtNighttime);
    }

    private bool CorrectWeather()
    {
        // Rain below 0.25 always passes; heavier rain needs ActiveWhenRaining.
        return weatherController == null || (weatherController.rain < .25f || type.ActiveWhenRaining);
    }

    private bool CanPlayAtThisTime()
    {
        return CorrectWeather() && CorrectTime();
    }

    IEnumerator AudioLoop()
    {
        yield return null;
        yield return new WaitForSeconds(type.Interval * Random.value);

        while (true)
        {
            if (CanPlayAtThisTime())
            {
                if (type.Ambience) ambienceEvent.Fire(type.ClipName, gameObject);
                else soundEvent.Fire(type.ClipName, gameObject);
            }

            // Each later wait varies around Interval, so repeated plays drift apart.
            yield return new WaitForSeconds(type.Interval.PlusMinus50Percent());
        }
    }
}
