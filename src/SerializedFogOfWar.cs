/*
 * Saves the fog-of-war revealed flags as a bool array and restores them only when a fog controller
 * is present.
 */
using System.Collections;
using UnityEngine;
using Zenject;

[System.Serializable]
public class SerializedFogOfWar
{
	public bool[] revealed;

	[InjectOptional] FogOfWarController fogOfWarController;

	public SerializedFogOfWar Serialize()
	{
		revealed = fogOfWarController?.revealed;
		return this;
	}

	public IEnumerator Deserialize()
	{
		if (fogOfWarController != null)
		{
			// All fog is reset before the saved flags are applied.
			fogOfWarController.ResetAll();
			fogOfWarController.FromArray(revealed);
		}
		yield return null;
	}
}
