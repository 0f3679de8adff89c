/*
 * Flips the link overlay's on/off flag from a button, requests a redraw of the arrows and shows
 * the flag as the button's highlight. Awake sets the initial highlight.
 */
using UnityEngine;
using Zenject;

[Bind(Bind.From.ComponentInHierarchy, Bind.As.Single, scene: Bind.SceneMain)]
public class LinkOverlayToggler : MonoBehaviour {
    public bool Active = false;

    [Inject] Signal.ArrowUpdateRequest arrowUpdateRequest;

    void Awake() {
        UpdateButton();
    }

    public void Toggle() {
        Active = !Active;
        arrowUpdateRequest.Fire();
        UpdateButton();
    }

    private void UpdateButton() {
        var btn = GetComponent<WelmeraButton>();
        btn?.SetButtonHighlighted(Active);
    }

}
