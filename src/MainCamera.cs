using UnityEngine;

/// <summary>
/// The.One.mainCamera: the screen in world units (magnified, as the camera that DisplayManager
/// sizes shows it) and the size of a card in the hands.
/// </summary>
public class MainCamera : MonoBehaviour
{
	public Camera cameraToMeasure;

	public float screenHeightMagnified { get { return cameraToMeasure.orthographicSize * 2f; } }
	public float screenWidthMagnified { get { return screenHeightMagnified * Screen.width / Screen.height; } }
	public float screenHalfWidthMagnified { get { return screenWidthMagnified / 2f; } }
	public float screenHalfHeightMagnified { get { return screenHeightMagnified / 2f; } }

	/// <summary>
	/// A screen wider than the 3:2 target has less height to share, so the dashboard and cards
	/// shrink.
	/// </summary>
	public bool isSquished { get { return (float)Screen.width / Screen.height > DisplayManager.aspectRatio; } }

	public float cardWidth { get { return 40f; } }

	/// <summary>
	/// Two rows of cards fill a hand of 79 units (65 when squished) with a 1-unit border.
	/// </summary>
	public float cardHeight { get { return isSquished ? 32f : 39f; } }
}
