/*
 * Runs the post-battle debrief screen. Victory or Defeat resets the panel, centres it, shows the
 * opposing commander's portrait and theme, then runs DisplayResults. On a win, DisplayResults
 * drops three loot cards through DropCard and totals XP from card surplus, combat or tutorial
 * points, turn-based victory points and two multipliers. It then awards medals and level-ups and
 * saves progress; on a defeat it only waits. Dropped card names are kept in _droppedCardNames and
 * written and read by SaveState and RestoreState, so an interrupted victory replays the same drops
 * without adding them to the library again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class Debrief : MonoBehaviour
{
	public GameObject enemyGO;
	public SpriteText avatarSpeechText;
	public GameObject defeatGO;
	public UIButton redHazeButton;
	/// <summary>
	/// Defeat indexes this array by (int)opposingCommander, so it needs a non-null entry for every
	/// commander that can be fought; only Reset tolerates null entries.
	/// </summary>
	public PackedSprite[] victoriousPortraits;
	public GameObject tapAnywhereLabelGO; // tap anywhere to continue
	public UIButton tapAnywhereButton; // tap anywhere to continue
	// victory sprites/text
	public GameObject victoryGO;
	public BTButton blueBackground;
	public BTButton scoreboardBackground;
	public PackedSprite victoryBanner;
	public GameObject lootGO;
	public SpriteText extraLootLabel;//the text over the extra card
	public UIButton MainMenuButton;
	public UIButton FunClubJoinButton;
	/// <summary>
	/// Victory indexes this array by (int)opposingCommander, with the same requirement as
	/// victoriousPortraits.
	/// </summary>
	public PackedSprite[] defeatedPortraits;
	// victory medals
	public List<PackedSprite> medalSprites; // PackedSprite objects for medals
	public List<SpriteText> medalTexts; // medal text labels
	public List<SpriteText> medalTextsMini;

	public List<PackedSprite> newMedalSprites; // PackedSprite objects for new player medals
	// combat/victory points lines
	public SpriteText combatPointsText;
	public SpriteText combatPointsTextMini;
	public SpriteText victoryPointsText;
	public SpriteText victoryPointsTextMini;
	public GameObject numberCardPrefab;
	public GameObject levelUpGO;
	public SpriteText levelUpNewLevelText;
	public SpriteText levelUpLootText;
	// final score lines
	public SpriteText finalScoreLeftText;
	public SpriteText finalScoreRightText;

	public GameObject clubButton;

	// non-serialized fields
	bool _isVictory;
	/// <summary>
	/// Counts DropCard calls for one loot slot, including its retries; DisplayResults sets it to 0
	/// before each slot, and DropCard changes behaviour past 100 and 150.
	/// </summary>
	int _recursionCount = 0;

	/// <summary>
	/// Order matters: indices 0 to 2 are the three loot slots and index 3 is the level-20 extra
	/// card, matching how DisplayResults reads them back.
	/// </summary>
	List<string> _droppedCardNames = new List<string>();
	/// <summary>
	/// Cards popped from combatCardPool for display; Reset hands each one back to the pool.
	/// </summary>
	List<CombatCard> _droppedCards = new List<CombatCard>();
	/// <summary>
	/// Filled with three slot positions in DisplayResults and emptied by Reset, so Reset must run
	/// before each display or indices 0 to 2 would point at old entries.
	/// </summary>
	List<Vector2> _cardPositions = new List<Vector2>();

	/// <summary>
	/// The method names are given as strings, so they must match LevelSelectTapped and
	/// FunClubJoinTapped below; the tap-anywhere button reuses the main-menu handler.
	/// </summary>
	public void Awake()
	{
		MainMenuButton.scriptWithMethodToInvoke = this;
		MainMenuButton.methodToInvoke = "LevelSelectTapped";

		FunClubJoinButton.scriptWithMethodToInvoke = this;
		FunClubJoinButton.methodToInvoke = "FunClubJoinTapped";

		tapAnywhereButton.scriptWithMethodToInvoke = this;
		tapAnywhereButton.methodToInvoke = "LevelSelectTapped";

		Reset();
	}

	public void SaveState( ES2Writer writer )
	{
		// The key must match the one in RestoreState.
		writer.Write( _droppedCardNames, "db-dcns" );
	}

	public void RestoreState( ES2Reader reader )
	{
		// Replaces the list outright, and DisplayResults then treats each entry as a fixed name
		// for its slot rather than rolling a new drop.
		_droppedCardNames = reader.ReadList<string>( "db-dcns" );
	}

	public void InitLayout()
	{
		// Pins the enemy object to the top edge of the magnified screen, keeping its own depth.
		enemyGO.transform.localPosition = new Vector3( 0,
			The.One.mainCamera.screenHalfHeightMagnified,
			enemyGO.transform.localPosition.z );

		// On a squished screen the mini point labels are shown instead of the full-size ones;
		// DisplayResults writes both, so either can be visible.
		if( The.One.mainCamera.isSquished )
		{
			combatPointsText.gameObject.SetActive( false );
			combatPointsTextMini.gameObject.SetActive( true );
			victoryPointsText.gameObject.SetActive( false );
			victoryPointsTextMini.gameObject.SetActive( true );
		}
		else
		{
			combatPointsTextMini.gameObject.SetActive( false );
			combatPointsText.gameObject.SetActive( true );
			victoryPointsTextMini.gameObject.SetActive( false );
			victoryPointsText.gameObject.SetActive( true );
		}

		// Negative half height puts the tap-anywhere label on the bottom edge.
		tapAnywhereLabelGO.transform.localPosition = new Vector3( 0,
			-The.One.mainCamera.screenHalfHeightMagnified,
			tapAnywhereLabelGO.transform.localPosition.z );
	}

	public void Reset()
	{
		if( ES2.Exists( "asg.txt" ) )
			ES2.Delete( "asg.txt" );

		Util.MoveOffScreen( gameObject );

		// Loot children are either numeral cards cloned from numberCardPrefab, which are
		// destroyed, or card shells, which are recycled.
		foreach( Transform child in lootGO.gameObject.transform )
		{
			if( child.name.Contains( "Numeral" ) )
				Destroy( child.gameObject );

			if( child.name.Contains( "CardShell" ) )
				child.gameObject.GetComponent<CombatCard>().Recycle();
		}
		_cardPositions = new List<Vector2>();

		foreach( PackedSprite medalSprite in medalSprites )
			medalSprite.gameObject.SetActive( false );
		foreach( SpriteText medalText in medalTexts )
			medalText.gameObject.SetActive( false );
		foreach( SpriteText medalText in medalTextsMini )
			medalText.gameObject.SetActive( false );
		foreach( PackedSprite medalSprite in newMedalSprites )
			medalSprite.gameObject.SetActive( false );

		// reset level up go
		levelUpGO.SetActive( false );

		avatarSpeechText.Text = string.Empty;

		combatPointsText.Text = string.Empty;
		combatPointsTextMini.Text = string.Empty;

		victoryPointsText.Text = string.Empty;
		victoryPointsTextMini.Text = string.Empty;

		levelUpLootText.Text = string.Empty;
		finalScoreLeftText.Text = string.Empty;
		finalScoreRightText.Text = string.Empty;
		extraLootLabel.gameObject.SetActive( false );
		MainMenuButton.gameObject.SetActive( false );
		clubButton.SetActive( false );

		// Returns every displayed drop to the shared pool before the tracking list is replaced.
		foreach( CombatCard card in _droppedCards )
			The.One.combatCardPool.Add( card.gameObject );
		_droppedCards = new List<CombatCard>();

		_isVictory = false;

		for( int i = 0; i < victoriousPortraits.Length; i++ )
			if( victoriousPortraits[i] != null )
				victoriousPortraits[i].gameObject.SetActive( false );

		for( int i = 0; i < defeatedPortraits.Length; i++ )
			if( defeatedPortraits[i] != null )
				defeatedPortraits[i].gameObject.SetActive( false );
	}

	public IEnumerator Victory()
	{
		// Saves the victory-in-progress state before Reset runs, and Reset deletes asg.txt.
		The.One.persistenceMgr.SaveVictoryInProgress();
		Reset();
		defeatGO.SetActive( false );
		victoryGO.SetActive( true );
		The.One.persistenceMgr.LoadPrefs();
		Util.CenterOnScreen( gameObject );

		_isVictory = true;

		The.One.soundMgr.StopAll();
		// Waits one frame after StopAll before the portrait and victory theme start.
		yield return null;
		// On a win the opposing commander is shown beaten; the speech coroutine is started but not
		// awaited, so it plays alongside the results.
		defeatedPortraits[(int)The.One.gameMgr.opposingCommander].gameObject.SetActive( true );
		The.One.soundMgr.PlayOneShot( SoundMgr.SoundName.ThemeVictory );
		StartCoroutine( The.One.speechMgr.DebriefSpeakAndWait( "DEFEAT" ) );

		yield return StartCoroutine( DisplayResults() );
	}

	public IEnumerator Defeat()
	{
		Reset();
		The.One.persistenceMgr.LoadPrefs();
		Util.CenterOnScreen( gameObject );

		// Makes the red haze 20 units larger than the magnified screen in each dimension so it
		// covers the edges.
		redHazeButton.width = The.One.mainCamera.screenWidthMagnified + 20f;
		redHazeButton.height = The.One.mainCamera.screenHeightMagnified + 20f;
		redHazeButton.UpdateCamera();

		defeatGO.SetActive( true );
		victoryGO.SetActive( false );

		_isVictory = false;

		The.One.soundMgr.StopAll();
		yield return null;
		victoriousPortraits[(int)The.One.gameMgr.opposingCommander].gameObject.SetActive( true );
		The.One.soundMgr.PlayOneShot( SoundMgr.SoundName.ThemeDefeat );
		StartCoroutine( The.One.speechMgr.DebriefSpeakAndWait( "VICTORY" ) );

		// With _isVictory false, DisplayResults only waits three seconds, so a defeat shows no
		// scores and never activates the main menu button.
		yield return StartCoroutine( DisplayResults() );
	}

	public IEnumerator DisplayResults()
	{
		yield return new WaitForSeconds( 3f );

		if( _isVictory )
		{
			// player level -- do level and multiplier before adding scores
			The.One.xpMgr.RefreshLevelInfo();
			// The level and the XP needed for the level after next are read before any XP is
			// added; the cap and the level-up loop compare against these.
			int levelBefore = The.One.xpMgr.levelInfo.level;
			int xpEarned = 0;
			int xpToAfterNext = The.One.xpMgr.NeededForLevelAfterNext();

			// card/numeral drops
			The.One.deckMgr.LoadLibrary();

			// Three slot x positions, about 80 units apart; numeral cards are drawn offset by (40,
			// -40) from these.
			_cardPositions.Add( new Vector2( -121, -1 ) );
			_cardPositions.Add( new Vector2( -40, -1 ) );
			_cardPositions.Add( new Vector2( 41, -1 ) );


			if( The.One.gameMgr.isTutorial )
			{
				// Tutorial drops are fixed names that are always added to the library, and their
				// surplus values are not added to xpEarned.
				_recursionCount = 0;
				DropCard( _cardPositions[0], false, "COMMANDO" );
				yield return new WaitForSeconds( 0.8f );
				_recursionCount = 0;
				DropCard( _cardPositions[1], false, "SMC GRUNT" );
				yield return new WaitForSeconds( 0.8f );
			}
			else
			{
				_recursionCount = 0;
				string cardNameToDrop = string.Empty;
				bool addToLibrary = true;
				// A saved name from an earlier run takes this slot and is not added again. For
				// example, with two saved names, slots one and two replay and slot three rolls a
				// fresh drop.
				if( _droppedCardNames.Count > 0 )
				{
					cardNameToDrop = _droppedCardNames[0];
					addToLibrary = false;
				}

				xpEarned += DropCard( _cardPositions[0], false, cardNameToDrop, CardRarity.None, addToLibrary );
				yield return new WaitForSeconds( 0.8f );
				_recursionCount = 0;
				cardNameToDrop = string.Empty;
				addToLibrary = true;
				if( _droppedCardNames.Count > 1 )
				{
					cardNameToDrop = _droppedCardNames[1];
					addToLibrary = false;
				}
				xpEarned += DropCard( _cardPositions[1], false, cardNameToDrop, CardRarity.None, addToLibrary );
				yield return new WaitForSeconds( 0.8f );
				_recursionCount = 0;
				cardNameToDrop = string.Empty;
				addToLibrary = true;
				if( _droppedCardNames.Count > 2 )
				{
					cardNameToDrop = _droppedCardNames[2];
					addToLibrary = false;
				}
				// Only the third slot passes funClub true; without the funclub SKU, DropCard shows
				// the club button there instead of dropping.
				xpEarned += DropCard( _cardPositions[2], true, cardNameToDrop, CardRarity.None, addToLibrary );
				yield return new WaitForSeconds( 0.8f );
			}

			if( The.One.gameMgr.isTutorial )
			{
				int tutorialPointsAmount = 0;
				// Tutorial points are granted only the first time; afterwards the line shows 0.
				if( !The.One.persistenceMgr.tutorialPointsGot )
					tutorialPointsAmount = (int)Math.Ceiling( The.One.csvMgr.scoreAmountDict["TUTORIAL"] );

				xpEarned += tutorialPointsAmount;
				combatPointsText.Text = "TUTORIAL COMPLETE: " + tutorialPointsAmount;
				combatPointsTextMini.Text = "TUTORIAL COMPLETE: " + tutorialPointsAmount;
				The.One.persistenceMgr.tutorialPointsGot = true;
			}
			else
			{
				xpEarned += The.One.battleMgr.scoreMgr.currentScore;
				combatPointsText.Text = "COMBAT POINTS: " + The.One.battleMgr.scoreMgr.currentScore;
				combatPointsTextMini.Text = "COMBAT POINTS: " + The.One.battleMgr.scoreMgr.currentScore;
			}
			The.One.soundMgr.PlayOneShot( SoundMgr.SoundName.DebriefScore );

			yield return new WaitForSeconds( 0.12f );
			if( !The.One.gameMgr.isTutorial )
			{
				victoryPointsText.Text = "TURN " + The.One.battleMgr.turnMgr.currentTurnCounts[(int)Team.BlueTeam] + " VICTORY: ";
				victoryPointsTextMini.Text = "TURN " + The.One.battleMgr.turnMgr.currentTurnCounts[(int)Team.BlueTeam] + " VICTORY: ";
				int victoryPoints = 0;

				// Turn counts from 2 to 10 build the key directly, so turn 4 reads VICTORY_IN_4; a
				// count of 1 or less uses VICTORY_IN_1 and anything above 10 uses
				// VICTORY_IN_OVER_10.
				if( The.One.battleMgr.turnMgr.currentTurnCounts[(int)Team.BlueTeam] > 1 && The.One.battleMgr.turnMgr.currentTurnCounts[(int)Team.BlueTeam] <= 10 )
				{
					victoryPoints = (int)Math.Ceiling( The.One.csvMgr.scoreAmountDict["VICTORY_IN_" + The.One.battleMgr.turnMgr.currentTurnCounts[(int)Team.BlueTeam]] );
				}
				else if( The.One.battleMgr.turnMgr.currentTurnCounts[(int)Team.BlueTeam] > 10 )
				{
					victoryPoints = (int)Math.Ceiling( The.One.csvMgr.scoreAmountDict["VICTORY_IN_OVER_10"] );
				}
				else
				{
					victoryPoints = (int)Math.Ceiling( The.One.csvMgr.scoreAmountDict["VICTORY_IN_1"] );
				}

				xpEarned += victoryPoints;

				victoryPointsText.Text += victoryPoints.ToString();

				victoryPointsTextMini.Text += victoryPoints.ToString();


				The.One.soundMgr.PlayOneShot( SoundMgr.SoundName.DebriefScore );
				yield return new WaitForSeconds( 0.12f );


				// checks to see if we've collected all cards (for medals)
				if( !The.One.medalMgr.medalsWon[The.One.gameMgr.opposingCommander].Contains( "COLLECTOR" ) || !The.One.medalMgr.medalsWon[The.One.gameMgr.opposingCommander].Contains( "EPIC COLLECTOR" ) )
				{
					List<string> allEligibleCards = The.One.csvMgr.GetCardNamesByOwner( The.One.gameMgr.opposingCommanderSpriteName );
					Dictionary<string, int> libraryCopy = The.One.deckMgr.LoadLibraryDict();

					if( !The.One.medalMgr.medalsWon[The.One.gameMgr.opposingCommander].Contains( "COLLECTOR" ) )
					{
						// Walks backwards so that RemoveAt does not shift entries still to be
						// checked; any eligible card left over is one the player does not own.
						for( int i = allEligibleCards.Count - 1; i >= 0 ; i-- )
						{
							if( libraryCopy.ContainsKey( allEligibleCards[i] ) )
								allEligibleCards.RemoveAt( i );
						}

						if( allEligibleCards.Count == 0 )
							The.One.medalMgr.isCollector = true;
					}
					else if( !The.One.medalMgr.medalsWon[The.One.gameMgr.opposingCommander].Contains( "EPIC COLLECTOR" ) )
					{
						for( int i = allEligibleCards.Count - 1; i >= 0; i-- )
						{
							// For the epic medal a card counts as collected only when the library
							// holds at least three copies.
							if( libraryCopy.ContainsKey( allEligibleCards[i] ) && libraryCopy[allEligibleCards[i]] >= 3 )
								allEligibleCards.RemoveAt( i );
						}

						if( allEligibleCards.Count == 0 )
							The.One.medalMgr.isEpicCollector = true;
					}

				}

				The.One.medalMgr.AwardMedals();

				// medals
				for( int i = 0; i < The.One.medalMgr.medalsAwardedThisBattle.Count && i < medalSprites.Count; i++ )
				{
					medalTexts[i].gameObject.SetActive( !The.One.mainCamera.isSquished );
					medalTextsMini[i].gameObject.SetActive( The.One.mainCamera.isSquished );
					medalSprites[i].gameObject.SetActive( true );
					medalSprites[i].PlayAnim( The.One.medalMgr.medalsAwardedThisBattle[i] );
					medalTexts[i].Text = The.One.medalMgr.medalsAwardedThisBattle[i];
					medalTextsMini[i].Text = The.One.medalMgr.medalsAwardedThisBattle[i];

					The.One.soundMgr.PlayOneShot( SoundMgr.SoundName.DebriefScore );
					yield return new WaitForSeconds( 0.12f );
				}
			}

			// reset medalMgr
			The.One.medalMgr.Reset();
			// The left column holds labels and the right column holds values, and each line is
			// ended with a newline so the two columns stay aligned.
			finalScoreLeftText.Text = "XP SUBTOTAL:";
			finalScoreLeftText.Text += System.Environment.NewLine;
			The.One.soundMgr.PlayOneShot( SoundMgr.SoundName.DebriefScore );
			yield return new WaitForSeconds( 0.12f );
			finalScoreRightText.Text += xpEarned;
			finalScoreRightText.Text += System.Environment.NewLine;
			The.One.soundMgr.PlayOneShot( SoundMgr.SoundName.DebriefScore );
			yield return new WaitForSeconds( 0.12f );
			finalScoreLeftText.Text += "CALCULORD RATING OF " + The.One.battleMgr.calculordRatingMgr.calculordRating.ToString() + ":";
			finalScoreLeftText.Text += System.Environment.NewLine;
			The.One.soundMgr.PlayOneShot( SoundMgr.SoundName.DebriefScore );
			yield return new WaitForSeconds( 0.12f );
			// The rating is clamped to 0 to 18 before building the key, so a rating of 25 reads
			// CALCULORD_RATING_18.
			float calculordRatingMultiplier = The.One.csvMgr.scoreAmountDict["CALCULORD_RATING_" + Mathf.Clamp( The.One.battleMgr.calculordRatingMgr.calculordRating, 0, 18 )];

			// Math.Round uses banker's rounding, so 250 × 1.2 gives 300, while a product of 2.5
			// rounds to 2.
			xpEarned = Convert.ToInt32( Math.Round( xpEarned * calculordRatingMultiplier ) );
			finalScoreRightText.Text += "X " + calculordRatingMultiplier.ToString();
			finalScoreRightText.Text += System.Environment.NewLine;
			The.One.soundMgr.PlayOneShot( SoundMgr.SoundName.DebriefScore );
			yield return new WaitForSeconds( 0.12f );

			// Tutorial wins use a level multiplier of 1; otherwise the multiplier is looked up per
			// opposing commander in the current level info.
			float levelMultiplier = 1;
			if( !The.One.gameMgr.isTutorial )
				levelMultiplier = The.One.xpMgr.levelInfo.multiplier[The.One.gameMgr.opposingCommander];

			finalScoreLeftText.Text += "PLAYER LEVEL MODIFIER:";
			finalScoreLeftText.Text += System.Environment.NewLine;
			The.One.soundMgr.PlayOneShot( SoundMgr.SoundName.DebriefScore );
			yield return new WaitForSeconds( 0.12f );

			xpEarned = Convert.ToInt32( Math.Round( xpEarned * levelMultiplier ) );
			finalScoreRightText.Text += "X " + levelMultiplier;
			finalScoreRightText.Text += System.Environment.NewLine;

			// If the earned XP is more than what is needed to reach the level after next, and the
			// player is below level 20, only one less than that amount is added. This stops the
			// player just short of that level. The displayed total still shows the uncapped
			// xpEarned.
			if( xpEarned > xpToAfterNext && levelBefore < 20 ) // if we earn more xp than the expected xp to next 2 levels
			{
				The.One.xpMgr.AddXP( xpToAfterNext - 1 );
			}
			else
			{
				The.One.xpMgr.AddXP( xpEarned );
			}

			// Level info is refreshed after AddXP so that levelAfter reflects the XP just granted.
			The.One.xpMgr.RefreshLevelInfo();
			int levelAfter = The.One.xpMgr.levelInfo.level;

			The.One.soundMgr.PlayOneShot( SoundMgr.SoundName.DebriefScore );
			yield return new WaitForSeconds( 0.12f );

			finalScoreLeftText.Text += System.Environment.NewLine;
			finalScoreLeftText.Text += "TOTAL XP EARNED:";
			The.One.soundMgr.PlayOneShot( SoundMgr.SoundName.DebriefScore );
			yield return new WaitForSeconds( 0.12f );
			finalScoreRightText.Text += System.Environment.NewLine;
			finalScoreRightText.Text += xpEarned;
			The.One.soundMgr.PlayOneShot( SoundMgr.SoundName.DebriefScore );
			yield return new WaitForSeconds( 0.12f );


			if( levelAfter > levelBefore && levelAfter <= 20 )
			{
				// Shows each level gained in turn. For example, going from 5 to 7 shows 6, pauses
				// 1.5 seconds, then shows 7 with no trailing pause.
				for( int i = levelBefore + 1; i <= levelAfter; i++ )
				{
					levelUpGO.SetActive( true );
					XPLevel xpLevel = The.One.csvMgr.GetLevel( i );
					levelUpNewLevelText.Text = xpLevel.level.ToString();
					levelUpLootText.Text = xpLevel.levelUpFlavorText;

					The.One.soundMgr.PlayOneShot( SoundMgr.SoundName.LevelUp );

					if( i != levelAfter ) // sometimes we can go up multiple levels at once
						yield return new WaitForSeconds( 1.5f );
				}

				// Reaching exactly level 20 adds TRAVEL HATEBIT straight to the saved library.
				if( levelAfter == 20 )
				{
					List<string> library = The.One.deckMgr.LoadLibrary();
					library.Add( "TRAVEL HATEBIT" );
					The.One.deckMgr.SaveLibrary( library );
				}
			}

			// Past level 20 an extra card drops instead. The fourth saved name, if any, replays
			// it, and stored XP is then set back to the level-20 threshold.
			if( levelAfter > 20 )
			{
				string cardNameToDrop = string.Empty;
				bool addToLibrary = true;
				if( _droppedCardNames.Count > 3 )
				{
					cardNameToDrop = _droppedCardNames[3];
					addToLibrary = false;
				}
				DropCardLvl20( cardNameToDrop, addToLibrary );
				The.One.persistenceMgr.xp = The.One.csvMgr.GetLevel( 20 ).xp;
				yield return new WaitForSeconds( 0.8f );
			}

			// Progress is saved before the dropped names are cleared and dbv.txt is deleted, and
			// only then is the way back to the menu shown.
			The.One.persistenceMgr.SavePrefs();
			_droppedCardNames = new List<string>();

			if( ES2.Exists( "dbv.txt" ) )
				ES2.Delete( "dbv.txt" );

			MainMenuButton.gameObject.SetActive( true );

		}
	}

	public void LevelSelectTapped()
	{
		StartCoroutine( LoadLevelSelectLoop() );
	}

	/// <summary>
	/// All three exit routines share one sequence: hide and reset the panel, fade both debrief
	/// themes, wait half a second, restart the main theme, then show the destination screen.
	/// </summary>
	public IEnumerator LoadLevelSelectLoop()
	{
		Util.MoveOffScreen( gameObject );
		Reset();

		The.One.soundMgr.FadeOutTheme( SoundMgr.SoundName.ThemeVictory );
		The.One.soundMgr.FadeOutTheme( SoundMgr.SoundName.ThemeDefeat );
		yield return new WaitForSeconds( 0.5f );
		The.One.soundMgr.RestartLoopedTheme( SoundMgr.SoundName.ThemeMain );

		The.One.mainMenu.Show();
	}

	public void DeckEditorTapped()
	{
		StartCoroutine( LoadDeckEditorLoop() );
	}

	public IEnumerator LoadDeckEditorLoop()
	{
		Util.MoveOffScreen( gameObject );
		Reset();

		The.One.soundMgr.FadeOutTheme( SoundMgr.SoundName.ThemeVictory );
		The.One.soundMgr.FadeOutTheme( SoundMgr.SoundName.ThemeDefeat );
		yield return new WaitForSeconds( 0.5f );
		The.One.soundMgr.RestartLoopedTheme( SoundMgr.SoundName.ThemeMain );

		The.One.deckEditor.Show();
	}

	public void FunClubJoinTapped()
	{
		StartCoroutine( LoadStoreLoop() );
	}

	public IEnumerator LoadStoreLoop()
	{
		Util.MoveOffScreen( gameObject );
		Reset();

		The.One.soundMgr.FadeOutTheme( SoundMgr.SoundName.ThemeVictory );
		The.One.soundMgr.FadeOutTheme( SoundMgr.SoundName.ThemeDefeat );
		yield return new WaitForSeconds( 0.5f );
		The.One.soundMgr.RestartLoopedTheme( SoundMgr.SoundName.ThemeMain );

		The.One.store.Show();
	}

	/// <summary>
	/// Drops one loot item at cardPosition and returns XP: a card's surplusValue, or 0 for
	/// numerals, empty results and the club teaser. A given cardName skips the rarity roll, and
	/// numeric names route to the numeral branch. Retries re-enter through recursion, tracked by
	/// _recursionCount, which the caller must zero first.
	/// </summary>
	public int DropCard( Vector3 cardPosition, bool funClub = false, string cardName = "", CardRarity rarity = CardRarity.None, bool addToLibrary = true )
	{
		Dictionary<CardRarity, float> rarityConfigDict = new Dictionary<CardRarity, float>();

		// Thresholds are cumulative upper bounds for one roll. With the default table, a roll of
		// 0.7 is above 0.65 and at most 0.83, so it gives Rare; under the UNDER SIEGE table the
		// same roll gives SuperRare.
		if( funClub && The.One.persistenceMgr.ownedSkus.Contains( "funclub" ) )
		{
			rarityConfigDict[CardRarity.Common] = 0.45f;
			rarityConfigDict[CardRarity.Rare] = 0.70f;
			rarityConfigDict[CardRarity.SuperRare] = 0.85f;
			rarityConfigDict[CardRarity.Numeral] = 1f;
		}
		else
		{
			// A club slot without the funclub SKU drops nothing, shows the club button and plays a
			// teaser.
			if( funClub )
			{
				clubButton.SetActive( true );
				The.One.soundMgr.PlayOneShot( SoundMgr.SoundName.ClubTeaser );
				return 0;
			}
			if( The.One.medalMgr.medalsAwardedThisBattle.Contains( "UNDER SIEGE" ) )
			{
				rarityConfigDict[CardRarity.Common] = 0.20f;
				rarityConfigDict[CardRarity.Rare] = 0.50f;
				rarityConfigDict[CardRarity.SuperRare] = 0.75f;
				rarityConfigDict[CardRarity.Numeral] = 1f;
			}
			else
			{
				rarityConfigDict[CardRarity.Common] = 0.65f;
				rarityConfigDict[CardRarity.Rare] = 0.83f;
				rarityConfigDict[CardRarity.SuperRare] = 0.92f;
				rarityConfigDict[CardRarity.Numeral] = 1f;
			}
		}

		float roll = UnityEngine.Random.Range( 0f, 1f );
		// The rarity is rolled only when neither a rarity nor a name is supplied; a supplied name
		// keeps rarity None.
		if( rarity == CardRarity.None && cardName == string.Empty )
		{
			if( roll <= rarityConfigDict[CardRarity.Common] )
				rarity = CardRarity.Common;
			else if( roll <= rarityConfigDict[CardRarity.Rare] )
				rarity = CardRarity.Rare;
			else if( roll <= rarityConfigDict[CardRarity.SuperRare] )
				rarity = CardRarity.SuperRare;
			else
				rarity = CardRarity.Numeral;
		}

		if( rarity != CardRarity.Numeral && cardName == string.Empty )
			cardName = The.One.csvMgr.GetRandomCardNameForOwnerAndRarity( The.One.gameMgr.opposingCommanderCardOwnerName, rarity );

		// Counted after the name is chosen and before any retry, so every recursive call advances
		// the counter.
		_recursionCount++;

		int numeralValue = 0;
		// TryParse leaves numeralValue at 0 for non-numeric names, so a numeric saved name such as
		// "7" takes the numeral branch.
		int.TryParse( cardName, out numeralValue );
		if( rarity == CardRarity.Numeral || numeralValue > 0 )
		{
			List<string> maxedNumeralStrings = new List<string>();
			// Numbers 1 to 100 of which the library already holds 8 or more are passed as
			// exclusions for the random number pick.
			for( int i = 1; i <= 100; i++ )
			{
				if( The.One.deckMgr.libraryNumeralIntDict.ContainsKey( i ) && The.One.deckMgr.libraryNumeralIntDict[i] >= 8 )
					maxedNumeralStrings.Add( i.ToString() );
			}

			// Numerals roll their own rarity: Rare, or SuperRare for a roll above 0.8, about one
			// time in five.
			CardRarity tempRarity = CardRarity.Rare;
			if( UnityEngine.Random.Range( 0f, 1f ) > 0.8f )
				tempRarity = CardRarity.SuperRare;

			string numberName = cardName;
			if( numberName == string.Empty )
				numberName = The.One.csvMgr.GetRandomNumberForOwnerAndRarity( The.One.gameMgr.opposingCommanderCardOwnerName, tempRarity, maxedNumeralStrings );


			if( numberName != string.Empty )
			{
				GameObject go = GameObject.Instantiate( numberCardPrefab ) as GameObject;
				go.GetComponent<UIButton>().Text = numberName;
				go.transform.parent = lootGO.transform;
				go.transform.localPosition = cardPosition + new Vector3( 40, -40, 0 );
				// Replayed numerals are shown only; new ones are added to the numeral library,
				// recorded and saved at once, so a resumed victory shows the same number.
				if( addToLibrary )
				{
					The.One.deckMgr.AddCardToNumeralLibrary( numberName );
					_droppedCardNames.Add( numberName );
					The.One.persistenceMgr.SaveVictoryInProgress();
				}
				The.One.soundMgr.PlayOneShot( SoundMgr.SoundName.CardLoot );

				return 0;
			}

			// When no number could be picked, the method retries from scratch with default
			// arguments until the counter reaches 150, then falls through with an empty name and
			// returns 0.
			if( _recursionCount < 150 )
				return DropCard( cardPosition, funClub );
		}
		else
		{
			// Past 100 calls, each call re-enters with forced Common; once the counter passes 150
			// the name is fixed to SMC GRUNT, which ends the recursion.
			if( _recursionCount > 150 )
			{
				cardName = "SMC GRUNT";
			}
			else if( _recursionCount > 100 )
			{
				return DropCard( cardPosition, funClub, string.Empty, CardRarity.Common );
			}

		}

		if( !cardName.Equals( string.Empty ) )
		{
			int count = 0;
			if( The.One.deckMgr.libraryDict.ContainsKey( cardName ) )
				count = The.One.deckMgr.libraryDict[cardName];

			bool copyOwned = false;
			// At three or more copies a DLC card is swapped for a fresh SuperRare drop; any other
			// card is shown as an owned copy and not added to the library.
			if( count >= 3 )
			{
				Card card = The.One.csvMgr.GetCard( cardName );
				if( card.isDlc )
					return DropCard( cardPosition, funClub, string.Empty, CardRarity.SuperRare, addToLibrary );

				copyOwned = true;
			}

			// The pooled card is tracked in _droppedCards so that Reset can return it.
			GameObject cardGO = The.One.combatCardPool.Pop();
			CombatCard combatCard = cardGO.GetComponent<CombatCard>();
			combatCard.tapEnabled = true;
			combatCard.doubleTapEnabled = true;
			combatCard.transform.parent = lootGO.transform;
			combatCard.transform.localPosition = cardPosition;
			_droppedCards.Add( combatCard );

			if( addToLibrary )
			{
				// Owned copies are not added to the library, but their name is still recorded so
				// that a replay shows the same card.
				if( !copyOwned )
				{
					The.One.deckMgr.AddCardToLibrary( cardName );
					The.One.deckMgr.LoadLibrary();
				}
				_droppedCardNames.Add( cardName );
				The.One.persistenceMgr.SaveVictoryInProgress();
			}

			combatCard.Configure( cardName, copyOwned, 80, 79 );
			The.One.soundMgr.PlayOneShot( SoundMgr.SoundName.CardLoot );
			// The configured card's surplusValue is what DisplayResults adds to xpEarned.
			return combatCard.surplusValue;
		}

		return 0;
	}

	/// <summary>
	/// Drops the extra level-20 card at a fixed spot. It picks randomly from non-owned-out cards in
	/// the first eligible list, falling back to the second list when the first is exhausted, and
	/// always returns 0. A supplied cardName is used only while its list is non-empty.
	/// </summary>
	public int DropCardLvl20( string cardName = "", bool addToLibrary = true )
	{
		List<string> finalCardList = The.One.csvMgr.GetAllEligibleCardNames( true ); // non-common

		// Removes cards the library already holds three or more copies of, so only cards still
		// short of three can drop.
		foreach( KeyValuePair<string, int> card in The.One.deckMgr.libraryDict )
		{
			if( finalCardList.Contains( card.Key ) && card.Value >= 3 )
				finalCardList.Remove( card.Key );
		}

		if( finalCardList.Count > 0 )
		{
			if( cardName == string.Empty )
				cardName = finalCardList[UnityEngine.Random.Range( 0, finalCardList.Count )];

			GameObject cardGO = The.One.combatCardPool.Pop();
			CombatCard combatCard = cardGO.GetComponent<CombatCard>();
			combatCard.tapEnabled = true;
			combatCard.doubleTapEnabled = true;
			combatCard.transform.parent = lootGO.transform;
			combatCard.transform.localPosition = new Vector3( -70, -77, combatCard.transform.localPosition.z );
			combatCard.Configure( cardName, false, 61, 65 );
			extraLootLabel.gameObject.SetActive( true );
			The.One.soundMgr.PlayOneShot( SoundMgr.SoundName.CardLoot );

			_droppedCards.Add( combatCard );
			if( addToLibrary )
			{
				The.One.deckMgr.AddCardToLibrary( cardName );
				The.One.deckMgr.LoadLibrary();
				_droppedCardNames.Add( cardName );
				The.One.persistenceMgr.SaveVictoryInProgress();
			}
		}
		else
		{
			// When every card in the first list is owned three times, the same filtering is
			// repeated on the list from GetAllEligibleCardNames(false).
			finalCardList = The.One.csvMgr.GetAllEligibleCardNames( false );
			foreach( KeyValuePair<string, int> card in The.One.deckMgr.libraryDict )
			{
				if( finalCardList.Contains( card.Key ) && card.Value >= 3 )
					finalCardList.Remove( card.Key );
			}

			if( finalCardList.Count > 0 )
			{
				if( cardName == string.Empty )
					cardName = finalCardList[UnityEngine.Random.Range( 0, finalCardList.Count )];

				GameObject cardGO = The.One.combatCardPool.Pop();
				CombatCard combatCard = cardGO.GetComponent<CombatCard>();
				combatCard.tapEnabled = true;
				combatCard.doubleTapEnabled = true;
				combatCard.transform.parent = lootGO.transform;
				combatCard.transform.localPosition = new Vector3( -70, -77, combatCard.transform.localPosition.z );
				combatCard.Configure( cardName, false, 61, 65 );
				extraLootLabel.gameObject.SetActive( true );
				The.One.soundMgr.PlayOneShot( SoundMgr.SoundName.CardLoot );

				_droppedCards.Add( combatCard );
				if( addToLibrary )
				{
					The.One.deckMgr.AddCardToLibrary( cardName );
					The.One.deckMgr.LoadLibrary();
					_droppedCardNames.Add( cardName );
					The.One.persistenceMgr.SaveVictoryInProgress();
				}
			}
			else
			{
				// With both lists exhausted, nothing is dropped and only a warning is logged.
				Debug.LogWarning( "already has all combat cards" );
			}
		}
		return 0;
	}
}
