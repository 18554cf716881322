/*
 * Lays out the right-hand button column, then the bottom and top panels. The panel width is a
 * fixed share of the screen and the operator buttons are stacked from the bottom. The clear and
 * fight buttons split the space left below the score box. DashboardTop reads this panel's width,
 * so the other layouts are called last.
 */
using UnityEngine;

public class DashboardRight : MonoBehaviour {
	public PackedSprite packedSprite;
	public PackedSprite borderSprite;
	public DashboardBottom dashboardBottom;
	public DashboardTop dashboardTop;
	public CalculatorLogic calculatorLogic;
	public DashboardButton optionButton;
	public UIButton scoreBox;
	public UIButton scoreBoxMini;
	public DashboardButton fightButton;
	public DashboardButton clearButton;
	public DashboardButton addButton;
	public DashboardButton subtractButton;
	public DashboardButton multiplyButton;
	
	public void Awake() {
		// Only the three operator buttons toggle; the rest are click buttons, so their Tapped
		// calls do nothing.
		optionButton.mode = DashboardButton.Mode.Click;
		fightButton.mode = DashboardButton.Mode.Click;
		clearButton.mode = DashboardButton.Mode.Click;
		addButton.mode = DashboardButton.Mode.Toggle;
		subtractButton.mode = DashboardButton.Mode.Toggle;
		multiplyButton.mode = DashboardButton.Mode.Toggle;
	}
	
	public void Start() {
		// Clear calls CalculatorLogic directly by method name, not through DashboardButton.Tapped.
		clearButton.uiButton.scriptWithMethodToInvoke = calculatorLogic;
		clearButton.uiButton.methodToInvoke = "ClearTapped";
	}
	
	public void InitLayout() {
		// With a magnified screen width of 480, the panel is round(60.96) = 61 wide. That leaves
		// 57 for buttons after a 2-unit indent on each side.
		float percent = 0.127f;
		float width = Mathf.Round(The.One.mainCamera.screenWidthMagnified * percent); //scale to fill the screen at all resolutions
		// Anchored at the top-right corner, so the panel extends left and down; the border sits at
		// -width, the panel's left edge.
		gameObject.transform.localPosition = new Vector3(The.One.mainCamera.screenHalfWidthMagnified, The.One.mainCamera.screenHalfHeightMagnified, -10f);
		
		packedSprite.width = width;
		packedSprite.height = The.One.mainCamera.screenHeightMagnified;
		borderSprite.transform.localPosition = new Vector3(-packedSprite.width, 0, 10);

		float indent = 2f;
		float actualWidth = width - indent * 2f;
		
		float height = The.One.mainCamera.isSquished ? 41f : 51f;
		
		// This is the center of the lowest button, 3 units above the bottom edge. Screen height
		// 320 and button height 51 give -320 + 3 + 25 = -292.
		float y = -The.One.mainCamera.screenHeightMagnified + 3f +  Mathf.Floor(height / 2f);

		optionButton.width = actualWidth;
		fightButton.width = actualWidth;
		clearButton.width = actualWidth;
		addButton.width = actualWidth;
		subtractButton.width = actualWidth;
		multiplyButton.width = actualWidth;

		// Odd button widths get a half-unit x offset on both states, so edges fall on whole units.
		if (actualWidth % 2 != 0) {
			optionButton.uiButton.offset = new Vector3(0.5f, optionButton.uiButton.offset.y, 0f);
			fightButton.uiButton.offset = new Vector3(0.5f, fightButton.uiButton.offset.y, 0f);
			clearButton.uiButton.offset = new Vector3(0.5f, clearButton.uiButton.offset.y, 0f);
			
			addButton.uiButton.offset = new Vector3(0.5f, addButton.uiButton.offset.y, 0f);
			addButton.uiButtonSelected.offset = new Vector3(0.5f, addButton.uiButtonSelected.offset.y, 0f);
			
			subtractButton.uiButton.offset = new Vector3(0.5f, subtractButton.uiButton.offset.y, 0f);
			subtractButton.uiButtonSelected.offset = new Vector3(0.5f, subtractButton.uiButtonSelected.offset.y, 0f);
			
			multiplyButton.uiButton.offset = new Vector3(0.5f, multiplyButton.uiButton.offset.y, 0f);
			multiplyButton.uiButtonSelected.offset = new Vector3(0.5f, multiplyButton.uiButtonSelected.offset.y, 0f);
		}
		
		addButton.height = height;
		subtractButton.height = height;
		multiplyButton.height = height;
		
		//button positions relative to left edge of canvas (-indent) to account for odd width
		int offsetIndex = 0;
		// Each button sits one height plus one indent above the previous. With height 51 the
		// centers are y, y+53 and y+106, all at x = -2 - ceil(57/2) = -31.
		multiplyButton.transform.localPosition = new Vector3(-indent - Mathf.Ceil(actualWidth / 2f), y + (int)(indent * offsetIndex) + (int)(height * offsetIndex), -20f); offsetIndex++;
		subtractButton.transform.localPosition = new Vector3(-indent - Mathf.Ceil(actualWidth / 2f), y + (int)(indent * offsetIndex) + (int)(height * offsetIndex), -20f); offsetIndex++;
		addButton.transform.localPosition = new Vector3(-indent - Mathf.Ceil(actualWidth / 2f), y + (int)(indent * offsetIndex) + (int)(height * offsetIndex), -20f);
		// The option button hangs from the top edge, one indent down.
		optionButton.transform.localPosition = new Vector3(-indent - Mathf.Ceil(actualWidth / 2f), -indent - Mathf.Floor(optionButton.height / 2f), -10f);
		// Squished screens show the mini score box instead, 22 units below the option button.
		if (The.One.mainCamera.isSquished) {
			scoreBox.gameObject.SetActive(false);
			scoreBoxMini.gameObject.SetActive(true);
			scoreBoxMini.transform.localPosition = new Vector3(optionButton.transform.localPosition.x, optionButton.transform.localPosition.y - 22f, scoreBoxMini.transform.localPosition.z);
		} else {
			scoreBoxMini.gameObject.SetActive(false);
			scoreBox.gameObject.SetActive(true);
		}
		
		// The gap runs from scoreBoxMini's bottom to the add button's top in world space, with an
		// indent kept on each side.
		float posOfBottomOfScore = scoreBoxMini.transform.position.y - (scoreBoxMini.height + 1f) / 2f - indent;
		float posOfTopOfAdd = addButton.transform.position.y + (addButton.height + 1f) / 2f + indent;
		float gap = posOfBottomOfScore - posOfTopOfAdd;
		// Half the gap less 2, rounded up; a gap of 101 gives ceil(49.5) = 50 for each of clear
		// and fight.
		float clearFightButtonHeight = Mathf.Ceil((gap - 2) / 2f);
		clearButton.height = clearFightButtonHeight;
		// Clear sits one indent above add, and fight one indent above clear.
		clearButton.transform.localPosition = new Vector3(optionButton.transform.localPosition.x, Mathf.Ceil(addButton.transform.localPosition.y + addButton.height / 2f + indent + clearButton.height / 2f), fightButton.transform.localPosition.z);
		fightButton.height = clearFightButtonHeight;
		fightButton.transform.localPosition = new Vector3(optionButton.transform.localPosition.x, Mathf.Ceil(clearButton.transform.localPosition.y + clearButton.height / 2f + indent + fightButton.height / 2f), fightButton.transform.localPosition.z);
		
		//is height odd?
		if (fightButton.height % 2 != 0) {
			fightButton.uiButton.offset = new Vector2(fightButton.uiButton.offset.x, 0.5f);
		}
		
		if (clearButton.height % 2 != 0) {
			clearButton.uiButton.offset = new Vector2(clearButton.uiButton.offset.x, 0.5f);
		}
		
		// Started after all sizes are final, since each animation grows toward the cached width
		// and height.
		optionButton.AnimateAppear();
		fightButton.AnimateAppear();
		clearButton.AnimateAppear();
		addButton.AnimateAppear();
		subtractButton.AnimateAppear();
		multiplyButton.AnimateAppear();
		
		// Run last so DashboardTop reads the final packedSprite width.
		dashboardBottom.InitLayout();
		dashboardTop.InitLayout();
	}
}
