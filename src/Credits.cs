/*
 * Runs the credits screen. PlayEnding types a victory message letter by letter and fades in a
 * rainbow before adding the credit text; PlayOnlyCredits adds it at once. Update then scrolls the
 * label and hateBitSprite upward until the label passes y 600. At that point it hands off to the
 * victory debrief or the main menu, which the skip button also does at once. Reset leaves the
 * object inactive, so each run reactivates it and lays it out first.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class Credits : MonoBehaviour {

	#region Constants

	/// <summary>
	/// Seconds between typed characters. scrollDelay is both the scroll interval and the alpha step
	/// of the rainbow fade.
	/// </summary>
	public const float slowTextDelay = 0.15f;
	public const float scrollDelay = 0.10f;


	#endregion Constants

	private float timeSinceLastScroll = 0;
	/// <summary>
	/// True only for a run started by PlayEnding; it lets that run store the credits flag in prefs
	/// when it finishes.
	/// </summary>
	private bool _isEnding;

	#region Unity Array Fields

	public UIButton skipButton;
	public PackedSprite hateBitSprite;
	public SpriteText creditsLabel;
	public PackedSprite rainbowSprite;


	#endregion Unity Array Fields

	#region Short Accessor Properties

	/// <summary>
	/// Chooses whether a finished or skipped run goes to the debrief's Victory coroutine or to the
	/// main menu.
	/// </summary>
	public bool isVictory { get; set; }
	public bool isScrolling { get; set; }


	#endregion Short Accessor Properties

	#region Unity Methods

	public void Awake() {
		Reset();
	}

	public void Update() {
		if (isScrolling) {
			// Moves at most one unit per frame, and time beyond 0.1 s is dropped when the timer
			// resets.
			timeSinceLastScroll += Time.deltaTime;
			// The text moves one unit every 0.1s.
			if (timeSinceLastScroll >= scrollDelay) {
				timeSinceLastScroll = 0;
				hateBitSprite.transform.Translate(Vector3.up);
				creditsLabel.transform.Translate(Vector3.up);
			}
			// hand off once we've gotten to the end
			if (creditsLabel.transform.position.y > 600) {
				isScrolling = false;
				// in case there wasn't random opposition, generate one
				if (The.One.gameMgr.opposingCommander == EnemyCommander.NotSet) {
					// Float Random.Range includes both bounds, so the cast truncates to 2 through
					// 6, and to 7 only when exactly 7 is returned.
					The.One.gameMgr.opposingCommander = (EnemyCommander)(int)UnityEngine.Random.Range(2f, 7f);
				}
				if (_isEnding) {
					The.One.persistenceMgr.credits = true;
					The.One.persistenceMgr.SavePrefs();
				}
				if (isVictory) {
					The.One.soundMgr.StopAll();
					The.One.debrief.StartCoroutine(The.One.debrief.Victory());
				} else {
					The.One.mainMenu.Show();
				}
				// Reset deactivates the object, which also stops Update.
				Reset();
			}
		}
	}

	#endregion Unity Methods

	#region Methods

	public void InitLayout() {
		skipButton.width = The.One.mainCamera.screenWidthMagnified + 20;
		skipButton.height = The.One.mainCamera.screenHeightMagnified + 20;
		skipButton.UpdateCamera();
		// Anchors the rainbow at the bottom-right corner of the magnified screen and starts the
		// label 44 units below hateBitSprite.
		rainbowSprite.transform.position = new Vector3(The.One.mainCamera.screenHalfWidthMagnified, -The.One.mainCamera.screenHalfHeightMagnified, rainbowSprite.transform.position.z);
		hateBitSprite.transform.localPosition = new Vector3(0, 0, -10);
		creditsLabel.transform.localPosition = new Vector3(0, -44, -10);
	}

	/// <summary>
	/// Leaves the object inactive, which stops Update and any PlayEndingLoop still running on it.
	/// </summary>
	public void Reset() {
		gameObject.SetActive(true);
		_isEnding = false;
		isVictory = false;
		isScrolling = false;
		rainbowSprite.SetColor(new Color(0.5f, 0.5f, 0.5f, 0));
		creditsLabel.Text = string.Empty;
		gameObject.SetActive(false);
	}

	public void PlayEnding() {
		gameObject.SetActive(true);
		InitLayout();
		StartCoroutine(PlayEndingLoop(true));
	}

	public void PlayOnlyCredits() {
		gameObject.SetActive(true);
		InitLayout();
		StartCoroutine(PlayEndingLoop(false));
	}

	/// <summary>
	/// Scrolling starts only when isScrolling is set at the end, so the label stays still while
	/// typing and fading.
	/// </summary>
	public IEnumerator PlayEndingLoop(bool ending = false) {
		The.One.starfield.SetPosition(new Vector2(0, 350));
		if (ending) {
			_isEnding = true;
			hateBitSprite.gameObject.SetActive(true);
			yield return new WaitForSeconds(2.0f);
			string endingStyled = "CONGRATULATION!" + Environment.NewLine;
			endingStyled += Environment.NewLine;
			endingStyled += "YOU ARE KILL HATE BIT!" + Environment.NewLine;
			endingStyled += Environment.NewLine;
			endingStyled += "GALAXY IS RESCUED.";
			creditsLabel.Text = string.Empty;
			// Moves one character per 0.15 s from the front of the remaining message into the
			// label.
			while(endingStyled.Length > 0) {
				creditsLabel.Text += endingStyled.Substring(0, 1);
				if (endingStyled.Length == 1) {
					endingStyled = string.Empty;
				} else {
					endingStyled = endingStyled.Substring(1);
				}
				yield return new WaitForSeconds(slowTextDelay);
			}

			// Alpha rises by 0.1 every 0.4 s until it exceeds 1, about ten steps or some 4 s.
			float newAlpha = 0;
			while (newAlpha <= 1) {
				newAlpha += scrollDelay;
				rainbowSprite.SetColor(new Color(1, 1, 1, newAlpha));
				yield return new WaitForSeconds(0.4f);
			}
		} else {
			_isEnding = false;
			hateBitSprite.gameObject.SetActive(false);
		}

		// The blank lines before the first heading space the credits below the message.
		creditsLabel.Text += Environment.NewLine;
		creditsLabel.Text += Environment.NewLine;
		creditsLabel.Text += Environment.NewLine;
		creditsLabel.Text += Environment.NewLine;
		creditsLabel.Text += Environment.NewLine;
		creditsLabel.Text += Environment.NewLine;
		creditsLabel.Text += Environment.NewLine;
		creditsLabel.Text += Environment.NewLine;
		creditsLabel.Text += Environment.NewLine;
		creditsLabel.Text += Environment.NewLine;
		creditsLabel.Text += Environment.NewLine;
		creditsLabel.Text += Environment.NewLine;
		creditsLabel.Text += Environment.NewLine;
		creditsLabel.Text += Environment.NewLine;
		creditsLabel.Text += Environment.NewLine;

		creditsLabel.Text += Environment.NewLine;
		creditsLabel.Text += "CONCEIVED, DESIGNED, AND DRAWN BY:" + Environment.NewLine;
		creditsLabel.Text += Environment.NewLine;
		creditsLabel.Text += "JORDAN VALE" + Environment.NewLine;
		creditsLabel.Text += Environment.NewLine;
		creditsLabel.Text += Environment.NewLine;
		creditsLabel.Text += Environment.NewLine;
		creditsLabel.Text += "PROGRAMMED BY:" + Environment.NewLine;
		creditsLabel.Text += Environment.NewLine;
		creditsLabel.Text += "SAM ORTEGA" + Environment.NewLine;
		creditsLabel.Text += Environment.NewLine;
		creditsLabel.Text += "LEE HARTWELL" + Environment.NewLine;
		creditsLabel.Text += Environment.NewLine;
		creditsLabel.Text += Environment.NewLine;
		creditsLabel.Text += Environment.NewLine;
		creditsLabel.Text += "MUSIC BY:" + Environment.NewLine;
		creditsLabel.Text += Environment.NewLine;
		creditsLabel.Text += "NOVA TONE" + Environment.NewLine;
		creditsLabel.Text += Environment.NewLine;
		creditsLabel.Text += Environment.NewLine;
		creditsLabel.Text += Environment.NewLine;
		creditsLabel.Text += "SOUND DESIGN BY:" + Environment.NewLine;
		creditsLabel.Text += Environment.NewLine;
		creditsLabel.Text += "JORDAN VALE" + Environment.NewLine;
		creditsLabel.Text += Environment.NewLine;
		creditsLabel.Text += "SAM ORTEGA" + Environment.NewLine;
		creditsLabel.Text += Environment.NewLine;
		creditsLabel.Text += Environment.NewLine;
		creditsLabel.Text += Environment.NewLine;
		creditsLabel.Text += "QA BY:" + Environment.NewLine;
		creditsLabel.Text += Environment.NewLine;
		creditsLabel.Text += "ROBIN ASHE" + Environment.NewLine;
		creditsLabel.Text += Environment.NewLine;
		creditsLabel.Text += Environment.NewLine;
		creditsLabel.Text += Environment.NewLine;
		creditsLabel.Text += "PRODUCED BY:" + Environment.NewLine;
		creditsLabel.Text += Environment.NewLine;
		creditsLabel.Text += "DANA PIERCE" + Environment.NewLine;
		creditsLabel.Text += Environment.NewLine;
		creditsLabel.Text += Environment.NewLine;
		creditsLabel.Text += Environment.NewLine;
		creditsLabel.Text += "DEVELOPED BY:" + Environment.NewLine;
		creditsLabel.Text += Environment.NewLine;
		creditsLabel.Text += "EXAMPLE STUDIO";

		isScrolling = true;
	}

	/// <summary>
	/// Same hand-off as the end of the scroll, except that the credits flag is saved only on the
	/// victory path.
	/// </summary>
	public void SkipButtonTapped() {
		if (isVictory) {
			The.One.soundMgr.StopAll();
			if (_isEnding) {
				The.One.persistenceMgr.credits = true;
				The.One.persistenceMgr.SavePrefs();
			}
			The.One.debrief.StartCoroutine(The.One.debrief.Victory());
		} else {
			The.One.mainMenu.Show();
		}
		Reset();
	}

	#endregion Methods
}
