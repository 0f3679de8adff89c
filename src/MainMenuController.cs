/*
 * Handles the main-menu buttons. Campaign fades out and loads the world map scene, and skirmish
 * opens the settings panel. Tutorial and skirmish start copy the chosen modifiers and seed into
 * GlobalInfo.MapToLoad, fade out, fire the world-clear request and load the main scene through
 * Zenject with GlobalInfo bound into its container. Music volume is re-read from settings once per
 * second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenject;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;
using UnityEngine.UI;
using TMPro;
using UniRx;

public static class SceneNames
{
    public static string WorldMap = "Scenes/WorldMapScreen/WorldMapScreen";
    public static string MainMenu = "Scenes/MainMenu/MainMenu";
    public static string MainScene = "Scenes/MainScene/MainScene";
}

[Bind(Bind.From.ComponentInHierarchy, Bind.As.Single, true, null, null, Bind.SceneMenu)]
public class MainMenuController : MonoBehaviour {

    [Inject] ZenjectSceneLoader sceneLoader;
    [Inject] Signal.ClearWorldRequest clearWorld;
    [Inject] ScenarioRepo scenarioRepo;
    [Inject] SkirmishSettings skirmishSettings;
    [Inject] GlobalInfo globalInfo;
    [Inject] PlayerSettings settings;

    public CanvasGroup loadingscreen;
    public SkirmishSettingsScreen skirmishSettingsScreen;
    public AudioSource musicSource;

    void Start()
    {
        UpdateVolume();
        // Polling each second lets changes to the music setting reach the audio source without an
        // event.
        Observable.Interval(TimeSpan.FromSeconds(1)).SubscribeVoid(UpdateVolume);
    }

    void UpdateVolume()
    {
        if (musicSource != null && settings != null)
        {
            // Music is scaled to a tenth, so a setting of 1 gives a volume of 0.1.
            musicSource.volume = 0.1f * settings.Music.value;
        }
    }

    public void StartCampaign() {
        // Stopping coroutines cancels any fade already running, so a second click restarts the
        // fade instead of running two in parallel.
        StopAllCoroutines();
        StartCoroutine(FadeOutCampaign());
    }
    
    public void StartMap() {
        skirmishSettingsScreen.ActivatePanel();
    }
    
    public void StartTutorial() {
        Debug.Log($"scenarioRepo.GetTutorial().MapSeed = {scenarioRepo.GetTutorial().MapSeed}");
        skirmishSettings.ApplyScenario(scenarioRepo.GetTutorial());
        StopAllCoroutines();
        StartActualMap(skirmishSettings);
    }

    public void StartActualMap(SkirmishSettings skirmishSettings)
    {
        // A fresh MapInfo is built each time, so modifiers from an earlier start do not carry
        // over.
        globalInfo.MapToLoad = new MapInfo();
        foreach (MapModifierInfo m in skirmishSettings.modifiers)
        {
            globalInfo.MapToLoad.AddRange(m);
        }
        globalInfo.MapToLoad.MapSeed = skirmishSettings.MapSeed;
        Debug.Log($"globalInfo.MapToLoad.MapSeed = {globalInfo.MapToLoad.MapSeed}");
        StopAllCoroutines();
        StartCoroutine(FadeOutMap(skirmishSettings));
    }

    public void Quit() {
        Application.Quit();
    }

    IEnumerator FadeOut()
    {
        loadingscreen.gameObject.SetActive(true);
        // Alpha rises by 0.025 per frame, so the fade takes about 40 frames before it is pinned at
        // exactly 1.
        for (float i = 0; i < 1; i = i + 0.025f)
        {
            loadingscreen.alpha = i;
            yield return null;
        }
        loadingscreen.alpha = 1;
    }

    private IEnumerator FadeOutCampaign()
    {
        yield return FadeOut();
        SceneManager.LoadSceneAsync(SceneNames.WorldMap);
    }
    
    private IEnumerator FadeOutMap(SkirmishSettings skirmishSettings)
    {
        yield return FadeOut();
        // The clear request fires only once the screen is fully covered, and before the main scene
        // starts loading.
        clearWorld.Fire();
        Debug.Log($"Load scene {SceneNames.MainScene}");
        // SetupContainer adds extra bindings to the new scene's container, which carries this
        // GlobalInfo instance across to the main scene.
        sceneLoader.LoadSceneAsync(SceneNames.MainScene, LoadSceneMode.Single, SetupContainer);
    }

    private void SetupContainer(DiContainer Container)
    {
        Container.BindInstance(globalInfo);
    }
}
