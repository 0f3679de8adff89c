/*
 * Sets up positional ambience once injection runs: a centre speaker whose clip comes from the
 * map's terrain info, and four coast speakers placed eight units in from each corner of the square
 * map. Every AudioSource created this way is kept in a list. A one-second timer then rescales all
 * their volumes from the player's ambience setting, so a change to that setting takes effect
 * within about a second.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

public class AmbienceInitialiser : MonoBehaviour
{

    [Inject] private PlayerSettings settings;
  public GameObject ambienceCoastPrefab;
  public GameObject ambienceCenterPrefab;

  private List<AudioSource> ambienceSources = new List<AudioSource>();
  // Use this for initialization
    [Inject]
    private void Init(MusicPlayer musicPlayer, MapInfo map,  MapSizeInfo mapSize) {
    musicPlayer.Activate();
    // The centre speaker goes through the same helper as the coast ones; on a map of size 64 it
    // sits at (32, 0, 32) and the coast speakers at 8 and 56 on each axis.
    var speaker = AddCoastAmbience(ambienceCenterPrefab, new Vector3((int)mapSize/2, 0, (int)mapSize/2));
    speaker.clip = Resources.Load("audio/Ambience/" + map.CI<TerrainInfo>().ambiencetrackcenter) as AudioClip;
    AddCoastAmbience(ambienceCoastPrefab, new Vector3(8,0,8));
    AddCoastAmbience(ambienceCoastPrefab, new Vector3((int)mapSize-8,0,8));
    AddCoastAmbience(ambienceCoastPrefab, new Vector3(8, 0,(int)mapSize-8));
    AddCoastAmbience(ambienceCoastPrefab, new Vector3((int)mapSize-8, 0,(int)mapSize-8));

    // AddTo(this) ties the timer subscription to this object's lifetime, so it stops when the
    // object is destroyed.
    Observable.Interval(TimeSpan.FromSeconds(1)).Subscribe(l=>UpdateVolume()).AddTo(this);
  }

  private AudioSource AddCoastAmbience(GameObject prefab, Vector3 pos)
  {
    var coastspeaker = Instantiate(prefab, transform);
    coastspeaker.transform.position = pos;
    var speaker = coastspeaker.GetComponent<AudioSource>();
    // A prefab without an AudioSource throws here, after the instance has already been created
    // under this transform.
    if (speaker == null) throw new NullReferenceException("audios");
    ambienceSources.Add(speaker);
    return speaker;
  }

  private void UpdateVolume()
  {
    // A setting value of 5 gives each source a volume of 0.5.
    foreach (var source in ambienceSources) { source.volume = 0.1f * settings.Ambience.value; }
  }
}
