/*
 * WindServer provides a shared Perlin-noise wind field that changes with position and time. Each
 * WindController sways its transform with a damped spring driven by that field. While the object
 * is visible the coroutine simulates 60 frames in a row and then checks visibility again; while it
 * is hidden it waits on Util.EverySecond.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine;
using Zenject;

[Bind(Bind.From.New, Bind.As.Single)]
public class WindServer
{
    public float factorx = 1;
    public float factorz = -4;
    public float timescale = 0.4f;
    public float positionscale = 3;
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public float GetWind(Transform transform)
    {
        // The factors are public and are also read by WindController to set the push along x and
        // z.
        return Mathf.PerlinNoise(
            transform.position.x * positionscale + Time.time * timescale,
            transform.position.z * positionscale);
    }
}


public class WindController : WorldObjectController<WindInfo>
{
    [Inject] WindServer windServer;
    [InjectOptional] WeatherController weatherController;

    public Vector2 current;
    public Vector2 speed;

    void Start()
    {
        StartCoroutine(WindUpdateLoop());
    }

    IEnumerator WindUpdateLoop()
    {
        while (true)
        {
            if (transform.IsVisible())
            {
                // Rain scales the push from 1 with no rain up to 4 when rain is 1; the value is
                // read once per 60-frame batch.
                float rainfactor = 1 + 3 * (weatherController?.rain ?? 0.0f);

                for (int i = 0; i < 60; i++)
                {
                    float factor = windServer.GetWind(transform);
                    // Squaring the noise leaves weak wind nearly still and makes strong gusts much
                    // stronger.
                    float totalspeed = Time.deltaTime * type.Strength * factor * factor;

                    // The random term keeps each push between 1 - Randomness and 1 times its full
                    // size.
                    speed.x += rainfactor * windServer.factorx * (1 - type.Randomness + type.Randomness * (UnityEngine.Random.value)) * totalspeed;
                    speed.y += rainfactor * windServer.factorz * (1 - type.Randomness + type.Randomness * (UnityEngine.Random.value)) * totalspeed;
                    // This spring pulls current back toward zero, damping then takes energy out,
                    // and current is applied as the x and z tilt angles in degrees.
                    speed -= current * Time.deltaTime * type.RevertStrength;

                    speed *= (1 - Time.deltaTime * type.Dampening);
                    current += speed * Time.deltaTime;

                    transform.localRotation = Quaternion.Euler(current.x, 0, current.y);

                    yield return null;
                }
            }
            else
            {
                yield return Util.EverySecond; 
            }
        }
    }
}
