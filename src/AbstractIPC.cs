/*
 * Base class for the panel components below: subclasses implement Initialize and UpdateUI.
 * AddFollowButton adds a target-icon button that makes the injected camera target follow
 * objectToFollow when it is clicked.
 */
using UnityEngine;
using Zenject;

public abstract class AbstractIPC : MonoBehaviour
	{

	[Inject] CameraTarget cameraTarget;
	public GameObject objectToFollow;

	public abstract void UpdateUI();
	public abstract void Initialize(object o);

	void Follow()
		{
		cameraTarget.Follow(objectToFollow);
		}

	public void AddFollowButton (GameObject gameObject)
		{
		GameObject g = Instantiate(Resources.Load<GameObject>("ui/CloseButton"), gameObject.transform);
		g.GetComponentInChildren<UnityEngine.UI.RawImage>().texture = Resources.Load<Texture2D>("icons/Target");
		g.GetComponent<WelmeraButton>().onClicked.AddListener(() => Follow());
		}
	}
