// Stand-in for the Unity engine's immediate-mode GUI (UnityEngine.GUI, GUIStyle, GUIStyleState, ScaleMode): draws nothing.
using System;

namespace UnityEngine
{
    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

    public static class GUI
    {
        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void DrawTexture(Rect position, Texture image) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect,
            Color color, float borderWidth, float borderRadius) { }
    }

    [Serializable]
    public class GUIStyle
    {
        [SerializeField] int m_FontSize;
        [SerializeField] GUIStyleState m_Normal = new GUIStyleState();
        public GUIStyle() { }
        /// <summary>Copies other (a null other gives a default style).</summary>
        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            m_FontSize = other.m_FontSize;
            // Only the font size and the normal text colour are copied, whereas Unity's copy
            // constructor copies every setting of the style.
            m_Normal = new GUIStyleState { textColor = other.normal.textColor };
        }
        public int fontSize { get => m_FontSize; set => m_FontSize = value; }
        public GUIStyleState normal { get => m_Normal ??= new GUIStyleState(); set => m_Normal = value; }
    }

    [Serializable]
    public class GUIStyleState
    {
        [SerializeField] Color m_TextColor = Color.black;
        public Color textColor { get => m_TextColor; set => m_TextColor = value; }
    }
}
