/*
 * Holds variants of one sound and plays a random clip with slight volume and pitch variation. An
 * event with a GameObject plays only if that object is visible, on one of its idle AudioSources,
 * as 3D sound. An event without one falls back to the WorldController's object, when present, and
 * plays in 2D. Volume is scaled by the player's Sound or Ambience setting.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

[CreateAssetMenu]
public class SimpleAudioCollection : ScriptableObject {
    public List<AudioClip> clips;

    [Range(0, 10)] public float baseVolume = 1;
    [Range(0, 10)] public float basePitch = 1;

    [Range(0, 1)] public float pitchVariation = .2f;
    [Range(0, 1)] public float volumeVariation = .2f;


    public string group;
    [Inject] PlayerSettings settings;
    [InjectOptional] WorldController worldController;

    public void _Play(GameObject go, bool ambience) {
        // Injected on every call, so a collection loaded as an asset still gets its settings and
        // WorldController.
        ExtInjection.Inject(this);

        // when a go is set, dont play audio if the go is not visible
        bool local = go != null;
        if (go!=null && !go.transform.IsVisible())
            return;


        if (go == null)
            go = worldController?.gameObject;

        if(go!=null)
            _Play(GetFreeAudioSource(go), group, local, ambience);
    }

    AudioSource GetFreeAudioSource(GameObject go) {
        // Reuses an idle source or adds a new one. A new component is added only when every
        // existing source is playing, so overlapping sounds each get their own.
        var freesource = go.GetComponents<AudioSource>().Where( aa => !aa.isPlaying).FirstOrDefault();
        if (freesource==null)
            freesource = go.AddComponent<AudioSource>();
        return freesource;

    }

    public void _Play(AudioSource source, string group="Other", bool local = false, bool ambience = false) {
        source.clip = clips.RandomOrDefault();

        // E.g. baseVolume 1, variation 0.2, Random.value 0.75 gives 1.05. A setting of 7 then
        // scales it by 0.7 to 0.735.
        float volume = (Random.value - .5f) * volumeVariation + baseVolume;
        volume *= .1f*(ambience?settings.Ambience.value:settings.Sound.value); // between 0f and 1f.
        source.volume = volume;

        // Gives a pitch within basePitch ± half the variation: 0.9 to 1.1 for the defaults.
        source.pitch = basePitch + (Random.value - .5f) * pitchVariation;

        if (local) {
            // Linear rolloff makes the sound fall silent 40 units from the object.
            source.maxDistance = 40;
            source.rolloffMode = AudioRolloffMode.Linear;
            source.spatialBlend = 1; // 3d sound.
        }



        source.Play();
    }
}
