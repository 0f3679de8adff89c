// Stand-in for the Unity engine's UI layout and canvas helpers (UnityEngine.UI: ContentSizeFitter, CanvasScaler, GraphicRaycaster): values kept, no layout pass.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        [SerializeField] FitMode m_HorizontalFit;
        [SerializeField] FitMode m_VerticalFit;
        public FitMode horizontalFit { get => m_HorizontalFit; set => m_HorizontalFit = value; }
        public FitMode verticalFit { get => m_VerticalFit; set => m_VerticalFit = value; }
    }

    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] Vector2 m_ReferenceResolution = new Vector2(800, 600);
        public Vector2 referenceResolution { get => m_ReferenceResolution; set => m_ReferenceResolution = value; }
    }

    /// <summary>Disabling it makes its UI unreachable for the host's clicks (UIHost).</summary>
    public class GraphicRaycaster : UIBehaviour { }
}
