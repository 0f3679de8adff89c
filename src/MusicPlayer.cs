/*
 * Plays background music as an endless coroutine loop that follows the game state. The loop picks
 * day, night or combat tracks, fades a clip in, holds it, and fades it out. It moves on near the
 * clip's end, or when the wanted playlist changes. Playlists are compared by list reference, so
 * the current list is the one TracksToPlay returned. A static list records the instances;
 * activating one fades out all others.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;
using UnityEngine.SceneManagement;
using UniRx;

[Bind(Bind.From.PrefabInstance, Bind.As.Single, false, "audio/MusicAndAmbience")]
public class MusicPlayer : MonoBehaviour {

    public List<AudioClip> clipsDaytime = new List<AudioClip>();
    public List<AudioClip> clipsNighttime = new List<AudioClip>();
    public List<AudioClip> clipsCombat = new List<AudioClip>();


    public float targetvolume;
    public float timeBetweenTracks = 2f;
    public float fadetime = .5f;
    public float combatFadeFactor = 5;
    public bool autoplay = false;

    [Inject] private DayNight daynight;
    [Inject] private ReactiveCollection<ActorCC> actors;
    private List<AudioClip> currentPlaylist;
    private AudioClip lastplayed;

    private AudioSource audiosource;

    /// <summary>
    /// Maps a 0–10 setting to volume, e.g. 7 gives 0.7; Play reapplies it within a second.
    /// </summary>
    public void SetVolume(int i) {
        targetvolume = .1f * i;
    }


    private void OnDisable() {
        GetComponent<AudioSource>().Stop();
    }

    private void Start() {
        audiosource = gameObject.GetComponent<AudioSource>();

        StartCoroutine(Player());

        // Called after the coroutine starts, so the player survives scene loads while its loop
        // keeps running.
        DontDestroyOnLoad(gameObject); // prevent this object from being destroyed when a new scene is loaded.


        if (!playingInstances.Contains(this))
            playingInstances.Add(this);
    }


    public void Activate() {
        autoplay = true;

        if (!playingInstances.Contains(this))
            playingInstances.Add(this);

        foreach (var m in playingInstances.Where(m => m != this)) {
            m.Stop();

        }
    }


    public void Stop() {
        // Ends the Player loop as well as any fade, so this instance plays no further tracks.
        StopAllCoroutines();
        StartCoroutine(FadeOut(1));
    }

    IEnumerator FadeOut(float factor) {
        while (audiosource.volume > 0) {
            // Fading uses unscaled time, so it still runs when game time is paused. With fadetime
            // 0.5, a factor of 1 moves volume by 1.0 over 0.5 s; the combat factor of 5 takes 0.1
            // s.
            audiosource.volume -= (Time.unscaledDeltaTime / fadetime) * factor;
            yield return null;
        }
        audiosource.Stop();
    }


    IEnumerator FadeIn(float factor) {
        while (audiosource.volume < targetvolume) {
            audiosource.volume += (Time.unscaledDeltaTime / fadetime) * factor;
            yield return null;
        }
    }

    /// <summary>
    /// Holds the current clip, checking once a second. The clip loops, so time % length finds the
    /// position within it. A 120 s peaceful clip is held until 110 s; combat clips are held until
    /// combat ends. Any change of playlist also ends the hold.
    /// </summary>
    IEnumerator Play() {
        while (
               TracksToPlay() == currentPlaylist
               && (currentPlaylist == clipsCombat
                  || audiosource.time % audiosource.clip.length < (audiosource.clip.length - 10))
               ) {
            audiosource.volume = targetvolume;
            yield return Util.EverySecond;
        }
    }

    List<AudioClip> TracksToPlay() {
        // Without DayNight the actors are not checked, so combat music never plays.
        if (daynight==null)
            return clipsDaytime;

        bool day = daynight?.IsDayTime() ?? true;

        // Combat outranks time of day: one actor in combat is enough to pick combat tracks.
        if (actors.NotNull().Any(ActorF.IsInCombat))
            return clipsCombat;

        else if (day)
            return clipsDaytime;

            return clipsNighttime;
    }

    IEnumerator Player() {
        while (true) {
            currentPlaylist = TracksToPlay();

            // choose a random clip other than the last played one.
            var next = currentPlaylist.Where(c => c != lastplayed).RandomOrDefault();

            // if there is only one on the playlist, it will be the last played and thus not selected above.
            if (next == null)
                next = currentPlaylist.FirstOrDefault();

            if (next != null) {
                StartNextSong(next);

                // The fade speed is chosen when each fade starts, so a fade that begins once
                // combat has started is five times faster.
                yield return FadeIn(TracksToPlay() == clipsCombat ? combatFadeFactor : 1);
                yield return Play();
                yield return FadeOut(TracksToPlay() == clipsCombat ? combatFadeFactor : 1);

                // continue directly into combat music.
                if (TracksToPlay() != clipsCombat)
                    yield return new WaitForSeconds(timeBetweenTracks);
            } else {
                // An empty playlist is polled once a second until it gains clips.
                yield return Util.EverySecond;
            }
        }
    }

    void StartNextSong(AudioClip next) {
        lastplayed = next;
        audiosource.clip = next;
        audiosource.volume = 0;
        // Looping keeps the clip playing past its end; Play decides when to move on near the end
        // of each pass.
        audiosource.loop = true;
        audiosource.Play();
    }


    /// <summary>
    /// Shared by all instances and never emptied, so a destroyed player stays listed.
    /// </summary>
    static List<MusicPlayer> playingInstances = new List<MusicPlayer>();



}
