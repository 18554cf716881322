/*
 * Holds scene references to a commander's avatar sprite, background and avatar component.
 */
using UnityEngine;

public class CommanderAssets : MonoBehaviour {

	public PackedSprite avatar;
	public PackedSprite background;
	public CommanderAvatar commanderAvatar;
}
