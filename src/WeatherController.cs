/*
 * Turns the rain value into colour grading, rain sound, rain particles and lightning. When rain
 * changes, exposure, saturation, temperature and contrast are re-derived, and the audio volume and
 * particle intensity are set. While rain is steady and above zero, exposure eases toward a darker
 * target each frame. Above 0.9, random lightning flashes fire a "Thunder" sound event.
 */
using UnityEngine.PostProcessing;
using UnityEngine;
using Zenject;
using Signal;

[Bind(Bind.From.ComponentInHierarchy, Bind.As.Single, true, null, null, Bind.SceneAll)]
public class WeatherController : MonoBehaviour
{
    [Range(0f, 1f)]
    public float rain;
    /// <summary>
    /// Rain never equals -1, so the first Update always applies the settings.
    /// </summary>
    private float prain = -1;
    public float lightningExposure = 3;
    private PostProcessingBehaviour ppb;
    public AudioSource rainAudioSource;
    [Inject] private readonly RainParticleEffect particleEffect;
    [Inject] private readonly ShaderInfo shaderInfo;
    [Inject] private readonly PlayerSettings settings;
    [Inject] private readonly SoundEvent soundEvent;

    void Start()
    {
        ppb = FindObjectOfType<PostProcessingBehaviour>();
    }

    // Update is called once per frame
    void Update()
    {

        if (rain != prain)
        {
            var colsettings = ppb.profile.colorGrading.settings;
            colsettings.basic.postExposure = Mathf.Lerp(0, -1, rain);
            colsettings.basic.saturation = Mathf.Lerp(1, 0.5f, rain);
            colsettings.basic.temperature = Mathf.Lerp(0, -8, rain);
            colsettings.basic.contrast =  Mathf.Lerp(1, 0.75f, rain);
            ppb.profile.colorGrading.settings = colsettings;
            // Volume is zero until rain reaches 1/3, where Lerp(-0.5,1,r) crosses 0. It is then
            // scaled by a tenth of the ambience setting.
            rainAudioSource.volume = Mathf.Clamp01(Mathf.Lerp(-0.5f, 1, rain)) * (0.1f * settings.Ambience.value);
            // Particles start at rain 0.75 / 1.75, about 0.43, and reach full intensity at rain 1.
            particleEffect.SetIntensity(Mathf.Clamp01(Mathf.Lerp(-0.75f, 1, rain)));
            prain = rain;
        }
        else if (rain > 0)
        {
            var newexposure = Mathf.Lerp(0, -2, rain);
            // The chance per frame is deltaTime / RainTimeBetweenLightning, which averages one
            // flash per that many seconds.
            if (rain > 0.90f && UnityEngine.Random.value < Time.deltaTime / shaderInfo.RainTimeBetweenLightning)
            {
                newexposure = lightningExposure;
                soundEvent.Fire("Thunder", null);
            }

            var colsettings = ppb.profile.colorGrading.settings;
            // Exposure moves halfway to the target each frame, so a flash fades back toward -2 *
            // rain within a few frames.
            colsettings.basic.postExposure = Mathf.Lerp(colsettings.basic.postExposure, newexposure, 0.5f);
            ppb.profile.colorGrading.settings = colsettings;
        }
    }
}
