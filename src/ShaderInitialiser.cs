/*
 * Copies the map's ambient occlusion and bloom values into the camera's post-processing profile
 * when the injector calls Start. The settings are read into locals, changed and then assigned
 * back. The inner bloom block is written into the outer bloom settings before those are written to
 * the profile, and the profile is then assigned back to the behaviour.
 */
using UnityEngine.PostProcessing;
using Zenject;

[Bind(Bind.From.New, Bind.As.Single, false, null, null, Bind.SceneMain)]
public class ShaderInitialiser
{
    /// <summary>
    /// Zenject calls this injected method after construction and supplies both arguments.
    /// </summary>
    [Inject]
    private void Start(CameraController cameraController, MapInfo mapInfo)
    {
        var postProcessingBehaviour = cameraController.GetComponent<PostProcessingBehaviour>();
        var shaderInfo = mapInfo.CI<ShaderInfo>();
        // Nothing changes if the camera has no PostProcessingBehaviour or the map has no
        // ShaderInfo component.
        if (postProcessingBehaviour != null && shaderInfo != null)
        {
            var profile = postProcessingBehaviour.profile;
            var aoSettings = profile.ambientOcclusion.settings;
            aoSettings.radius = shaderInfo.AmbientOcclusionRadius;
            aoSettings.intensity = shaderInfo.AmbientOcclusionIntensity;
            profile.ambientOcclusion.settings = aoSettings;

            var bloomSettings = profile.bloom.settings;
            var innerBloomSettings = bloomSettings.bloom;
            innerBloomSettings.intensity = shaderInfo.BloomIntensity;
            innerBloomSettings.radius = shaderInfo.BloomRadius;
            innerBloomSettings.threshold = shaderInfo.BloomThreshold;
            bloomSettings.bloom = innerBloomSettings;
            profile.bloom.settings = bloomSettings;
            postProcessingBehaviour.profile = profile;
        }
    }
}
