/*
 * Drives one message panel. Init injects dependencies, stores the tile, fills the text through the
 * icon parser, and, with autodestroy set, schedules Close after 30 seconds. A left click moves the
 * camera target to the tile; a right click closes the panel when destroyOnClick is set. Close
 * fades the panel out through Util.FadeOut.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

public class MessagePanelController : MonoBehaviour, IPointerDownHandler {
	private const int TimeToAutoDestroy = 30;
	public bool destroyOnClick = true;
	Tile place;

	[Inject]
	private CameraTarget cameraTarget;

	[Inject]
	private IconParser iconParser;

	public void Init(string message, Tile _place, bool _autodestroy) {
		// Injection happens before Parse, which needs iconParser set.
		ExtInjection.Inject(this);
		place = _place;
		gameObject.GetComponentInChildren<TextMeshProUGUI>().text = iconParser.Parse(message);
		if(_autodestroy) {
			// AddTo ties the timer to this panel, so the subscription ends if the panel is
			// destroyed first.
			Observable.Timer(TimeSpan.FromSeconds(TimeToAutoDestroy)).SubscribeVoid(() => Close()).AddTo(this);
		}
	}

	public virtual void OnPointerDown(PointerEventData eventData) {
		if(eventData.button == PointerEventData.InputButton.Left && place != null) {
			cameraTarget.Set(place.x, place.y);
		}
		if(eventData.button == PointerEventData.InputButton.Right && destroyOnClick) {
			Close();
		}
	}

	public void Close() {
		// Stops any running fade first, so a second Close does not run two fades at once.
		StopAllCoroutines();
		StartCoroutine(FadeOut());
	}

	private IEnumerator FadeOut() {
		yield return Util.FadeOut(gameObject);
	}
}
