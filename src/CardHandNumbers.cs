/*
 * Fits the numbers panel into the width left between the blue hand's button and the right
 * dashboard, and places it just right of that button. It then lays out a 3×3 grid of nine
 * projectors and sizes nine numerals to one grid cell each. projectors and numerals each need at
 * least nine entries, and both bonus buttons end up at the same central point.
 */
using System.Collections.Generic;
using UnityEngine;

public class CardHandNumbers : MonoBehaviour {
    public BTButton borderButton;
    public DashboardRight dashboardRight;
    public BTButton cardHandBlueButton;
    public UIButton calculordBonusButton;
    public UIButton doubleCalculordBonusButton;
    public List<BTButton> projectors;
    public List<Numeral> numerals;

	public void InitLayout() {
        float borderPadding = 1f;
        float cardPadding = 2f;
        // For example, screenWidthMagnified 400, a blue button 92 wide and a dashboard 100 wide
        // give 400 − 92 − 100 − 2 = 206.
        borderButton.width = The.One.mainCamera.screenWidthMagnified - cardHandBlueButton.width - dashboardRight.packedSprite.width - borderPadding * 2f;
        borderButton.height = gameObject.transform.parent.gameObject.GetComponent<PackedSprite>().height - 2f;
        transform.localPosition = new Vector3(cardHandBlueButton.transform.localPosition.x + cardHandBlueButton.width + borderPadding, borderPadding, -10f);


        // Each cell is a third of the border after subtracting 2 padding per side and 4 more,
        // rounded. With width 206, numberWidth = round(198 / 3) = 66, so xPadding is 68 and the
        // columns sit at 35, 103 and 171.
        float numberHeight = Mathf.Round((borderButton.height - cardPadding * 2f - 4f) / 3f);
        float numberWidth = Mathf.Round((borderButton.width - cardPadding * 2f - 4f) / 3f);

        float projectorWidth = 20f;
        float projectorHeight = 20f;
        float cardArea = Mathf.Round(borderButton.width / 2f);
        float cardAreaHeight = Mathf.Round(borderButton.height / 2f);

        float xPadding = numberWidth + cardPadding;
        float yPadding = numberHeight + cardPadding;

        int i = 0;
        // Unlike CardHandBlue, no row is skipped, so i runs 0–8; numerals only get a size here,
        // and their positions are not set.
        for (int y = 1; y >= -1; y--) {
            for (int x = -1; x <= 1; x++) {
                BTButton projector = projectors[i];
                projector.width = projectorWidth;
                projector.height = projectorHeight;
                projector.UpdateCamera();
                projector.transform.localPosition = new Vector3(cardArea + (xPadding * x), cardAreaHeight + (yPadding * y), -10f);

                Numeral cardNumber = numerals[i];
                cardNumber.width = numberWidth;
                cardNumber.height = numberHeight;

                i++;
            }
        }

        // Both bonus buttons use the floored centre of the border, so they occupy the same spot.
        calculordBonusButton.transform.localPosition = new Vector3(Mathf.Floor(borderButton.width / 2f), Mathf.Floor(borderButton.height / 2f), -20f);
        doubleCalculordBonusButton.transform.localPosition = new Vector3(Mathf.Floor(borderButton.width / 2f), Mathf.Floor(borderButton.height / 2f), -20f);
	}
}
