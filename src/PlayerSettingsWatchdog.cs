/*
 * Pushes every PlayerSettings value to the scene each time GameSettingsChanged fires. It sets
 * post-processing, fog, cloud light cookie, FPS counter, canvas scale, shadows, music volume and
 * language. Each change reapplies all settings rather than the one that changed. Scene objects are
 * found on every call, and a missing optional service or object just skips its part.
 */
using UnityEngine;
using UniRx;
using Zenject;
using VolumetricFogAndMist;
using UnityEngine.PostProcessing;
using UnityEngine.UI;

[Bind(Bind.From.New, Bind.As.Single)]
public class PlayerSettingsWatchdog
{
    [Inject]
    PlayerSettings s;

    [Inject]
    Localization localization;

    [Inject]
    GameObjectManager gameObjectManager;

    /// <summary>
    /// Optional injections may be null, so every use below is guarded.
    /// </summary>
    [InjectOptional]
    Canvas canvas;

    [InjectOptional]
    FPSDisplay fpsDisplay;

    [InjectOptional]
    MusicPlayer musicPlayer;

    [InjectOptional]
    DayNight dayNight;

    [InjectOptional]
    CameraController cameraController;

    [Inject]
    void Init(Signal.GameSettingsChanged gameSettingsChanged)
    {
        gameSettingsChanged.AsObservable.SubscribeVoid(ApplyAll);
    }

    public void ApplyAll()
    {
        ApplyPostProcessing();

        musicPlayer?.SetVolume(s.Music.value);

        ApplyFog();
        ApplyLight();

        fpsDisplay?.gameObject.SetActive(s.FPS);

        ApplyUIScale();
        ApplyShadows();

        localization.ApplyLanguage(s);
    }

    void ApplyFog()
    {
        var vf = Object.FindObjectOfType<VolumetricFog>();
        if (vf)
        {
            vf.SetEnabled(s.Fog);
        }
    }

    void ApplyUIScale()
    {
        if (canvas != null)
        {
            var prefRes = canvas.GetComponent<CanvasScaler>().referenceResolution;
            // The reference width is 14400 / value: 10 gives 1440, 12 gives 1200, which enlarges
            // the UI, and 5 gives 2880; only x changes.
            prefRes.x = 10f / s.UIScale.value * 1440f;
            canvas.GetComponent<CanvasScaler>().referenceResolution = prefRes;
        }
    }

    void ApplyLight()
    {
        Light l = dayNight?.gameObject?.GetComponent<Light>();

        if (l)
        {
            // The cookie size is 65 when clouds are on and 0 when they are off.
            l.cookieSize = s.Clouds ? 65 : 0;
        }
    }

    void ApplyPostProcessing()
    {
        var ppb = Object.FindObjectOfType<PostProcessingBehaviour>();

        if (ppb)
        {
            ApplyAntiAliasing(ppb);
            ApplyAO(ppb);
            ApplyBrightness(ppb);
            ppb.profile.bloom.enabled = s.Bloom;

            // Depth of field is passed to the camera controller only when a
            // PostProcessingBehaviour exists in the scene.
            if (cameraController != null)
            {
                cameraController.depthOfFieldEnabled = s.DepthOfField;
            }
        }

        // Bevel is applied whether or not post-processing was found.
        var bsc = Object.FindObjectOfType<BevelShaderController>();

        if (bsc)
        {
            bsc.SetEnabled(s.Bevel);
        }

    }

    void ApplyBrightness(PostProcessingBehaviour ppb)
    {
        // The settings are read into a local, changed and assigned back, and that assignment is
        // what updates the profile; e.g. Brightness -5 gives exposure -0.5.
        var settings = ppb.profile.colorGrading.settings;
        settings.basic.postExposure = 0.1f * s.Brightness.value;
        ppb.profile.colorGrading.settings = settings;
    }

    void ApplyAO(PostProcessingBehaviour ppb)
    {
        switch (s.AO.value)
        {
            // Medium uses downsampled AO at intensity 1.7, High uses full resolution at 1.4;
            // because Set clamps to 0..2, no other value reaches this switch.
            case 0:
                ppb.profile.ambientOcclusion.enabled = false;
                break;
            case 1:
                ppb.profile.ambientOcclusion.enabled = true;
                var x = ppb.profile.ambientOcclusion.settings;
                x.downsampling = true;
                x.intensity = 1.7f;
                x.sampleCount = AmbientOcclusionModel.SampleCount.Medium;
                ppb.profile.ambientOcclusion.settings = x;
                break;
            case 2:
                ppb.profile.ambientOcclusion.enabled = true;
                var y = ppb.profile.ambientOcclusion.settings;
                y.downsampling = false;
                y.intensity = 1.4f;
                y.sampleCount = AmbientOcclusionModel.SampleCount.High;
                ppb.profile.ambientOcclusion.settings = y;
                break;
        }
    }

    /// <summary>
    /// TAA and FXAA only change the method in the profile's settings, written back the same way as
    /// colour grading.
    /// </summary>
    void ApplyAntiAliasing(PostProcessingBehaviour ppb)
    {
        int aa = s.Antialiasing.value;
        switch (aa)
        {
            case 0:
                ppb.profile.antialiasing.enabled = false;
                break;
            case 1:
                ppb.profile.antialiasing.enabled = true;
                var fxaax = ppb.profile.antialiasing.settings;
                fxaax.method = AntialiasingModel.Method.Fxaa;
                ppb.profile.antialiasing.settings = fxaax;
                break;
            case 2:
                ppb.profile.antialiasing.enabled = true;
                var taax = ppb.profile.antialiasing.settings;
                taax.method = AntialiasingModel.Method.Taa;
                ppb.profile.antialiasing.settings = taax;
                break;
        }
    }

    void ApplyShadows()
    {
        foreach (Light ligth in gameObjectManager.GetComponentsInChildren<Light>())
        {
            // Shadows 2 maps to soft, 1 to hard and anything else to none, for every Light under
            // the game object manager.
            ligth.shadows = s.Shadows.value == 2 ? LightShadows.Soft : s.Shadows.value == 1 ? LightShadows.Hard : LightShadows.None;
        }
    }
}
