/*
 * Shows a panel for each message arriving on the EventHappened or TutorialMessage signals. Add
 * creates the prefab as a child, optionally applies the icon, initializes the panel and plays a
 * jingle when asked. Clear removes every child panel.
 */
using System.Linq;
using Zenject;
using UniRx;
using UnityEngine;
using System;

[Bind(Bind.From.ComponentInHierarchy, Bind.As.Single, true, null, null, Bind.SceneAll)]
public class MessageSystem : MonoBehaviour {
	public GameObject prefab;

	[Inject]
	private Zenject.DiContainer DiContainer;
	[Inject]
	private Signal.SoundEvent soundEvent;
	[Inject]
	private Signal.EventHappened eventHappened;
	[Inject]
	private Signal.TutorialMessage tutorialMessage;

	void Start() {
		this.eventHappened.AsObservable.Subscribe((MessageInfo m)=>Add(m)).AddTo(this);
		tutorialMessage.AsObservable.Subscribe((MessageInfo m) => Add(m)).AddTo(this);
	}

	public void Add(MessageInfo m) {
		// Created through the DI container so the new panel's injected fields are filled in.
		GameObject o = DiContainer.InstantiatePrefab(prefab, gameObject.transform);
		if(m.icon != null) {
			o.UIIcon(m.icon);
		}
		// Passes on only the text, tile and autodestroy flag; the jingle is handled here and the
		// icon was applied above.
		o.GetComponent<MessagePanelController>().Init(m.text, m.place, m.autodestroy);
		FitterRemover.Setup(gameObject);

		if(m.jingle) {
			soundEvent.Fire("JingleMessage", null);
		}
	}

	public void Clear() {
		gameObject.ClearChildren();
	}
}
