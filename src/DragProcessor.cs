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
	/// Static, so the start position is shared by every instance.
	/// </summary>
	public static Vector3 startdragpos;
	public bool cameradraggingInProgress;

	internal bool IsSelecting(Vector3 cursorpos) {
		// Counts as a selection only once the cursor has moved more than one unit (squared
		// distance above 1).
		return mode == EDragMode.DRAG_SELECT && (startdragpos - cursorpos).sqrMagnitude > 1;
	}
}
