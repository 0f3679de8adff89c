/*
 * Starts the menu music if a MusicPlayer exists, then runs a loading coroutine once injection is
 * complete. The coroutine waits a frame and announces the localized loading phase. It then
 * initialises the material combiner, waits for the diorama to be built and finally tells the
 * loading screen to finish.
 */
using System.Collections;
using System.Collections.Generic;
using Zenject;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;

public class MainMenuLoad : MonoBehaviour
{
    [Inject] ObjectMaterialCombiner objectMaterialCombiner;
    [Inject] Signal.LoadingPhaseChanged loadingPhaseChanged;
    [Inject] DioramaGenerator dioramaGenerator;
    [Inject] Localization localization;
    [Inject] ObjectMaterialCombiner materialCombiner;

    [Inject]
    void Init()
    {
        MusicPlayer musicPlayer = FindObjectOfType<MusicPlayer>();
        if (musicPlayer != null)
            musicPlayer.Activate();

        StartCoroutine(Loader());
    }

    IEnumerator Loader()
    {
        yield return null;
        loadingPhaseChanged.Fire(localization.Get("LoadingPhase.InitialisingObjects"));
        materialCombiner.Initialize();
        yield return dioramaGenerator.Initialize();
        // This expects a LoadingScreenController in the scene, because FindObjectOfType returns
        // null when there is none.
        FindObjectOfType<LoadingScreenController>().Finish();
        yield break;
    }
}
