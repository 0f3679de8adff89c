/*
 * Controls a workshop's production visuals: child lights and particle systems, its
 * AnimationController, and a glow object loaded from Resources on first start.
 * StartProductionEffects subscribes Cycle to a 0.25-second clock, enables lights, plays particles
 * and shows the glow. StopProductionEffects reverses each of these and resets the animation
 * progress. AnimationMode 0 advances the animation through SetProductionProgress, and mode 1
 * advances one frame per clock tick. Init must run first, since both start and stop return early
 * without a workshop.
 */
using UnityEngine;
using Zenject;
using static ClockRepository;

public class WorkshopEffects
{
	[Inject] private ClockRepository clockRepository;

	public bool enabled { get; private set; }

	public AbstractWorkshopCC ws;
	public GameObject flickergo;
	public Light[] lighteffects;
	public ParticleSystem[] particleeffects;
	public ClockSignal clockSignal;
	public AnimationController animationeffect;

	internal WorkshopEffects Init(AbstractWorkshopCC abstractWorkshopCC)
	{
		ws = abstractWorkshopCC;
		lighteffects = ws.GetComponentsInChildren<Light>();
		particleeffects = ws.GetComponentsInChildren<ParticleSystem>();
		animationeffect = ws.GetComponent<AnimationController>();
		return this;
	}

	internal void SetProductionProgress(float v)
	{
		if (animationeffect != null && ws.type.AnimationMode == 0)
			animationeffect.SetProgress(v);
	}
	
	public void Cycle(long a)
	{
		if (animationeffect != null && ws.type.AnimationMode == 1)
			animationeffect.SetToNextFrame();
	}

	public void StartProductionEffects()
	{
		if (ws == null || ws.gameObject == null)
			return;
		if (clockSignal == null)
			clockSignal = clockRepository.Get(0.25f);
		// Removing before adding keeps repeated starts from registering Cycle twice.
		clockSignal.RemoveListener(Cycle);
		clockSignal.AddListener(Cycle);
		enabled = true;
		StartLightAndParticles();
		if (flickergo == null)
			CreateFlickerEffect();
		if (flickergo != null)
			flickergo.SetActive(true);
	}

	private void StartLightAndParticles()
	{
		if (lighteffects != null)
			foreach (var l in lighteffects.NotNull())
				l.SetEnabled(true);

		if (particleeffects != null)
			foreach (var p in particleeffects.NotNull())
				p.Play();
	}

	private void CreateFlickerEffect()
	{
		// Created as a child of the workshop with its local transform kept, then tuned to a warm,
		// flickering glow.
		flickergo = Object.Instantiate(Resources.Load<GameObject>("effects/GlowEffect/GlowEffect"), ws.gameObject.transform, false);

		var light = flickergo.GetComponent<Light>();
		if (light != null)
		{
			light.color = new Color(1f, 1f, 0.8f);
			light.range = 4f;
			light.intensity = 2.5f;
		}

		var flicker = flickergo.GetComponent<Flicker>();
		if (flicker != null)
		{
			flicker.amplitude = 2f;
			flicker.adaptrate = 0.035f;
		}
	}

	public void StopProductionEffects()
	{
		if (ws == null || ws.gameObject == null)
			return;

		enabled = false;

		// These arrays come from Init; Stop does not check them for null, only their entries.
		foreach (var light in lighteffects)
			if (light != null)
				light.SetEnabled(false);

		foreach (var p in particleeffects)
			if (p != null)
				p.Stop();

		if (animationeffect != null)
			animationeffect.SetProgress(0);

		if (clockSignal != null)
			clockSignal.RemoveListener(Cycle);
		if (flickergo != null)
			flickergo.SetActive(false);
	}
}
