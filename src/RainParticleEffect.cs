/*
 * Keeps a rain particle system above the screen centre and scales its emission rate and fall speed
 * with rain intensity. WeatherController calls SetIntensity.
 */
using UnityEngine;

using Zenject;

[Bind(Bind.From.PrefabInstance, Bind.As.Single, false, "effects/Rain/RainParticleEffect", null, Bind.SceneAll)]
public class RainParticleEffect : MonoBehaviour {

    private ParticleSystem rainParticleSystem;

	private float rectSize = 30;
	private float emissionFactor;

	[Inject]
	private void Init()
    {
		// This is 2 * 30 * 30 = 1800 particles per second at full intensity.
		emissionFactor = 2 * rectSize*rectSize;
		rainParticleSystem  = GetComponent<ParticleSystem>();
		var shape  = rainParticleSystem.shape;
		shape.scale = new Vector3(rectSize,rectSize,0.1f);
	}
    private void Update()
    {
		// The emitter follows the view each frame, so rain only covers a 30 by 30 area around it.
		transform.position = MouseController.screencenterposition + Vector3.up*5;
    }

	public void SetIntensity(float intensity)
    {
		var emission = rainParticleSystem.emission;
		// Emission is quadratic. Intensity 0.5 gives 0.25 * 1800 = 450 per second.
		emission.rateOverTime = intensity*intensity*emissionFactor;
		var main  = rainParticleSystem.main;
		// Start speed is negative, from -5 at zero intensity to -12 at full.
		main.startSpeed = Mathf.Lerp(-5,-12,intensity);
	}
}
