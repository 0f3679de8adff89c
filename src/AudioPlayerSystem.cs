/*
 * Turns sound and ambience signals into playback. Each signal carries a collection name and an
 * optional GameObject. The name is resolved by reflection to an AudioCollection field, whose
 * SimpleAudioCollection then picks the clip and the source.
 */
using System;
using UniRx;
using UnityEngine;
using Zenject;

[Bind(Bind.From.New, Bind.As.Single, false)]
public class AudioPlayerSystem {
    [Inject]
    AudioCollection audioCollection;


    [Inject]
    void Init(Signal.SoundEvent soundEvent, Signal.AmbienceEvent ambienceEvent) {
        // ThrottleFrame(1) passes on an event only after a frame with no newer one, so a burst
        // over consecutive frames plays just its last sound.
        soundEvent.AsObservable.ThrottleFrame(1).Subscribe(x => Play(x.Item1, x.Item2, false));

        ambienceEvent.AsObservable.ThrottleFrame(1).Subscribe(x => Play(x.Item1, x.Item2, true));


    }

    void Play(string name, GameObject go, bool ambience) {
        SimpleAudioCollection c = GetSimpleAudioCollection(name);
        if (c == null)
            return;


        c._Play(go, ambience);
    }

    SimpleAudioCollection GetSimpleAudioCollection(string clipName) {
        // GetField matches an exact, case-sensitive public field name, so the event string must
        // spell the AudioCollection field exactly.
        var field = typeof(AudioCollection).GetField(clipName);

        if (field == null) {
            Debug.LogError( $"Audio Clip {clipName} not found.");
        }

        if (field == null)
            return null;

        SimpleAudioCollection ac = field.GetValue(audioCollection) as SimpleAudioCollection;

        return ac;
    }


}
