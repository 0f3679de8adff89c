/*
 * Finds the loaded WelmeraButton whose Identifier equals an id and sets its enabled or highlighted
 * state. When no button matches, nothing changes.
 */
using ModestTree.Util;
using UnityEngine;
using System.Linq;

/// <summary>
/// Looks up buttons by their Identifier across every loaded WelmeraButton.
/// </summary>
[Bind(Bind.From.New, Bind.As.Single, scene: Bind.SceneAll)]
public class WelmeraButtonLockerHighlighter
	{
	public void SetButtonEnabled(string id, bool enabled)
		{
		// SingleOrDefault throws if two loaded buttons share the same id.
		WelmeraButton button = Object.FindObjectsOfType<WelmeraButton>().SingleOrDefault(b => b.Identifier == id);
		if (button != null)
			{
			button.SetButtonEnabled(enabled);
			}
		}
	public void SetButtonHighlighted(string id, bool highlighted)
		{
		if (id == null)
			{
			return;
			}
		// The scan covers every loaded WelmeraButton on each call.
		WelmeraButton button = Object.FindObjectsOfType<WelmeraButton>().SingleOrDefault(b => b.Identifier == id);
		if (button != null)
			{
			button.SetButtonHighlighted(highlighted);
			}
		}
	}
