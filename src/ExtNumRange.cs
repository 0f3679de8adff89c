/*
 * Holds a float range parsed from text such as "2:5" or "3" and draws random values from it.
 */
using System;
using System.Linq;
using UnityEngine;

public class NumRange
{
	public float min;
	public float max;
	public NumRange(float a) { min = max = a; }
	public NumRange(float a, float b)
	{
		min = a; max = b;
	}
	public float Realize()
	{
		return min + (max - min) * UnityEngine.Random.value;
	}
	public int RealizeInt()
	{
		// Both ends are rounded and Unity's integer Range excludes the upper end, so 1.4 to 3.6
		// yields 1, 2 or 3.
		return UnityEngine.Random.Range(Mathf.RoundToInt(min),Mathf.RoundToInt(max));
	}
}

public static class ExtNumRange
{
	public static NumRange ToNumRange(this string r)
	{
		if (r.Contains(":"))
		{
			return new NumRange(r.Split(':')[0].ToFloat(), r.Split(':')[1].ToFloat());
		}
		else return new NumRange(r.ToFloat());
	}
}
