/*
 * Destroys the popup on Cancel, or on a left click that lands outside any UI object.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public class WelmeraPopup : MonoBehaviour
	{
	public float destroyTime = 0.25f;

	public void Close()
		{
		Destroy(gameObject);
		}

	public void Update()
		{
		if (Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject())
			{
			Close();
			}
		if (Input.GetButtonDown("Cancel"))
			{
			Close();
			}
		}
	}
