/*
 * Wires the fight and option buttons to this component's methods and enables the dashboard
 * controls according to whose turn it is. The controls start disabled. When a turn starts,
 * StartTurnLoop waits for troop effect animations and then enables them on the blue team's turn.
 * The fight button hands control to the turn manager's advancement phase, and Escape toggles the
 * options menu.
 */
using UnityEngine;
using System.Collections;

public class Dashboard : MonoBehaviour {
	public UIButton optionButton;
	public UIButton fightButton;
	public UIButton clearButton;
	public DashboardButton addButton;
	public DashboardButton subtractButton;
	public DashboardButton multiplyButton;
		
	
	public void Awake() {
		// The buttons call back by method name, so renaming FightTapped or OptionTapped means
		// changing these strings too.
		fightButton.scriptWithMethodToInvoke = this;
		fightButton.methodToInvoke = "FightTapped";
		optionButton.scriptWithMethodToInvoke = this;
		optionButton.methodToInvoke = "OptionTapped";
		
		// The option button stays enabled here, unlike in DisableAll.
		fightButton.controlIsEnabled = false;
		clearButton.controlIsEnabled = false;
		addButton.controlIsEnabled = false;
		subtractButton.controlIsEnabled = false;
		multiplyButton.controlIsEnabled = false;
	}
	
	public void Start() {
		
	}
	
	public void Update() {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			// The menu counts as shown when its overlay button sits at world y 0. Any other y
			// opens it; otherwise changes are saved before the menu hides.
			if (The.One.optionsMenu.overlayButton.transform.position.y != 0f) {
				The.One.optionsMenu.Show();
			} else {
				The.One.optionsMenu.SaveChanges();
				The.One.optionsMenu.Hide();
			}
		}
	}
	
	public void OptionTapped() {
		The.One.optionsMenu.Show();
	}
	
	public void Reset() {
		DisableAll();
	}
	
	public void DisableAll() {
		optionButton.controlIsEnabled = false;
		fightButton.controlIsEnabled = false;
		addButton.controlIsEnabled = false;
		subtractButton.controlIsEnabled = false;
		multiplyButton.controlIsEnabled = false;
		clearButton.controlIsEnabled = false;
	}
	
	public void EnableAll() {
		optionButton.controlIsEnabled = true;
		fightButton.controlIsEnabled = true;
		addButton.controlIsEnabled = true;
		subtractButton.controlIsEnabled = true;
		multiplyButton.controlIsEnabled = true;
		clearButton.controlIsEnabled = true;
	}

	public void FightTapped() {
		// Acts only while the button is enabled, the blue team is current and the phase is
		// Deployment. In a tutorial the tutorial manager is told first, then the advancement phase
		// coroutine starts.
		if (fightButton.controlIsEnabled && The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam && The.One.battleMgr.turnMgr.phase == TurnManager.Phase.Deployment) {
			if (The.One.gameMgr.isTutorial) {
				The.One.battleMgr.tutorialMgr.FightButtonTappedEventHandler();
			}
			StartCoroutine(The.One.battleMgr.turnMgr.BeginAdvancementPhase());
		}
	}

	public void TurnStartedEventHandler() {
		StartCoroutine(StartTurnLoop());
	}



	public IEnumerator StartTurnLoop() {
		// One frame passes first, then all troop effect animations must finish before controls are
		// enabled. The option button is not touched here.
		yield return null;

		yield return StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());

		if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam && !The.One.gameMgr.isOnRailsTutorial) {
			fightButton.controlIsEnabled = true;
			clearButton.controlIsEnabled = true;
			addButton.controlIsEnabled = true;
			subtractButton.controlIsEnabled = true;
			multiplyButton.controlIsEnabled = true;
		}
	}
}
