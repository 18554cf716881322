/*
 * Shows or hides a privacy-information panel along with a full-screen blocker button that sits
 * behind it. The panel starts hidden, and a separate method opens the privacy policy page in a
 * browser.
 */
using UnityEngine;

public class PrivacyInfoMgr : MonoBehaviour 
{
	public UIButton EzUiBlocker;
	public CanvasGroup privacyInfoCanvasGroup;

	void Awake()
	{
		Hide();
	}

	public void Show()
	{
		// The blocker is 10 units bigger than the magnified screen in each direction, so it covers
		// the screen edges.
		float sizeX = The.One.mainCamera.screenWidthMagnified + 10;
		float sizeY = The.One.mainCamera.screenHeightMagnified + 10;
		EzUiBlocker.SetSize(sizeX, sizeY);
		EzUiBlocker.gameObject.SetActive(true);

		// Alpha, interactable and blocksRaycasts are switched together, so the hidden panel
		// neither shows nor takes input.
		privacyInfoCanvasGroup.alpha = 1;
		privacyInfoCanvasGroup.interactable = true;
		privacyInfoCanvasGroup.blocksRaycasts = true;
	}

	public void Hide()
	{
		EzUiBlocker.gameObject.SetActive(false);

		privacyInfoCanvasGroup.alpha = 0;
		privacyInfoCanvasGroup.interactable = false;
		privacyInfoCanvasGroup.blocksRaycasts = false;
	}

	public void GoToPrivacyPolicy()
	{
		Application.OpenURL("http://studio.example/privacy-policy");
	}
}
