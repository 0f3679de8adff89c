/*
 * Runs once per update as a small state machine. In NONE, holding the drag button starts a camera
 * drag and holding the select button starts a selection; either way the cursor position is stored
 * as the start. Releasing the button goes back to NONE. The drag check comes first, so it wins
 * when both buttons are held. hoverRect is refreshed on every call from the selection or the
 * hovered tile.
 */
using UnityEngine;
using Zenject;

[Bind]
public class DragProcessor {
    private const float MinimumDragDistance = .25f;

	[Inject]
	private CameraController cameraController = null;

	[Inject]
	private CameraFrustumToWorldConverter frustumToWorldConverter = null;

	[Inject]
	private InputUtil inputUtil = null;

	[Inject]
	private MouseController mouseController = null;

	public enum EDragMode {
		NONE,
		DRAG_CAMERA,
		DRAG_SELECT
	}

	public EDragMode mode = EDragMode.NONE;
	/// <summary>
	/// Static, so the start point is shared by every DragProcessor instance.
	/// </summary>
	public static Vector3 startdragpos;
	public bool cameradraggingInProgress;

	/// <summary>
	/// Drags the camera while the drag button is held, or spans a selection while the select
	/// button is held, and keeps hoverRect in tile units, half-open on its max edges.
	/// </summary>
	internal void Process(ref Vector3 cursorpos, ref Rect hoverRect, ref Tile hovertile) {
		if (mode == EDragMode.NONE) {
			if (inputUtil.dragmod()) {
				mode = EDragMode.DRAG_CAMERA;
				startdragpos = cursorpos;
			} else if (inputUtil.selmod()) {
				mode = EDragMode.DRAG_SELECT;
				startdragpos = cursorpos;
			}
		}

		if (mode == EDragMode.DRAG_CAMERA) {
			if (!inputUtil.dragmod()) {
				mode = EDragMode.NONE;
				cameradraggingInProgress = false;
			} else if (cameradraggingInProgress || (startdragpos - cursorpos).magnitude > MinimumDragDistance) {
				cameradraggingInProgress = true;
				cameraController.Drag(startdragpos - cursorpos);
			}
		} else if (mode == EDragMode.DRAG_SELECT && !inputUtil.selmod()) {
			mode = EDragMode.NONE;
		}

		if (mode == EDragMode.DRAG_SELECT) {
			// For example, start x=2.4 and cursor x=5.6 round to x0=2 and x1=6, and MinMaxRect
			// makes the range 2 to 7, five tiles wide.
			int x0 = Mathf.RoundToInt(Mathf.Min(startdragpos.x, cursorpos.x));
			int x1 = Mathf.RoundToInt(Mathf.Max(startdragpos.x, cursorpos.x));
			int y0 = Mathf.RoundToInt(Mathf.Min(startdragpos.z, cursorpos.z));
			int y1 = Mathf.RoundToInt(Mathf.Max(startdragpos.z, cursorpos.z));
			hoverRect = Rect.MinMaxRect(x0, y0, x1 + 1, y1 + 1);
		} else if (hovertile != null) {
			hoverRect = new Rect(hovertile.x, hovertile.y, 1, 1);
		}
	}

	internal bool IsSelecting(Vector3 cursorpos) {
		// The squared length is greater than 1 exactly when the cursor is more than one unit from
		// the drag start.
		return mode == EDragMode.DRAG_SELECT && (startdragpos - cursorpos).sqrMagnitude > 1;
	}
}
