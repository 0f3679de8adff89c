/*
 * Fluent helpers that configure a UI element, each returning the same GameObject so calls can be
 * chained. Most static overloads set a value once on the first WelmeraButton, RawImage or
 * TextMeshProUGUI found on the object or its children. Overloads taking a DynamicSignal set the
 * value immediately. They then recompute it from the supplied function whenever the signal fires
 * or the component is re-enabled, and AddTo ties that subscription to the GameObject so it is
 * disposed on destroy. The text, colour and string-icon variants pass through SampleFrame(1),
 * coalescing bursts into at most one refresh per frame. The active, enabled, highlighted and
 * texture-icon variants refresh on every event.
 */
using UnityEngine;
using System;
using System.Runtime.CompilerServices;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Linq.Expressions;
using UniRx;
using UniRx.Triggers;
using Zenject;
using Signal;
using TMPro;

public static class ExtGameObjectUI
	{
    #region Generic

    /// <summary>
    /// Disables the interaction with the GameObject without changing the appearance.
    /// </summary>
    public static GameObject UIDisable(this GameObject gameObject)
    {
        // Uses GetComponent on this object only, unlike the helpers that also search children, so
        // the button must sit on the root.
        gameObject.GetComponent<WelmeraButton>().SetEnabled(false);

        return gameObject;
    }

    public static GameObject UISetIdentifier(this GameObject gameObject, string id)
    {
        gameObject.GetComponent<WelmeraButton>().Identifier = id;

        return gameObject;
    }

    public static GameObject UIAction(this GameObject gameObject, UnityAction action)
    {
        // Listeners accumulate: each call adds one more handler to onClicked.
        gameObject.GetComponent<WelmeraButton>().onClicked.AddListener(action);

        return gameObject;
    }

    public static GameObject UIColorImage(this GameObject gameObject, Color color)
    {
        // GetComponentInChildren includes the object itself and returns the first match, so with
        // several RawImages only one is tinted.
        var ri = gameObject.GetComponentInChildren<RawImage>();
        ri.color = color;

        return gameObject;
    }

    public static GameObject UIColorImage(this GameObject gameObject,DynamicSignal updateTriggerSignal, Func<Color> colorgen)
    {
        var ri = gameObject.GetComponentInChildren<RawImage>();

        // The colour is set before subscribing so the element is correct on its first frame
        // instead of waiting for a signal.
        ri.color = colorgen();

        var disp = updateTriggerSignal.AsObservable.Merge(ri.OnEnableAsObservable()).SampleFrame(1,FrameCountType.Update).Subscribe((x) =>
        {
            ri.color = colorgen();
        });

        disp.AddTo(gameObject);

        return gameObject;
    }

    public static GameObject UIColorText(this GameObject gameObject, DynamicSignal updateTriggerSignal, Func<Color> colorgen)
    {
        var text = gameObject.GetComponentInChildren<TextMeshProUGUI>();

        text.color = colorgen();

        var disp = updateTriggerSignal.AsObservable.Merge(text.OnEnableAsObservable()).SampleFrame(1, FrameCountType.Update).Subscribe((x) =>
        {
            text.color = colorgen();
        });

        disp.AddTo(gameObject);
        return gameObject;
    }

    public static GameObject UIColorText(this GameObject gameObject, Color color)
    {
        var ri = gameObject.GetComponentInChildren<TextMeshProUGUI>();
        ri.color = color;

        return gameObject;
    }

    #endregion

    public static GameObject UITooltip(this GameObject gameObject, Func<TooltipInfo> tooltipgen)
    {
        // Each call adds another TooltipShower, so calling twice leaves two on the object.
        TooltipShower ts = gameObject.AddComponentInject<TooltipShower>();

        ts.Init(tooltipgen, null);

        return gameObject;
    }

    public static GameObject UITooltip(this GameObject gameObject, string tooltipgen)
    {
        TooltipShower ts = gameObject.AddComponentInject<TooltipShower>();

        // The string is wrapped in a function that builds a fresh TooltipInfo on each call,
        // matching the generator overload.
        ts.Init(() => new TooltipInfo(tooltipgen), null);

        return gameObject;
    }

    public static GameObject UIRawImageColoring(this GameObject gameObject, bool active)
    {
        var comp = gameObject.GetComponentInChildren<WelmeraButton>();
        comp.colorRawImage = active;
        return gameObject;
    }

    public static GameObject UIActive(this GameObject gameObject, bool activefunction)
    {
        var button = gameObject.GetComponentInChildren<WelmeraButton>();
        button.SetActive(activefunction);

        return gameObject;
    }

    public static GameObject UIActive(this GameObject gameObject, DynamicSignal updateTriggerSignal, Func<bool> activefunction)
    {
        var button = gameObject.GetComponentInChildren<WelmeraButton>();
        button.SetActive(activefunction());

        // Not sampled, so several events in one frame each call activefunction again.
        var disp = button.OnEnableAsObservable().Merge(updateTriggerSignal.AsObservable).Subscribe((x) =>
        {
            button.SetActive(activefunction());
        });

        disp.AddTo(gameObject);

        return gameObject;
    }

    public static GameObject UIEnabled(this GameObject gameObject, DynamicSignal updateTriggerSignal, Func<bool> enabledfunction)
    {
        WelmeraButton button = gameObject.GetComponentInChildren<WelmeraButton>();
        button.SetButtonEnabled(enabledfunction());

        // Only this dynamic helper accepts a null signal; with null the enabled state is set once
        // and never refreshed.
        if (updateTriggerSignal != null)
        {
            var disp = button.OnEnableAsObservable().Merge(updateTriggerSignal.AsObservable).Subscribe((x) =>
            {
                button.SetButtonEnabled(enabledfunction());
            });

            disp.AddTo(gameObject);
        }
        
        return gameObject;
    }

    public static GameObject UIHighlighted(this GameObject gameObject, DynamicSignal updateTriggerSignal, Func<bool> highlightedfunction)
    {
        WelmeraButton button = gameObject.GetComponentInChildren<WelmeraButton>();
        button.SetButtonHighlighted(highlightedfunction());

        var disp = button.OnEnableAsObservable().Merge(updateTriggerSignal.AsObservable).Subscribe((x) =>
        {
            button.SetButtonHighlighted(highlightedfunction());
        });

        disp.AddTo(gameObject);

        return gameObject;
    }

    public static GameObject UIDisableBackground(this GameObject gameObject)
    {
        // Transform.Find looks for a direct child named Background; new Color() is (0,0,0,0), so
        // the image stays in place but becomes fully transparent.
        var image = gameObject.transform.Find("Background").GetComponent<Image>();

        image.color = new Color();

        return gameObject;
    }

    public static GameObject UIDisableHighlight(this GameObject gameObject)
    {
        // Deactivates the Highlight child instead of recolouring it, so its own children are
        // hidden too.
        var image = gameObject.transform.Find("Highlight").gameObject;

        image.SetActive(false);

        return gameObject;
    }

    public static GameObject UIHighlightColor(this GameObject gameObject, Color c)
    {
        return gameObject;
    }

    public static GameObject UIText(this GameObject gameObject, string newtext)
    {
        var text = gameObject.GetComponentInChildren<TextMeshProUGUI>();
        text.text = newtext;

        return gameObject;
    }

    public static GameObject UITextMargin(this GameObject gameObject, Vector4 margins)
    {
        var text = gameObject.GetComponentInChildren<TextMeshProUGUI>();
        text.margin = margins;

        return gameObject;
    }

    public static GameObject UITextWidth(this GameObject gameObject, float width)
    {
        var text = gameObject.GetComponentInChildren<TextMeshProUGUI>();

        // Unlike the other text helpers, a missing TextMeshProUGUI is skipped here.
        if (text != null)
        {
            // sizeDelta is a struct copy, so x is changed on the copy and written back; the height
            // is left as it was.
            var newwidth = text.GetComponent<RectTransform>().sizeDelta; newwidth.x = width;

            text.GetComponent<RectTransform>().sizeDelta = newwidth;
        }

        return gameObject;
    }

    public static GameObject UIText(this GameObject gameObject, DynamicSignal updateTriggerSignal, Func<string> textgen)
    {
        var text = gameObject.GetComponentInChildren<TextMeshProUGUI>();

        text.text = textgen();

        var disp = updateTriggerSignal.AsObservable.Merge(text.OnEnableAsObservable()).SampleFrame(1, FrameCountType.Update).Subscribe((x) =>
        {
            text.text = textgen();
        });

        disp.AddTo(gameObject);

        return gameObject;
    }

    public static GameObject UIIcon(this GameObject gameObject, DynamicSignal updateTriggerSignal, Func<Texture> texturegen)
    {
        var ri = gameObject.GetComponentInChildren<RawImage>();

        ri.texture = texturegen();

        var disp = ri.OnEnableAsObservable().Merge(updateTriggerSignal.AsObservable).Subscribe((x) =>
        {
            ri.texture = texturegen();
        });

        disp.AddTo(gameObject);

        return gameObject;
    }

    public static GameObject UIIcon(this GameObject gameObject, DynamicSignal updateTriggerSignal, Func<string> texturegen)
    {
        var ri = gameObject.GetComponentInChildren<RawImage>();

        // Resources.Load looks under an icons folder in Resources; a name with no matching texture
        // leaves the texture null.
        ri.texture = Resources.Load<Texture2D>("icons/" + texturegen());

        var disp = updateTriggerSignal.AsObservable.Merge(ri.OnEnableAsObservable()).SampleFrame(1, FrameCountType.Update).Subscribe((x) =>
        {
            ri.texture = Resources.Load<Texture2D>("icons/" + texturegen());
        });

        disp.AddTo(gameObject);

        return gameObject;
    }

    public static GameObject UIIcon(this GameObject gameObject,string iconname)
    {
        var ri = gameObject.GetComponentInChildren<RawImage>();

        ri.texture = Resources.Load<Texture2D>("icons/" + iconname);


        return gameObject;
    }

    public static GameObject UIIconSize(this GameObject gameObject, float factor)
    {
        var ri = gameObject.GetComponentInChildren<RawImage>().gameObject;

        var rt = ri.GetComponent<RectTransform>();

        // Scales the current size, so calls compound: 64x64 with factor 1.5 becomes 96x96, and a
        // second call gives 144x144.
        rt.sizeDelta *= factor;


        return gameObject;
    }

    public static GameObject UIIcon(this GameObject gameObject, Texture icon)
    {
        var ri = gameObject.GetComponentInChildren<RawImage>();

        ri.texture = icon;

        return gameObject;
    }

    public static GameObject UIOverrideHeight(this GameObject gameObject, float height)
    {
        // The fitter is removed first so it stops driving the size; Destroy only takes effect at
        // the end of the frame, and the width is then fixed at 280.
        gameObject.SafeRemoveComponent<ContentSizeFitter>();

        gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(280, height);

        return gameObject;
    }
}
