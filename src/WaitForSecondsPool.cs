/*
 * Caches WaitForSeconds instances by duration rounded to hundredths, so waits of the same length
 * reuse one object. For example, 0.333 and 0.334 both map to key 33 and a 0.33 s wait.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.CompilerServices;
using Zenject;
using System.Linq;

[Bind(Bind.From.New, Bind.As.Single)]
public class WaitForSecondsPool {
    Dictionary<int, WaitForSeconds> dict = new Dictionary<int, WaitForSeconds>();

    int index;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public WaitForSeconds Get(float f) {
        index = Mathf.RoundToInt(f * 100);
        if (!dict.ContainsKey(index)) dict.Add(index, new WaitForSeconds(index / 100f));
        return dict[index];
    }
}
