// Stand-in for the Post Processing Stack v1 (UnityEngine.PostProcessing): profile models and value-type settings kept; no effect is rendered.
using System;

namespace UnityEngine.PostProcessing
{
    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }

    public class PostProcessingProfile : ScriptableObject
    {
        public AmbientOcclusionModel ambientOcclusion = new AmbientOcclusionModel();
        public AntialiasingModel antialiasing = new AntialiasingModel();
        public BloomModel bloom = new BloomModel();
        public ColorGradingModel colorGrading = new ColorGradingModel();
        public DepthOfFieldModel depthOfField = new DepthOfFieldModel();
    }

    [Serializable]
    public abstract class PostProcessingModel
    {
        [SerializeField] bool m_Enabled;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
    }

    /// <summary>Settings are structs: read a copy, change it, assign it back.</summary>
    [Serializable]
    public abstract class PostProcessingModel<TSettings> : PostProcessingModel where TSettings : struct
    {
        /// <summary>
        /// Starts as the all-zero struct, apart from the saturation and contrast set by
        /// ColorGradingModel's constructor. The Post Processing Stack v1 models instead start from
        /// each Settings.defaultSettings.
        /// </summary>
        [SerializeField] protected TSettings m_Settings;
        public TSettings settings { get => m_Settings; set => m_Settings = value; }
    }

    [Serializable]
    public class AmbientOcclusionModel : PostProcessingModel<AmbientOcclusionModel.Settings>
    {
        public enum SampleCount { Lowest, Low, Medium, High }
        [Serializable] public struct Settings { public float intensity; public float radius; public SampleCount sampleCount; public bool downsampling; }
    }

    [Serializable]
    public class AntialiasingModel : PostProcessingModel<AntialiasingModel.Settings>
    {
        public enum Method { Fxaa, Taa }
        [Serializable] public struct Settings { public Method method; }
    }

    [Serializable]
    public class BloomModel : PostProcessingModel<BloomModel.Settings>
    {
        [Serializable] public struct BloomSettings { public float intensity; public float threshold; public float radius; }
        [Serializable] public struct Settings { public BloomSettings bloom; }
    }

    [Serializable]
    public class ColorGradingModel : PostProcessingModel<ColorGradingModel.Settings>
    {
        [Serializable] public struct BasicSettings { public float postExposure; public float temperature; public float saturation; public float contrast; }
        [Serializable] public struct Settings { public BasicSettings basic; }
        /// <summary>Starts neutral: saturation and contrast 1.</summary>
        public ColorGradingModel() { m_Settings.basic.saturation = 1f; m_Settings.basic.contrast = 1f; }
    }

    [Serializable]
    public class DepthOfFieldModel : PostProcessingModel<DepthOfFieldModel.Settings>
    {
        [Serializable] public struct Settings { public float focusDistance; }
    }
}
