// Stand-in for the Unity engine (UnityEngine.Canvas, CanvasGroup): property bags; nothing is drawn.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        [SerializeField] float m_ScaleFactor = 1f;
        public float scaleFactor { get => m_ScaleFactor; set => m_ScaleFactor = value; }
    }

    /// <summary>alpha is clamped to [0, 1]. blocksRaycasts false lets the host's clicks pass through (UIHost).</summary>
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] bool m_BlocksRaycasts = true;
        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }
    }
}
