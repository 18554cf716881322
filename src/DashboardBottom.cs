/*
 * Lays out the bottom panel from the magnified screen size, then runs its children's layout.
 */
using UnityEngine;

public class DashboardBottom : MonoBehaviour {
	public PackedSprite packedSprite;
	public PackedSprite borderSprite;
	public CardHandBlue cardHandBlue;
	public CardHandNumbers cardHandNumbers;
	public BattleLanes lanes;
	
	public void InitLayout() {
		// Anchored at the bottom-left screen corner, so the panel extends up and right.
		gameObject.transform.localPosition = new Vector3(-The.One.mainCamera.screenHalfWidthMagnified, -The.One.mainCamera.screenHalfHeightMagnified, -1);
		packedSprite.width = The.One.mainCamera.screenWidthMagnified;
		float cardHandHeight = The.One.mainCamera.isSquished ? 65f : 79f;
		float borderHeight = 1f;
		// Two card rows plus three 1-unit borders: 79*2+3 = 161 normally, 65*2+3 = 133 when
		// squished.
		packedSprite.height = cardHandHeight * 2f + borderHeight * 3f;
		borderSprite.transform.localPosition = new Vector3(0, packedSprite.height, 1);
		cardHandBlue.InitLayout();
		cardHandNumbers.InitLayout();
		lanes.InitLayout();
	}
}
