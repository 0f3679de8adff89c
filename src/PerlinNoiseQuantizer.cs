/*
 * Turns a 0..1 value into one of six bands split by five ascending cutoffs. The cutoffs can be
 * refit from a height histogram so each band covers roughly its target share of the area.
 */
using UnityEngine;
using Zenject;

[Bind(Bind.From.New, Bind.As.Transient)]
public class PerlinNoiseQuantizer
{
	public float
		cutoff0 = 0.1f,
		cutoff1 = 0.2f,
		cutoff2 = 0.3f,
		cutoff3 = 0.4f,
		cutoff4 = 0.5f;

	public float[] target = new float[]
	{
		1.0f / 6,
		1.0f / 6,
		1.0f / 6,
		1.0f / 6,
		1.0f / 6,
		1.0f / 6
	};

	public int Quantize(float r)
	{
		if (r < cutoff0) return 0;
		if (r < cutoff1) return 1;
		if (r < cutoff2) return 2;
		if (r < cutoff3) return 3;
		if (r < cutoff4) return 4;
		return 5;
	}

	/// <summary>
	/// Bins are walked in order, and each bin goes to the first band still below its target, adding
	/// 0.001 to that band's width. The widths are then summed into cumulative cutoffs. With equal
	/// 1/6 targets, if the first 200 bins hold 1/6 of the area, cutoff0 becomes 0.2. Anything left
	/// over falls into band 5.
	/// </summary>
	public void UpdateCutoffsBasedOnDensity(float[] density)
	{
		var step = 0.001f;
		var res = new float[5];
		cutoff0 = cutoff1 = cutoff2 = cutoff3 = cutoff4 = 0;

		foreach (var x in density)
		{
			var ix = (float) x;
			if (res[0] < target[0])
			{
				res[0] += ix;
				cutoff0 += step;
			}
			else if (res[1] < target[1])
			{
				res[1] += ix;
				cutoff1 += step;
			}
			else if (res[2] < target[2])
			{
				res[2] += ix;
				cutoff2 += step;
			}
			else if (res[3] < target[3])
			{
				res[3] += ix;
				cutoff3 += step;
			}
			else if (res[4] < target[4])
			{
				res[4] += ix;
				cutoff4 += step;
			}
		}

		cutoff1 += cutoff0;
		cutoff2 += cutoff1;
		cutoff3 += cutoff2;
		cutoff4 += cutoff3;
	}
}
