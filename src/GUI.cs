/*
 * Two layout helpers. FitterRemover, added through Setup, lets a ContentSizeFitter size the object
 * for two frames, then removes the fitter while keeping that size, and destroys itself.
 * ImageFiller scales a RectTransform uniformly so it covers the screen, on Start and each time it
 * is enabled.
 */
using UnityEngine;
using System.Collections;

public class FitterRemover : MonoBehaviour
	{
	void Start()
		{
		StartCoroutine("Remove");
		}

	IEnumerator Remove()
		{
		// Waiting two frames gives layout time to run before the fitted size is read.
		yield return null;
		yield return null;
		RectTransform rect = gameObject.GetComponent<RectTransform>();
		Vector2 size = rect.sizeDelta;
		gameObject.SafeRemoveComponent<UnityEngine.UI.ContentSizeFitter>();
		// Writing back the size captured before removal fixes the object at its fitted value.
		rect.sizeDelta = size;
		Destroy(this);
		}

	internal static void Setup(GameObject gameObject)
		{
		if (gameObject.GetComponent<UnityEngine.UI.ContentSizeFitter>() == null)
			{
			var fitter = gameObject.AddComponent<UnityEngine.UI.ContentSizeFitter>();
			fitter.horizontalFit = UnityEngine.UI.ContentSizeFitter.FitMode.PreferredSize;
			fitter.verticalFit = UnityEngine.UI.ContentSizeFitter.FitMode.PreferredSize;
			}
		gameObject.AddComponent<FitterRemover>();	
		}
	}


public class ImageFiller : MonoBehaviour
	{
	void OnEnable()
		{
		Start();
		}

	void Start()
		{
		RectTransform rect = GetComponent<RectTransform>();
		float newScale = 1.0f;

		Canvas canvas = FindObjectOfType<Canvas>();
		if (canvas != null)
			{
			if (rect.sizeDelta.x * canvas.scaleFactor < Screen.width)
				{
				newScale = (Screen.width/(rect.sizeDelta.x * canvas.scaleFactor));
				}

			// When both axes are short, the larger of the two ratios is kept. For example,
			// a 1000-wide rect on a 1920 screen at scale factor 1 gives 1.92.
			if (rect.sizeDelta.y * canvas.scaleFactor < Screen.height)
				{
				newScale = Mathf.Max(newScale, Screen.height/(rect.sizeDelta.y * canvas.scaleFactor));
				}
			}
		else
			{
			Debug.LogError("No canvas");
			}


		// Once the rect covers the screen on both axes, newScale stays 1 and the size is left
		// unchanged.
		rect.sizeDelta = rect.sizeDelta * newScale;
		}
	}
