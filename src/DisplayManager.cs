/*
 * Sets the camera's orthographic size so that screen height divided by it is a whole number, the
 * largest that fits both the height and a 1.5-wide view, and then logs the inputs and the result.
 */
using UnityEngine;
using System.Linq;
using System.Text;

public class DisplayManager : MonoBehaviour {

	public const float aspectRatio = 1.5f;
	public Camera mainCamera;

	public void Awake() {
		float screenWidth = Screen.width;
		float screenHeight = Screen.height;
		float orthoSize = mainCamera.orthographicSize;
		int[] multipliers = new int[] {
			Mathf.FloorToInt( screenHeight / orthoSize ),		// size if constrained by height
			Mathf.FloorToInt( screenWidth / ( orthoSize * aspectRatio ) )	// size is contrained by width
		};
		// A screen smaller than orthoSize floors a multiplier to 0; the smallest scale is 1.
		float minMultiplier = Mathf.Max( multipliers.Min(), 1 );
		// Adding this makes orthoSize equal screenHeight / minMultiplier. Example: at 1024x768
		// with orthoSize 320, the multipliers are 2 (768/320 = 2.4) and 2 (1024/480 ≈ 2.13), so
		// the adjustment is (768 − 640) / 2 = 64 and the size becomes 384.
		float netAdjustment = ( screenHeight - orthoSize * minMultiplier ) / minMultiplier;
		orthoSize += netAdjustment;

		StringBuilder builder = new StringBuilder( string.Format("screenWidth: {0}\n", screenWidth) );
		builder.AppendFormat("screenHeight: {0}\n", screenHeight);
		builder.AppendFormat("multiplier[0]: {0}\n", multipliers[0]);
		builder.AppendFormat("multiplier[0]: {0}\n", multipliers[1]);
		builder.AppendFormat("netAdjustment: {0}\n", minMultiplier);
		builder.AppendFormat("orthoSize: {0}\n", orthoSize );
		Debug.Log( builder.ToString() );

		mainCamera.orthographicSize = orthoSize;
	}
}
