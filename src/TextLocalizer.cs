/*
 * One frame after injection, sets the text of a TextMeshPro or legacy UI Text component on this
 * object to the localized string for key, then removes itself.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System;
using UniRx;
using Zenject;


public class TextLocalizer : MonoBehaviour
{
    public string key;

    [Inject] 
    void Init(Localization localization)
    {
        Observable.TimerFrame(1).Subscribe(_=>Initialize(localization));
    }

    void Initialize(Localization localization)
    {
        if(GetComponent<TextMeshProUGUI>() != null)
        {
            GetComponent<TextMeshProUGUI>().text = localization.Get(key);
        }
        else if(GetComponent<Text>() != null)
        {
            GetComponent<Text>().text = localization.Get(key);
        }
        else
        {
            Debug.LogWarning("No text for "+gameObject.name);
        }
        // Runs only once, so a later language change does not update this text.
        Destroy(this);
    }
}
