/*
 * Base component exposing its game object's meta faction, or null without meta.
 */
using UnityEngine;

[System.Serializable]
public abstract class MetaWorldObjectController : MonoBehaviour
{
	public Faction faction
	{
		get
		{
			if (gameObject != null && gameObject.Meta() != null)
			{
				return gameObject.Meta().faction;
			}

			return null;
		}
	}
}
