/*
 * Builds a cargo panel pinned to the bottom-left of the parent with one icon button per cargo
 * type, labelled with how many times that type occurs in the global cargo. Calling Initialise
 * again destroys the old panel before building a new one.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

public class WorldMapCargoPanel : MonoBehaviour
{
	GameObject currentPanel;

	[Inject] GlobalInfo globalInfo;
	[Inject] UIRepo uiRepo;

	public WorldMapCargoPanel()
	{
	}

	public void Initialise()
	{
		if (currentPanel != null)
		{
			Destroy(currentPanel);
		}
		currentPanel = Instantiate(Resources.Load("ui/InfoBasePanel"), gameObject.transform.parent) as GameObject;
		currentPanel.name = "Cargo panel";

		RectTransform rt = currentPanel.GetComponent<RectTransform>();
		// Zero anchors, pivot and position pin the panel's corner to the bottom-left of its
		// parent.
		rt.anchorMin = Vector2.zero;
		rt.anchorMax = Vector2.zero;
		rt.pivot = Vector2.zero;
		rt.position = Vector3.zero;

		uiRepo.Title(currentPanel).UIText("Cargo");


		IEnumerable<ObjectType> cargo = globalInfo.GetCargo();
		// Counts each distinct type, so cargo [Wood, Wood, Stone] gives {Wood: 2, Stone: 1}. Each
		// distinct type rescans the whole sequence.
		var cargo_amount = cargo.Distinct().ToDictionary(t => t, t => cargo.Where(x => x == t).Count());
		Debug.Log("cargo_amount.Count() = " + cargo_amount.Count());

		GameObject icl = uiRepo.IconGridContainer(currentPanel, 3);

		foreach (var item in cargo_amount)
		{
			uiRepo.ButtonObjectType(icl, item.Key).UIText(item.Value.ToString());
		}

		currentPanel.AddComponent<FitterRemover>();
	}
}
