/*
 * Wraps raw Unity input: the shift and control keys, the left mouse button for selection, and the
 * middle mouse button for dragging, or the right one too when the RightDrag setting is on. It also
 * turns modifier buttons into a quantity multiplier.
 */
using UnityEngine;
using Zenject;

[Bind]
public class InputUtil {
	[Inject]
	private PlayerSettings settings;

	public bool shift() {
		return Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftShift);
	}

	public bool control() {
		return Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftControl);
	}

	public bool selmod() {
		return Input.GetMouseButton(0);
	}

	public bool dragmod() {
		return Input.GetMouseButton(2) || settings.RightDrag && Input.GetMouseButton(1);
	}

	/// <summary>
	/// The multipliers stack: holding both modifier buttons gives 5 * 10 = 50, and holding neither
	/// gives 1.
	/// </summary>
	public int QuantityModifier() {
		int mod = 1;
		if(Input.GetButton("Mod *5")) {
			mod *= 5;
		}
		if(Input.GetButton("Mod *10")) {
			mod *= 10;
		}
		return mod;
	}
}
