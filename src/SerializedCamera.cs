/*
 * Saves and restores the camera position, its target's position, and its rotation and height
 * targets.
 */
using System.Collections;
using UnityEngine;
using Zenject;

[System.Serializable]
public class SerializedCamera
{
	[Inject] CameraController camera;
	[Inject] CameraTarget cameraTarget;

	public Vector3 cameraPos;
	public Vector3 cameraTargetPos;
	public float rotationtarget;
	public float heighttarget;

	public SerializedCamera Serialize()
	{
		// When no camera is injected, nothing is captured and the fields keep their values.
		if (camera != null)
		{
			cameraPos = camera.position;
			rotationtarget = camera.rotationtarget;
			heighttarget = camera.heighttarget;
			cameraTargetPos = cameraTarget.position;
		}
		return this;
	}


	public IEnumerator Deserialize()
	{
		// Injects itself first, because an instance read from JSON has no camera references.
		this.Inject();
		Debug.Log("cameraPos = " + cameraPos);
		Debug.Log("cameraTargetPos = " + cameraTargetPos);
		camera.position = cameraPos;
		cameraTarget.position = cameraTargetPos;
		camera.rotationtarget = rotationtarget;
		camera.heighttarget = heighttarget;
		yield return null;
	}



}
