/*
 * Moves the game from menus into a battle along three coroutine paths: a fresh match, a resumed
 * autosaved match, and a resumed victory debrief. Each path closes the versus doors and stamps
 * _doorClosedAt. It then hides menus and readies or restores battle state behind the doors, and
 * waits until the doors have been shut for at least _minDoorCloseTime seconds. Only then does it
 * open them and switch the music through ChangeMusic. All collaborators are reached through
 * The.One, and deckNameToLoad picks the player's stored deck for non-tutorial fresh matches.
 */
using UnityEngine;
using System.Collections;

public class BattleTransitionManager : MonoBehaviour {
/// <summary>
/// Key prefix for player-pref decks: a fresh match loads numerals from deckNameToLoad + "_numerals"
/// and cards from deckNameToLoad itself.
/// </summary>
public string deckNameToLoad { get; set; }

/// <summary>
/// Time.time at the moment the door-close coroutine finished; each transition reads it back to
/// compute the remaining wait.
/// </summary>
float _doorClosedAt;
/// <summary>
/// Minimum seconds the doors stay shut. If setup took 0.5 s, the wait is 2 - 0.5 = 1.5 s; if it
/// took 3 s, the result is negative and there is no wait.
/// </summary>
float _minDoorCloseTime = 2;

public void Awake() {
	deckNameToLoad = "player1_deck1";
}

/// <summary>
/// Stops every coroutine started on this component, including a transition in progress, then
/// releases assets no longer referenced.
/// </summary>
public void Reset() {
	StopAllCoroutines();
	Resources.UnloadUnusedAssets();
}

/// <summary>
/// Fades out the main theme, waits one second, then restarts the battle theme; callers yield on it,
/// so their later steps run after the swap.
/// </summary>
public IEnumerator ChangeMusic() {
	The.One.soundMgr.FadeOutTheme( SoundMgr.SoundName.ThemeMain );
	yield return new WaitForSeconds( 1 );
	The.One.soundMgr.RestartLoopedTheme( SoundMgr.SoundName.ThemeBattle );
}

public IEnumerator TransitionIntoBattle() {
	The.One.gameMgr.isGameOver = false;
	The.One.gameLogMgr.WriteLine( "PLAYER 1 started a match with " + The.One.gameMgr.opposingCommanderVersusName );
	// Yielding on the door coroutine keeps the resets and layout below hidden until the doors are
	// fully shut.
	yield return The.One.vs.StartCoroutine( The.One.vs.CloseDoors() );
	_doorClosedAt = Time.time;

	The.One.optionsMenu.Hide();
	The.One.UnloadBattleConfirm();
	
	The.One.battleMgr.InitLayout();
	The.One.persistenceMgr.LoadPrefs();
	
	// Every battle component is reset before decks load and the AI starts, so nothing from a
	// previous match leaks in.
	The.One.battleMgr.battlefield.Reset();
	The.One.battleMgr.dashboard.Reset();
	The.One.battleMgr.CommanderBlue.Reset();
	The.One.battleMgr.CommanderYellow.Reset();
	The.One.battleMgr.turnMgr.Reset();
	The.One.battleMgr.scoreMgr.Reset();
	The.One.medalMgr.Reset();
	The.One.battleMgr.cardHand.Reset();
	The.One.battleMgr.cardHandYellow.Reset();
	The.One.battleMgr.calculordRatingMgr.Reset();
	The.One.battleMgr.calcLogic.Reset();
	
	The.One.UnloadTitle();
	The.One.UnloadMainMenu();
	The.One.expandedCard.Hide();
	
	The.One.battleMgr.deploymentMgr.HideLaneButtons();
	The.One.speechMgr.HideAllSpeech();
	
	Util.CenterOnScreen( The.One.battleMgr.gameObject );
	
	PositionStarfieldForBattle();
	
	The.One.battleMgr.AI.StartCombat();

	// The tutorial fixes blue's max HP at 10; other matches take it from the player's level info.
	The.One.battleMgr.CommanderBlue.maxHp = The.One.gameMgr.isTutorial ? 10 : The.One.xpMgr.levelInfo.startingHealth;
	The.One.battleMgr.CommanderBlue.avatar.Idle();
	
	The.One.battleMgr.CommanderYellow.maxHp = The.One.battleMgr.AI.commanderInfo.hp;
	The.One.battleMgr.CommanderYellow.avatar.Idle();

	// Tutorial decks load from CSV as coroutines that are waited on; other matches read stored
	// decks synchronously.
	if (The.One.gameMgr.isTutorial) {
		yield return StartCoroutine( The.One.battleMgr.calcLogic.LoadCSVDeck( "TUTORIAL NUMERALS" ) );
		yield return StartCoroutine( The.One.battleMgr.cardPileMgr.LoadCSVDeck( "STARTER DECK", Team.BlueTeam ) );
	} else {
		The.One.battleMgr.calcLogic.LoadPlayerPrefDeck( deckNameToLoad + "_numerals" );
		The.One.battleMgr.cardPileMgr.LoadPlayerPrefDeck( deckNameToLoad, Team.BlueTeam );
	}
	
	// The yellow deck is the CSV deck named after the opposing commander's sprite name.
	yield return StartCoroutine( The.One.battleMgr.cardPileMgr.LoadCSVDeck( The.One.gameMgr.opposingCommanderSpriteName, Team.YellowTeam ) );
	
	// Tops the bomb effect pool up to 40 children from Prefabs/ plus the pool's prefab path; a
	// pool already at 40 or more gets nothing new.
	while ( The.One.bombEffectPool.gameObject.transform.childCount < 40 )
		The.One.bombEffectPool.Add( (GameObject)Instantiate(Resources.Load("Prefabs/" + The.One.bombEffectPool.prefabPath)) );

	// ShadowNerd starts with a SHADOW BUNKER at Midway in each of lanes A, B and C.
	if ( The.One.gameMgr.opposingCommander == EnemyCommander.ShadowNerd ) {
		The.One.battleMgr.battlefield.PlaceTroop( Team.YellowTeam, The.One.csvMgr.GetCard("SHADOW BUNKER"), LaneID.A, ZoneID.Midway );
		The.One.battleMgr.battlefield.PlaceTroop( Team.YellowTeam, The.One.csvMgr.GetCard("SHADOW BUNKER"), LaneID.B, ZoneID.Midway );
		The.One.battleMgr.battlefield.PlaceTroop( Team.YellowTeam, The.One.csvMgr.GetCard("SHADOW BUNKER"), LaneID.C, ZoneID.Midway );
	}
	
	var leaveDoorClosedHowLong = _minDoorCloseTime - (Time.time - _doorClosedAt);
	if (leaveDoorClosedHowLong > 0)
		yield return new WaitForSeconds(leaveDoorClosedHowLong);

	// OpenDoors is started without yielding, so HP increments and the tutorial begin while the
	// doors animate.
	The.One.vs.StartCoroutine( The.One.vs.OpenDoors() );
	The.One.battleMgr.CommanderBlue.StartIncrementingHp();
	The.One.battleMgr.CommanderYellow.StartIncrementingHp();
	
	if (The.One.gameMgr.isTutorial) {
		StartCoroutine( The.One.battleMgr.tutorialMgr.DoTutorial() );
	}
	
	yield return StartCoroutine( ChangeMusic() );
	
	The.One.battleMgr.dashboard.optionButton.controlIsEnabled = true;
	
	// Outside the tutorial both hands deal at once, one frame passes, then the deployment phase
	// begins with yellow.
	if (!The.One.gameMgr.isTutorial) {
		StartCoroutine( The.One.battleMgr.cardHand.Deal() );
		StartCoroutine( The.One.battleMgr.cardHandYellow.Deal() );
		yield return null;
		StartCoroutine( The.One.battleMgr.turnMgr.BeginDeploymentPhase( Team.YellowTeam ) );
	}
}

public IEnumerator TransitionIntoSavedBattle() {
	The.One.persistenceMgr.LoadPrefs();
	// Game-level state is restored first because later steps read the opposing commander and
	// tutorial flag; a second reader is opened below for the battle components.
	using (var gameReader = The.One.persistenceMgr.GetAutoSaveReader()) {
		The.One.gameMgr.RestoreState( gameReader );
	}
	The.One.gameMgr.isGameOver = false;
	
	yield return null;
	
	yield return The.One.vs.StartCoroutine( The.One.vs.CloseDoors() );
	_doorClosedAt = Time.time;
	
	The.One.optionsMenu.Hide();
	
	The.One.battleMgr.InitLayout();
	PositionStarfieldForBattle();

	The.One.UnloadMainMenu();
	The.One.expandedCard.Hide();
	
	The.One.battleMgr.deploymentMgr.HideLaneButtons();
	The.One.speechMgr.HideAllSpeech();
	
	yield return null;

	Util.CenterOnScreen( The.One.battleMgr.gameObject );
	
	// Unlike the fresh path, the AI is reset here as well, ahead of the restore from the autosave.
	The.One.battleMgr.battlefield.Reset();
	The.One.battleMgr.dashboard.Reset();
	The.One.battleMgr.CommanderBlue.Reset();
	The.One.battleMgr.CommanderYellow.Reset();
	The.One.battleMgr.turnMgr.Reset();
	The.One.battleMgr.scoreMgr.Reset();
	The.One.medalMgr.Reset();
	The.One.battleMgr.cardHand.Reset();
	The.One.battleMgr.cardHandYellow.Reset();
	The.One.battleMgr.calculordRatingMgr.Reset();
	The.One.battleMgr.AI.Reset();
	The.One.battleMgr.calcLogic.Reset();
	
	// All battle components restore in this fixed sequence from one reader.
	using (var reader = The.One.persistenceMgr.GetAutoSaveReader()) {	
		The.One.battleMgr.battlefield.RestoreState( reader );
		The.One.battleMgr.CommanderBlue.RestoreState( reader );
		The.One.battleMgr.CommanderYellow.RestoreState( reader );
		The.One.battleMgr.turnMgr.RestoreState( reader );
		The.One.battleMgr.scoreMgr.RestoreState( reader );
		The.One.medalMgr.RestoreState( reader );
		The.One.battleMgr.cardPileMgr.RestoreState( reader );
		The.One.battleMgr.cardHand.RestoreState( reader );
		The.One.battleMgr.cardHandYellow.RestoreState( reader );
		The.One.battleMgr.calculordRatingMgr.RestoreState( reader );
		The.One.battleMgr.AI.RestoreState( reader );
		The.One.battleMgr.calcLogic.RestoreState( reader );
	}
	The.One.gameLogMgr.WriteLine( "PLAYER 1 resumed a saved match with " + The.One.gameMgr.opposingCommanderVersusName );

	The.One.battleMgr.CommanderBlue.maxHp = The.One.gameMgr.isTutorial ? 10 : The.One.xpMgr.levelInfo.startingHealth;
	The.One.battleMgr.CommanderBlue.avatar.Idle();
	
	The.One.battleMgr.CommanderYellow.maxHp = The.One.battleMgr.AI.commanderInfo.hp;
	The.One.battleMgr.CommanderYellow.avatar.Idle();

	var leaveDoorClosedHowLong = _minDoorCloseTime - (Time.time - _doorClosedAt);
	if (leaveDoorClosedHowLong > 0)
		yield return new WaitForSeconds(leaveDoorClosedHowLong);

	The.One.vs.StartCoroutine( The.One.vs.OpenDoors() );
	
	yield return StartCoroutine( ChangeMusic() );
	
	// The dashboard is disabled during Combat, Advancement and Pushing, and enabled in any other
	// phase.
	switch( The.One.battleMgr.turnMgr.phase ) {
		case TurnManager.Phase.Combat:
		case TurnManager.Phase.Advancement:
		case TurnManager.Phase.Pushing:
			The.One.battleMgr.dashboard.DisableAll();
			break;
		default:
			The.One.battleMgr.dashboard.EnableAll();
			break;
	}
	
	// If yellow held the turn when saved, the AI resumes by starting its PlayNextCard coroutine by
	// name.
	if (The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam) {
		The.One.battleMgr.AI.StartCoroutine( "PlayNextCard" );
	}
	
	// A save taken mid-push restarts the pushing phase after the doors open and music has changed.
	if (The.One.battleMgr.turnMgr.phase == TurnManager.Phase.Pushing) {
		The.One.battleMgr.turnMgr.BeginPushingPhase();
	}
}

public IEnumerator TransitionIntoSavedVictory() {
	The.One.persistenceMgr.LoadPrefs();
	// Game state for the victory path comes from "dbv.txt" rather than the autosave reader.
	using (var gameReader = ES2Reader.Create( "dbv.txt" )) {
		The.One.gameMgr.RestoreState( gameReader );
	}
	The.One.gameMgr.isGameOver = true;
	
	yield return null;
	
	yield return The.One.vs.StartCoroutine( The.One.vs.CloseDoors() );
	_doorClosedAt = Time.time;
	
	The.One.optionsMenu.Hide();
	
	The.One.UnloadMainMenu();
	The.One.expandedCard.Hide();
	
	The.One.battleMgr.deploymentMgr.HideLaneButtons();
	The.One.speechMgr.HideAllSpeech();
	
	// The battlefield object is moved off screen, since this path shows the debrief instead of the
	// board.
	Util.MoveOffScreen( The.One.battleMgr.gameObject );
	
	yield return null;
	
	using (var reader = ES2Reader.Create( "dbv.txt" )) {
		The.One.debrief.RestoreState( reader );
		The.One.battleMgr.turnMgr.RestoreState( reader );
		The.One.medalMgr.RestoreState( reader );
		The.One.battleMgr.scoreMgr.RestoreState( reader );
		The.One.battleMgr.calculordRatingMgr.RestoreState( reader );
	}

	var leaveDoorClosedHowLong = _minDoorCloseTime - (Time.time - _doorClosedAt);
	if (leaveDoorClosedHowLong > 0)
		yield return new WaitForSeconds(leaveDoorClosedHowLong);

	// The victory debrief starts before the doors open, so it is already running as they part.
	The.One.debrief.StartCoroutine( The.One.debrief.Victory() );
	The.One.vs.StartCoroutine( The.One.vs.OpenDoors() );
	
	yield return StartCoroutine( ChangeMusic() );
	
	The.One.battleMgr.dashboard.DisableAll();

	if (The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam && !The.One.gameMgr.isGameOver) {
		The.One.battleMgr.AI.StartCoroutine( "PlayNextCard" );
	}
}

/// <summary>
/// Shifts the starfield to a fixed offset per opposing commander; HateBit and ShadowNerd share (0,
/// 2000), and commanders not listed leave the position unchanged.
/// </summary>
public void PositionStarfieldForBattle() {
	switch (The.One.gameMgr.opposingCommander) {
		case EnemyCommander.SgtSlam:
			The.One.starfield.SetPosition(new Vector2(    0,  -100));
			break;
		case EnemyCommander.Fancybot:
			The.One.starfield.SetPosition(new Vector2(  200,  -400));
			break;
		case EnemyCommander.Stardog:
			The.One.starfield.SetPosition(new Vector2( -500,  -400));
			break;
		case EnemyCommander.CplKrak:
			The.One.starfield.SetPosition(new Vector2( -800,  -230));
			break;
		case EnemyCommander.Cytosinor:
			The.One.starfield.SetPosition(new Vector2( -600,   380));
			break;
		case EnemyCommander.SgtBlok:
			The.One.starfield.SetPosition(new Vector2(    0,     0));
			break;
		case EnemyCommander.Cosblast:
			The.One.starfield.SetPosition(new Vector2( -200,  -100));
			break;
		case EnemyCommander.Uracillon:
			The.One.starfield.SetPosition(new Vector2( -300,   550));
			break;
		case EnemyCommander.HateBit:
			The.One.starfield.SetPosition(new Vector2( 0, 2000));
			break;
		case EnemyCommander.ShadowNerd:
			The.One.starfield.SetPosition(new Vector2( 0, 2000));
			break;
	}
}

}
