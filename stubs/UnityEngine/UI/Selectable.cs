// Stand-in for the Unity engine's UI controls (UnityEngine.UI: Selectable, Button, InputField): values kept, events invoked.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        /// <summary>interactable, and every CanvasGroup from here up the parents is interactable.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var g = t.gameObject.GetComponent<CanvasGroup>();
                if (g != null && g.enabled && !g.interactable) return false;
            }
            return true;
        }
    }

    /// <summary>A left pointer click (UIHost.Click) invokes onClick when the button is active and interactable.</summary>
    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick ??= new ButtonClickedEvent(); set => m_OnClick = value; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class InputField : Selectable
    {
        [SerializeField] string m_Text = "";
        public string text { get => m_Text; set => m_Text = value ?? ""; }
    }
}
