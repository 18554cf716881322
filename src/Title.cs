/*
 * Builds and animates the title screen. InitLayout must run first: it fills the list of background
 * number rows, hides the text objects and parks the marine and alien off to the sides. PlayAnim
 * then slides both figures in, plays a slam and reveals the text. It also starts a fade loop in
 * which FadeNumbersIn and FadeNumbersOut keep starting each other. A tap on the full-screen
 * overlay stops every coroutine on this component and goes to the tutorial or the main menu.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class Title : MonoBehaviour
{
	/// <summary>
	/// GameObject template for creating many floating numbers in background
	/// </summary>
	public GameObject numberButtonTemplate;

	public UIButton overlayButton;

	public GameObject calculordsGO;
	public GameObject subtitleGO;
	public GameObject tapGO;
	public GameObject cardMastersOuterSpaceGO;

	public GameObject marineGO;
	public GameObject alienGO;

	/// <summary>
	/// InitLayout fills this list, and the fade coroutines recolor every entry on each frame.
	/// </summary>
	private List<BTButton> _numbersButtons;

	/// <summary>
	/// The current alpha, shared by both fade coroutines; it swings between the dim value (0.1) and
	/// the bright value (0.3).
	/// </summary>
	private float _numbersAlphaValue;
	private float _numbersAlphaPulsateBright = 0.3f;
	private float _numbersAlphaPulsateDim = 0.1f;

	private Vector3 _marinePosEnd = new Vector3(37f, -110f, -20f);
	private Vector3 _alienPosEnd = new Vector3(-70f, -110f, -10f);

	/// <summary>
	/// How far, in units, the marine and alien start from their end positions; PlayAnim covers this
	/// distance in about 0.5 s.
	/// </summary>
	private int xDiff = 311;

	public void InitLayout()
	{
		The.One.mainMenu.InitLayout();

		// On narrow screens, with magnified width under 410, this extra title element is hidden.
		if (The.One.mainCamera.screenWidthMagnified < 410)
			cardMastersOuterSpaceGO.SetActive(false);

		overlayButton.scriptWithMethodToInvoke = this;
		overlayButton.methodToInvoke = "TitleScreenTapped";

		// The overlay is 20 units larger than the screen in each dimension, so it covers the whole
		// view with a margin.
		overlayButton.width = The.One.mainCamera.screenWidthMagnified + 20f;
		overlayButton.height = The.One.mainCamera.screenHeightMagnified + 20f;

		_numbersAlphaValue = 0;
		_numbersButtons = new List<BTButton>();

		// Rows are 23 units apart; a half height of 120 gives ceil(5.22)+1 = 7, so 15 rows from -7
		// to 7.
		int half = Mathf.CeilToInt(The.One.mainCamera.screenHalfHeightMagnified / 23) + 1;

		for (int i=-half; i<=half; i++)
		{
			var instance = (GameObject)Instantiate(numberButtonTemplate);
			
			instance.transform.parent = numberButtonTemplate.transform.parent;
			instance.transform.localPosition = new Vector3(0f, i * 23f, 0f);
			// Each row starts invisible, because _numbersAlphaValue was just reset to 0.
			instance.GetComponent<Renderer>().material.color = new Color(0.5f, 0.5f, 0.5f, _numbersAlphaValue);
			// A random horizontal offset between -20 and 0 keeps the rows from lining up.
			instance.GetComponent<BTButton>().tilingOffset = new Vector2(Random.Range(-20f, 0f), 0f);

			_numbersButtons.Add(instance.GetComponent<BTButton>());
		}
		// The template is hidden after cloning, so only the copies show.
		numberButtonTemplate.SetActive(false);

		marineGO.transform.localPosition = new Vector3(-The.One.mainCamera.screenHalfWidthMagnified - 1, marineGO.transform.localPosition.y, -20);
		alienGO.transform.localPosition = new Vector3(The.One.mainCamera.screenHalfWidthMagnified + 2, alienGO.transform.localPosition.y, -10);

		Util.CenterOnScreen(gameObject);
		// Taller screens, with magnified height of at least 270, shift the whole title up 16
		// units; PlayAnim repeats this step.
		if (The.One.mainCamera.screenHeightMagnified >= 270f)
			gameObject.transform.Translate(new Vector3(0f, 16f, 0f));

		calculordsGO.SetActive(false);
		tapGO.SetActive(false);
		subtitleGO.SetActive(false);

		marineGO.transform.localPosition = _marinePosEnd;
		alienGO.transform.localPosition = _alienPosEnd;

		// The start positions are the end positions pushed outward by xDiff: to the left for the
		// marine, to the right for the alien.
		marineGO.transform.Translate(new Vector3(-xDiff, 0f, 0f));
		alienGO.transform.Translate(new Vector3(xDiff, 0f, 0f));

		overlayButton.transform.position = new Vector3(0f, 0f, overlayButton.transform.position.z);
	}

	public IEnumerator PlayAnim()
	{
		Util.CenterOnScreen(gameObject);
		if (The.One.mainCamera.screenHeightMagnified >= 270f)
			gameObject.transform.Translate(new Vector3(0f, 16f, 0f));

		float animTime = 0.5f;

		while (marineGO.transform.localPosition != _marinePosEnd &&
		       alienGO.transform.localPosition != _alienPosEnd)
		{
			// The step scales with frame time, so 311 units take about animTime; at 60 fps that is
			// about 10.4 units per frame.
			float xDelta = (Time.deltaTime / animTime) * xDiff;
			marineGO.transform.Translate(new Vector3(xDelta, 0f, 0f));
			alienGO.transform.Translate(new Vector3(-xDelta, 0f, 0f));

			// If either figure overshoots, both snap to their end positions and the loop ends.
			if (marineGO.transform.localPosition.x > _marinePosEnd.x ||
			    alienGO.transform.localPosition.x < _alienPosEnd.x)
			{
				marineGO.transform.localPosition = _marinePosEnd;
				alienGO.transform.localPosition = _alienPosEnd;
				break;
			}

			yield return null;	
		}

		The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.DoorSlam);

		// Starts the pulse cycle, which runs until TitleScreenTapped stops it.
		StartCoroutine(FadeNumbersIn());
		
		calculordsGO.SetActive(true);
		subtitleGO.SetActive(true);
		tapGO.SetActive(true);
	}

	public IEnumerator FadeNumbersIn()
	{
		float animTime = 1f;
		
		while (_numbersAlphaValue < _numbersAlphaPulsateBright)
		{
			// The first pass rises from 0 to 0.3 in about 1 s; later passes start near 0.1 and
			// take about 0.67 s.
			float aDelta = (Time.deltaTime / animTime) * _numbersAlphaPulsateBright;
			_numbersAlphaValue += aDelta;

			for (int i=_numbersButtons.Count-1; i>=0; i--)
				_numbersButtons[i].GetComponent<Renderer>().material.color = new Color(0.5f, 0.5f, 0.5f, _numbersAlphaValue);
			
			// The colors are clamped to the bright value, while _numbersAlphaValue keeps its small
			// overshoot.
			if (_numbersAlphaValue > _numbersAlphaPulsateBright)
			{
				for (int i=_numbersButtons.Count-1; i>=0; i--)
					_numbersButtons[i].GetComponent<Renderer>().material.color = new Color(0.5f, 0.5f, 0.5f, _numbersAlphaPulsateBright);
				break;
			}
			
			yield return null;
		}

		StartCoroutine(FadeNumbersOut());
	}

	public IEnumerator FadeNumbersOut()
	{
		float animTime = 1f;
		
		while (_numbersAlphaValue > _numbersAlphaPulsateDim)
		{
			// Alpha falls at 0.2 per second, so going from bright to dim takes about 1 s.
			float aDelta = (Time.deltaTime / animTime) * (_numbersAlphaPulsateBright - _numbersAlphaPulsateDim);
			_numbersAlphaValue -= aDelta;
			
			for (int i=_numbersButtons.Count-1; i>=0; i--)
				_numbersButtons[i].GetComponent<Renderer>().material.color = new Color(0.5f, 0.5f, 0.5f, _numbersAlphaValue);
			
			if (_numbersAlphaValue < _numbersAlphaPulsateDim)
			{
				for (int i=_numbersButtons.Count-1; i>=0; i--)
					_numbersButtons[i].GetComponent<Renderer>().material.color = new Color(0.5f, 0.5f, 0.5f, _numbersAlphaPulsateDim);
				break;
			}
			
			yield return null;
		}

		StartCoroutine(FadeNumbersIn());
	}

	public void TitleScreenTapped()
	{
		// Ends the slide and the pulse loop before leaving the title.
		StopAllCoroutines();

		// A tutorial_complete value of 0, or no stored value, sends the player to the tutorial;
		// any other value opens the main menu.
		if (PlayerPrefs.GetInt("tutorial_complete", 0) == 0)
			The.One.optionsMenu.TutorialButtonTapped();
		else
			The.One.mainMenu.Show();
		The.One.battleConfirm.InitLayout();

		The.One.UnloadTitle();
	}
}
