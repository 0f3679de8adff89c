/*
 * Plain data for one message: its text, an optional icon and tile, and flags for a jingle and
 * self-removal, both on by default.
 */
using UnityEngine;

public class MessageInfo {
	public string text;
	public string icon;
	public Tile place;
	public bool jingle = true;
	public bool autodestroy = true;
}
