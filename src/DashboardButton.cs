/*
 * Wraps a normal UIButton and an optional selected UIButton as one dashboard button. The size
 * setters keep both in step and give odd sizes half-unit offsets. In Toggle mode, taps swap which
 * of the two is active and report the button to CalculatorLogic; in Click mode, Tapped and
 * ActiveTapped do nothing. Awake caches the starting size, which AnimateAppearLoop grows back to.
 */
using UnityEngine;
using System.Collections;


public class DashboardButton : MonoBehaviour {
	public enum Mode {Click, Toggle}
	public UIButton uiButton;
	public UIButton uiButtonSelected;
	public GameObject labelGO;
	public CalculatorLogic calculatorLogic;
	public DashboardRight dashboardRight;
	private float _width;
	private float _height;
	private bool _tapEnabled = true;
	public Mode mode{get;set;}
	
	public float width {
		get { return _width; }
		set {
			_width = value;
			uiButton.width = _width;
			// An odd width gets a 0.5 x offset and the existing y offset is kept. For example, 57
			// gives x 0.5 and 58 gives 0.
			if (_width % 2f == 0) {
				uiButton.SetOffset(new Vector3(0f, uiButton.offset.y, 0f));
			} else {
				uiButton.SetOffset(new Vector3(0.5f, uiButton.offset.y, 0f));
			}
			uiButton.UpdateCamera();
			if (uiButtonSelected != null) {
				uiButtonSelected.width = _width;
				if (_width % 2f == 0) {
					uiButtonSelected.SetOffset(new Vector3(0f, uiButtonSelected.offset.y, 0f));
				} else {
					uiButtonSelected.SetOffset(new Vector3(0.5f, uiButtonSelected.offset.y, 0f));
				}
				uiButtonSelected.UpdateCamera();
			}
		}
	}

		
	public float height {
		get { return _height; }
		set {
			_height = value;
			uiButton.height = _height;
			// The same half-unit rule applies on y, keeping the existing x offset.
			if (_height % 2f == 0) {
				uiButton.SetOffset(new Vector3(uiButton.offset.x, 0f, 0f));
			} else {
				uiButton.SetOffset(new Vector3(uiButton.offset.x, 0.5f, 0f));
			}
			uiButton.UpdateCamera();
			if (uiButtonSelected != null) {
				uiButtonSelected.height = _height;
				if (_height % 2f == 0) {
					uiButtonSelected.SetOffset(new Vector3(uiButtonSelected.offset.x, 0f, 0f));
				} else {
					uiButtonSelected.SetOffset(new Vector3(uiButtonSelected.offset.x, 0.5f, 0f));
				}
				uiButtonSelected.UpdateCamera();
			}
		}
	}
	
	
	public bool tapEnabled {
		get { return _tapEnabled; }
		set { _tapEnabled = value; }
	}
	/// <summary>
	/// Write-only and sets both buttons, so uiButtonSelected must be assigned before this is used.
	/// </summary>
	public bool controlIsEnabled {
		set {
			uiButton.controlIsEnabled = value;
			uiButtonSelected.controlIsEnabled = value;
		}
	}
	
	public void Awake() {
		_height = uiButton.height;
		_width = uiButton.width;
	}

	public void Start() {
		uiButton.soundOnClick = The.One.soundMgr.buttonSource;
		if (uiButtonSelected != null) {
			uiButtonSelected.soundOnClick = The.One.soundMgr.buttonSource;
			// Only the normal state is visible at start.
			uiButtonSelected.gameObject.SetActive(false);
		}
		uiButton.gameObject.SetActive(true);
	}
	
	public void Reset() {
		_tapEnabled = true;
		if (uiButtonSelected != null) {
			uiButtonSelected.gameObject.SetActive(false);
		}
		uiButton.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Returns to the normal state without notifying CalculatorLogic, unlike ActiveTapped.
	/// </summary>
	public void Deselect() {
		if (uiButtonSelected != null) {
			uiButtonSelected.gameObject.SetActive(false);
		}
		uiButton.gameObject.SetActive(true);
		uiButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
	}

	public void Tapped() {
		if (tapEnabled && mode == Mode.Toggle) {
			uiButton.gameObject.SetActive(false);
			if (uiButtonSelected != null) {
				uiButtonSelected.gameObject.SetActive(true);
			} else {
				Debug.LogWarning("toggle button is missing a selected state button");
			}
			// Tapped and ActiveTapped both pass only this button, with no flag for which way the
			// toggle went.
			calculatorLogic.OperatorButtonTapped(this);
		}
	}

	public void ActiveTapped() {
		if (tapEnabled && mode == Mode.Toggle) {
			uiButtonSelected.gameObject.SetActive(false);
			if (uiButtonSelected != null) {
				uiButton.gameObject.SetActive(true);
			} else {
				Debug.LogWarning("toggle button is missing a selected state button");
			}
			calculatorLogic.OperatorButtonTapped(this);
		}
	}
	
	public void AnimateAppear() {
		StartCoroutine(AnimateAppearLoop());
	}
	
	public IEnumerator AnimateAppearLoop() {
		labelGO.SetActive(false);
		// Sets the UIButton directly, so the cached _width and _height stay as the growth targets.
		uiButton.width = 1f;
		uiButton.height = 1f;
		uiButton.UpdateCamera();
		float animTime = .15f;
		yield return null;
		float i = 1f;
		while (i < _width) {
			// Each frame adds deltaTime/0.15 of the full width. Width 57 at a deltaTime of 0.0167
			// grows about 6.3 per frame and finishes in about nine frames.
			i += (Time.deltaTime / animTime) * _width;
			uiButton.width = Mathf.Round(Mathf.Min(i, _width));
			uiButton.UpdateCamera();		
			yield return null;
		}
		yield return null;
		animTime = .1f;
		i = 1f;
		// Height grows only after width is done, at the faster 0.1 second rate; the label
		// reappears once both finish.
		while (i < _height) {
			i += (Time.deltaTime / animTime) * _height;
			uiButton.height = Mathf.Round(Mathf.Min(i, _height));
			uiButton.UpdateCamera();		
			yield return null;			
		}
		labelGO.SetActive(true);
	}
}
