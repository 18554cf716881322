/*
 * Pins the two avatar frames to the top corners of the screen, keeping each frame's z.
 */
using UnityEngine;

public class DashboardTop : MonoBehaviour {
	public GameObject avatarFrameBlueGO;
	public GameObject avatarFrameYellowGO;
	public DashboardRight dashboardRight;
	
	public void InitLayout() {
		avatarFrameBlueGO.transform.localPosition = new Vector3(-The.One.mainCamera.screenHalfWidthMagnified, The.One.mainCamera.screenHalfHeightMagnified, avatarFrameBlueGO.transform.localPosition.z);
		// The yellow frame sits just left of the right panel, so DashboardRight's sprite width
		// must already be set.
		avatarFrameYellowGO.transform.localPosition = new Vector3(The.One.mainCamera.screenHalfWidthMagnified - dashboardRight.packedSprite.width, The.One.mainCamera.screenHalfHeightMagnified, avatarFrameYellowGO.transform.localPosition.z);
	}
}
