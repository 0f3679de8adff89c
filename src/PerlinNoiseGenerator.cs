/*
 * Produces a layered Perlin-noise height in 0..1 and maps it to one of six categories through an
 * injected quantizer. Calling UpdateCutoffs samples the whole size×size grid into a height
 * histogram, so the quantizer's bands match the target area shares. EvaluateCategory is only
 * meaningful after that call.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

[ExecuteInEditMode]
public class PerlinNoiseGenerator : MonoBehaviour
{
	public bool cutoff;

	public int size = 1024;

	public float seed = 4534;

	public bool drawgizmo = true;


	public AnimationCurve equalizer = AnimationCurve.Linear(0, 1, 1, 1);

	public AnimationCurve tonecurvepre = AnimationCurve.Linear(0, 0, 1, 1);

	public AnimationCurve gradientx = AnimationCurve.Linear(0, 1, 1, 1);

	public AnimationCurve gradienty = AnimationCurve.Linear(0, 1, 1, 1);

	public AnimationCurve gradientradial = AnimationCurve.Linear(0, 1, 1, 1);

	public AnimationCurve tonecurvepost = AnimationCurve.Linear(0, 0, 1, 1);

	public Color c0 = Color.black;

	public Color c1 = Color.black;

	public Color c2 = Color.HSVToRGB(0, 0, 0.25f);

	public Color c3 = Color.HSVToRGB(0, 0, 0.50f);

	public Color c4 = Color.HSVToRGB(0, 0, 0.75f);

	public Color c5 = Color.white;

	private List<int> layers;

	[Inject]
	private PerlinNoiseQuantizer quantizer;

	/// <summary>
	/// Octave frequencies are powers of two below the size. For size 1024, log2 gives 10, which
	/// yields 2, 4, …, 512 (nine layers).
	/// </summary>
	public List<int> GenLayers()
	{
		List<int> l = new List<int>();
		int i = (int) (Mathf.Log(size) / Mathf.Log(2));
		for (int j = 1; j < i; j++)
		{
			l.Add((int) Mathf.Pow(2, j));
		}

		return l;
	}

	/// <summary>
	/// Order of shaping: pre tone curve, then multiplication by the x, y and radial gradients, then
	/// the post tone curve. Each step is clamped to 0..1, and negative gradient values count as 0.
	/// </summary>
	public float EvaluateFloat(float px, float py)
	{
		float pn = EvaluateBase(px, py);

		pn = tonecurvepre.Evaluate(Mathf.Clamp01(pn));

		pn *= Mathf.Max(0, gradientx.Evaluate(Mathf.Clamp01(px)));
		pn *= Mathf.Max(0, gradienty.Evaluate(Mathf.Clamp01(py)));
		float dist = Mathf.Sqrt(Mathf.Pow(px - 0.5f, 2) + Mathf.Pow(py - 0.5f, 2));
		pn *= Mathf.Max(0, gradientradial.Evaluate(Mathf.Clamp01(dist)));

		pn = tonecurvepost.Evaluate(Mathf.Clamp01(pn));
		return Mathf.Clamp01(pn);
	}

	private float EvaluateBase(float px, float py)
	{
		if (layers == null) layers = GenLayers();
		float n = 0;
		float tot = 0;
		for (int i = 0; i < layers.Count; i++)
		{
			int j = layers[i];
			// The equalizer weights each octave by its position from the lowest to the highest
			// frequency. The result is divided by the total weight, so all-zero weights return 0.
			float eq = Mathf.Max(0, equalizer.Evaluate(Mathf.Clamp01((float) i / (layers.Count - 1))));
			n += Mathf.PerlinNoise((px * j) + seed, py * j) * eq;
			tot += eq;
		}

		return tot == 0 ? 0f : n / tot;
	}


	public int EvaluateCategory(float px, float py)
	{
		var v = EvaluateFloat(px, py);
		return quantizer.Quantize(v);
	}

	public void UpdateCutoffs(float[] targets = null)
	{
		if (targets != null) quantizer.target = targets;
		quantizer.UpdateCutoffsBasedOnDensity(SampleDensities());
	}

	/// <summary>
	/// Builds a 1001-bin histogram at 0.001 height steps. Each sample adds 1/size², so the bins sum
	/// to 1.
	/// </summary>
	private float[] SampleDensities()
	{
		float[] result = new float[1001];
		for (int ix = 0; ix < size; ix++)
		{
			for (int iy = 0; iy < size; iy++)
			{
				var v = EvaluateFloat((float) ix / size, (float) iy / size);
				var e = Mathf.RoundToInt(v * 1000);
				result[e] += 1.0f / size / size;
			}
		}

		return result;
	}
}
