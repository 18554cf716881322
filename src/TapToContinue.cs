/*
 * Shows a tap prompt centered on screen, optionally shifted by y, and routes its button's tap to a
 * named method on a given script; hiding moves it off screen and clears that route.
 */
using UnityEngine;

public class TapToContinue : MonoBehaviour
{
	/// <summary>
	/// UIButton component that needs connections added externally to work
	/// </summary>
	public UIButton button;

	public void Show(MonoBehaviour scriptWithMethodToInvoke, string methodToInvoke, float y = 0f)
	{
		button.scriptWithMethodToInvoke = scriptWithMethodToInvoke;
		button.methodToInvoke = methodToInvoke;

		Util.CenterOnScreen(gameObject);
		// The offset is applied after centering, so y moves the prompt relative to screen center.
		gameObject.transform.Translate(Vector3.up * y);
	}

	public void Hide()
	{
		Util.MoveOffScreen(gameObject);
		button.scriptWithMethodToInvoke = null;
		button.methodToInvoke = string.Empty;
	}
}
