/*
 * Parses comma-separated text into numbers, vectors and position-and-rotation pairs, with ';'
 * separating the entries of the array forms. Numbers are parsed with the invariant culture, so '.'
 * is the decimal separator in every locale. Also holds random helpers that draw from
 * UnityEngine.Random's static state, rounding and capitalizing helpers, and a faction lookup by
 * name.
 */
using UnityEngine;
using System;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Globalization;

public static class ExtensionMethods
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string[] CommaSplit(this string r)
    {
        if (r == null)
            return new string[0];
        // Empty entries are dropped, so "1,,2" yields two values and shifts any later ones
        // forward.
        return r.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Vector2 ToVector2(this string r)
    {
        var split = r.CommaSplit(); 
        // Values after the needed ones are ignored. Too few values makes the indexing throw.
        return new Vector2(split[0].ToFloat(), split[1].ToFloat());
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Vector3 ToVector3(this string r)
    {
        var split = r.CommaSplit();
        return new Vector3(split[0].ToFloat(), split[1].ToFloat(), split[2].ToFloat());
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Vector3[] ToVector3Array(this string r)
    {
        return r.Split(';').Select(ToVector3).ToArray();
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static PositionAndRotation ToPositionAndRotation(this string r)
    {
        var split = r.CommaSplit();
        PositionAndRotation p;
        // Expects six values: three for position, then three for rotation.
        p.position = new Vector3(split[0].ToFloat(), split[1].ToFloat(), split[2].ToFloat());
        p.rotation = new Vector3(split[3].ToFloat(), split[4].ToFloat(), split[5].ToFloat());
        return p;
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static PositionAndRotation[] ToPositionAndRotationArray(this string r)
    {
        return r.Split(';').Select(ToPositionAndRotation).ToArray();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int NextGaussianInt(this UnityEngine.Random r, double mean = 0, double sd = 1)
    {
        // Mathf.RoundToInt rounds to the nearest integer, and halves go to even.
        return Mathf.RoundToInt((float)NextGaussian(r, mean, sd));
    }

    public static double NextGaussian(this UnityEngine.Random r, double mean = 0, double sd = 1)
    {
        double u1, u2, q;
        do
        {
            u1 = 2.0 * UnityEngine.Random.value - 1.0;
            u2 = 2.0 * UnityEngine.Random.value - 1.0;
            q = u1 * u1 + u2 * u2;
        } while (q >= 1);
        // This is the Marsaglia polar method, and it uses only one of the two normals it could
        // produce. For example, u1 = 0.3 and u2 = 0.4 give q = 0.25 and sum ≈ 3.33, so the result
        // is about 1.0 when mean is 0 and sd is 1.
        double sum = Math.Sqrt(-2 * Math.Log(q) / q);
        return u1 * sum * sd + mean;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int ToInt(this string obj)
    {
        return int.Parse(obj, CultureInfo.InvariantCulture);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float ToFloat(this string obj)
    {
        return float.Parse(obj, CultureInfo.InvariantCulture);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static string ToRoundString(this float f, int digits = 0)
    {
        float mul = Mathf.Pow(10, digits);
        // For example, 3.14159 with two digits gives mul = 100, rounds 314.159 to 314 and returns
        // "3.14". ToString uses the current culture.
        return (Mathf.Round(f * mul) / mul).ToString();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static string Capitalize(this string s){
		// An empty string makes Substring throw.
		return s.Substring(0,1).ToUpper() + s.Substring(1);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static float PlusMinus50Percent(this float f){
		// Scales f by a factor from 0.5 up to 1.5.
		return f * (0.5f + UnityEngine.Random.value);
	}

    public static Faction ToFaction(this string text)
    {
        // Matching ignores case. Any other text returns null.
        if (text.ToLower() == "player")
            return Faction.Player;
        if (text.ToLower() == "neutral")
            return Faction.Neutral;
        if (text.ToLower() == "enemy")
            return Faction.Enemy;
        return null;
    }
}
