/*
 * Serializable wave entry pairing a time with the name to spawn.
 */
using UniRx.Triggers;
using UniRx;
using UnityEngine;

[System.Serializable]
public class WaveInfo : ComponentInfo {

    public float Time;
    public string ToSpawn;
}
