/*
 * Sizes the blue hand's border button and places six projector buttons on it, matching CardHand's
 * two rows of three slots. The border is three card widths plus 2 wide and 2 shorter than the
 * parent PackedSprite. Projectors sit around its centre, one card pitch apart horizontally and
 * half a card height above or below the middle. projectors must hold at least six entries.
 */
using UnityEngine;

public class CardHandBlue : MonoBehaviour {

    public BTButton borderButton;
    public System.Collections.Generic.List<BTButton> projectors;
    public UIButton starNerdBonusButton;

	public void InitLayout() {
        borderButton.width = The.One.mainCamera.cardWidth * 3f + 2f;
        borderButton.height = gameObject.transform.parent.gameObject.GetComponent<PackedSprite>().height - 2f;

        float projectorWidth = 33f;
        float projectorHeight = 33f;
        float cardArea = Mathf.Round(borderButton.width / 2f);
        float cardAreaHeight = Mathf.Round(borderButton.height / 2f);

        float xPadding = The.One.mainCamera.cardWidth + 1f;
        float yPadding = Mathf.Round(The.One.mainCamera.cardHeight / 2f);

        int i = 0;
        // y runs 1, 0, −1 with 0 skipped, giving two rows; i goes 0–5 from top-left to
        // bottom-right, matching CardSlot order. With cardWidth 30, the border is 92 wide,
        // cardArea is 46, and the columns fall at 15, 46 and 77.
        for (float y = 1; y >= -1; y--) {
            if (y != 0) {
                for (float x = -1; x <= 1; x++) {
                    BTButton projector = projectors[i];
                    projector.width = projectorWidth;
                    // An odd width or height (33 is odd) gets a 0.5 offset on that axis.
                    if (projector.width % 2f != 0f) { projector.offset = new Vector2(.5f, projector.offset.y); }
                    projector.height = projectorHeight;
                    if (projector.height % 2f != 0f) { projector.offset = new Vector2(projector.offset.x, .5f); }
                    projector.UpdateCamera();
                    projector.transform.parent = transform;
                    projector.transform.localPosition = new Vector3(cardArea + (xPadding * x), cardAreaHeight + (yPadding * y), -10f);
                    i++;
                }
            }
        }

        starNerdBonusButton.transform.localPosition = new Vector3(9f, 4f, -20f);
	}
}
