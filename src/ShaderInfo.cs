/*
 * Serializable rendering settings for ambient occlusion, bloom, fog, environment particles, void
 * radius and rain timing, with defaults for the void and rain values.
 */
using UnityEngine;

[System.Serializable]
public class ShaderInfo : ComponentInfo
{
	public float AmbientOcclusionIntensity;
	public float AmbientOcclusionRadius;
	public float BloomIntensity;
	public float BloomThreshold;
	public float BloomRadius;
	public Color EnvironmentParticleColor;
	public float FogDay;
	public float FogNight;
	public string FogPreset;
	public float VoidRadius = 52;
	public float RainTimeBetween = 500;
	public float RainDuration = 50;
	public float RainTransitionTime = 10;
	public float RainTimeBetweenLightning = 8;
}
