using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;
/// <summary>
/// Opens URL when the WelmeraButton on the same object is clicked, recording the click as a
/// store-opened analytics event.
/// </summary>
public class WebLinkOpener : MonoBehaviour
	{
	public string URL;

	void Start()
		{
		// An WelmeraButton is required on this object; without one, Start throws.
		WelmeraButton b = GetComponent<WelmeraButton>();
		b.onClicked.AddListener(()=>Open());
		}

	void Open()
		{
		Debug.Log("Opening URL: " + URL);

		StoreType store = StoreType.Soft;
		var analyticsParams = new Dictionary<string, object>();
		analyticsParams.Add("Link", URL);
		AnalyticsEvent.StoreOpened(store, analyticsParams);

		Application.OpenURL(URL);
		}
	}
