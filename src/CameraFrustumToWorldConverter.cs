/*
 * Projects the mouse and the screen centre onto a flat plane at height 0.1 to get world positions
 * and the hovered tile. It also picks the object under the mouse by a physics raycast. Both
 * methods take ref arguments and leave a value unchanged when there is nothing new to report.
 */
using System;
using UnityEngine;
using Zenject;

[Bind]
public class CameraFrustumToWorldConverter {
	private readonly Plane plane = new Plane(UnityEngine.Vector3.up, UnityEngine.Vector3.up * 0.1f);

	[Inject]
	private UnityEngine.Camera camera = null;

	[Inject]
	private TileManager tileManager = null;

	[Inject]
	private InputManager inputManager = null;

	private const float CursorAdaptRate = 0.5f;

	public void ConvertMouseToPlaneposition(ref Vector3 cursorpos, ref Vector3 screencenterposition, ref Tile hovertile) {
		Ray r = camera.ScreenPointToRay(Input.mousePosition);
		float d;
		Plane p = plane;
		if(p.Raycast(r, out d)) {
			// Moves the cursor halfway toward the hit on each call, which smooths it. For example,
			// old x=0 and hit x=4 give x=2. When the ray misses the plane, cursorpos keeps its old
			// value.
			cursorpos = Vector3.Lerp(cursorpos, r.GetPoint(d), CursorAdaptRate);
		}

		Ray r2 = camera.ScreenPointToRay(new Vector3(Screen.width / 2, Screen.height / 2, 0));
		if(plane.Raycast(r2, out d)) {
			screencenterposition = r2.GetPoint(d);
		}

		// Any exception from tileManager.Get is swallowed, so hovertile keeps its previous value.
		try {
			hovertile = tileManager.Get(cursorpos.x, cursorpos.z);
		} catch(Exception) {
		}
	}

	public void CheckForHitObjects(int clickcount, ref GameObject hoverobject) {
		// While an input action is in progress, nothing counts as hovered.
		if(inputManager.currentAction == null) {
			Ray r = camera.ScreenPointToRay(Input.mousePosition);
			RaycastHit[] hits = Physics.RaycastAll(r, 100);
			if(hits.Length > 0) {
				// clickcount cycles through stacked hits: with 3 hits and clickcount 4, hits[1] is
				// chosen.
				hoverobject = hits[clickcount % hits.Length].collider.gameObject;
			} else {
				hoverobject = null;
			}
		} else {
			hoverobject = null;
		}
	}
}
