/*
 * Builds a fixed developer battle against the HateBit commander. A coroutine resets the battle
 * managers and UI, starts AI combat, waits one frame, places a preset spread of blue and yellow
 * troops over the three lanes, and then hands the turn to blue in the deployment phase. Reset
 * stops that coroutine only if it was started on this component, and asks Unity to release unused
 * assets. Callers must run OpenDevBattlefield through StartCoroutine, since calling it directly
 * only creates the iterator.
 */
using UnityEngine;
using System.Collections;

public class BattlefieldTests : MonoBehaviour {

    // Functions ----------------------------------------------------------------

	public void Reset() {
		// StopAllCoroutines affects only coroutines started on this MonoBehaviour. Unity also
		// sends a message named Reset in the editor when the component is added or reset, which
		// runs this method too.
		this.StopAllCoroutines();
		// UnloadUnusedAssets runs asynchronously, and the returned operation is not awaited here.
		Resources.UnloadUnusedAssets();
	}

    public IEnumerator OpenDevBattlefield() {
		The.One.gameMgr.opposingCommander = EnemyCommander.HateBit;
		The.One.persistenceMgr.LoadPrefs();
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
        The.One.mainMenu.Hide();
        The.One.expandedCard.Hide();
        The.One.battleMgr.deploymentMgr.HideLaneButtons();
        The.One.speechMgr.HideAllSpeech();
        The.One.battleMgr.gameObject.CenterOnScreen();
        The.One.battleMgr.AI.StartCombat();
        // Blue's maximum HP is 10 in tutorial mode and the level info's starting health otherwise;
        // yellow's is read from the AI's commander info after StartCombat.
        The.One.battleMgr.CommanderBlue.maxHp = The.One.gameMgr.isTutorial ? 10 : The.One.xpMgr.levelInfo.startingHealth;
        The.One.battleMgr.CommanderBlue.avatar.Idle();
        The.One.battleMgr.CommanderYellow.maxHp = The.One.battleMgr.AI.commanderInfo.hp;
        The.One.battleMgr.CommanderBlue.StartIncrementingHp();
        The.One.battleMgr.CommanderYellow.StartIncrementingHp();

        // Lets one frame pass after the resets and StartCombat before any troop is placed.
        yield return null;

        // Holds the latest placement so that the lines after it can change that troop's card;
        // those lines rely on PlaceTroop returning the placed sprite.
        TroopSprite sprite = null;

        // Blue side: two troops in lane A, seven in lane B from BlueTube down to Midway, and four
        // in lane C.
        sprite = The.One.battleMgr.battlefield.PlaceTroop( Team.BlueTeam, The.One.csvMgr.GetCard("DEATH HAWK"), LaneID.A, ZoneID.Blue8 );
        sprite = The.One.battleMgr.battlefield.PlaceTroop( Team.BlueTeam, The.One.csvMgr.GetCard("SMC TITAN"), LaneID.A, ZoneID.Blue7 );
        
        sprite = The.One.battleMgr.battlefield.PlaceTroop( Team.BlueTeam, The.One.csvMgr.GetCard("MUTATE HUNTER"), LaneID.B, ZoneID.BlueTube );
        sprite = The.One.battleMgr.battlefield.PlaceTroop( Team.BlueTeam, The.One.csvMgr.GetCard("HOVER DOZER"), LaneID.B, ZoneID.Blue7 );
        sprite = The.One.battleMgr.battlefield.PlaceTroop( Team.BlueTeam, The.One.csvMgr.GetCard("BIO SAUCER"), LaneID.B, ZoneID.Blue5 );
        sprite = The.One.battleMgr.battlefield.PlaceTroop( Team.BlueTeam, The.One.csvMgr.GetCard("BIO SAUCER"), LaneID.B, ZoneID.Blue3 );
        sprite = The.One.battleMgr.battlefield.PlaceTroop( Team.BlueTeam, The.One.csvMgr.GetCard("ASTRO NINJA"), LaneID.B, ZoneID.Blue2 );
        sprite = The.One.battleMgr.battlefield.PlaceTroop( Team.BlueTeam, The.One.csvMgr.GetCard("MUTATE SWARM"), LaneID.B, ZoneID.Blue1 );
        sprite = The.One.battleMgr.battlefield.PlaceTroop( Team.BlueTeam, The.One.csvMgr.GetCard("MUTATE SWARM"), LaneID.B, ZoneID.Midway );
        
		sprite = The.One.battleMgr.battlefield.PlaceTroop( Team.BlueTeam, The.One.csvMgr.GetCard("VTOL FIRELICH"), LaneID.C, ZoneID.Blue8 );
		sprite = The.One.battleMgr.battlefield.PlaceTroop( Team.BlueTeam, The.One.csvMgr.GetCard("ASTRO NINJA"), LaneID.C, ZoneID.Blue7 );
		sprite = The.One.battleMgr.battlefield.PlaceTroop( Team.BlueTeam, The.One.csvMgr.GetCard("MUTATE SWARM"), LaneID.C, ZoneID.Blue6 );
		sprite = The.One.battleMgr.battlefield.PlaceTroop( Team.BlueTeam, The.One.csvMgr.GetCard("MUTATE SWARM"), LaneID.C, ZoneID.Blue5 );
        
        // Each yellow COSMO WRECKER except the one in lane B is given PHALANX with -1 and renamed
        // HATE WRECKERS. The two in lane A are placed on Blue-named zones.
        sprite = The.One.battleMgr.battlefield.PlaceTroop( Team.YellowTeam, The.One.csvMgr.GetCard("COSMO WRECKER"), LaneID.A, ZoneID.Blue6 );
        sprite.card.AddAbility("PHALANX", -1);
		sprite.card.cardDisplayName = "HATE WRECKERS";
        sprite = The.One.battleMgr.battlefield.PlaceTroop( Team.YellowTeam, The.One.csvMgr.GetCard("COSMO WRECKER"), LaneID.A, ZoneID.Blue1 );
        sprite.card.AddAbility("PHALANX", -1);
		sprite.card.cardDisplayName = "HATE WRECKERS";
        
        sprite = The.One.battleMgr.battlefield.PlaceTroop( Team.YellowTeam, The.One.csvMgr.GetCard("COSMO CAT"), LaneID.B, ZoneID.Yellow1 );
        sprite = The.One.battleMgr.battlefield.PlaceTroop( Team.YellowTeam, The.One.csvMgr.GetCard("SUPPORT GUNNER"), LaneID.B, ZoneID.Yellow3 );
        sprite = The.One.battleMgr.battlefield.PlaceTroop( Team.YellowTeam, The.One.csvMgr.GetCard("COSMIUM ENGINEER"), LaneID.B, ZoneID.Yellow4 );
        sprite = The.One.battleMgr.battlefield.PlaceTroop( Team.YellowTeam, The.One.csvMgr.GetCard("COSMO WRECKER"), LaneID.B, ZoneID.Yellow5 );
        sprite = The.One.battleMgr.battlefield.PlaceTroop( Team.YellowTeam, The.One.csvMgr.GetCard("MUTATE SHRIEKER"), LaneID.B, ZoneID.Yellow6 );
        
        sprite = The.One.battleMgr.battlefield.PlaceTroop( Team.YellowTeam, The.One.csvMgr.GetCard("COMBAT DATABOT"), LaneID.C, ZoneID.Midway );
        sprite = The.One.battleMgr.battlefield.PlaceTroop( Team.YellowTeam, The.One.csvMgr.GetCard("LT. NAILS"), LaneID.C, ZoneID.Yellow1 );
        sprite = The.One.battleMgr.battlefield.PlaceTroop( Team.YellowTeam, The.One.csvMgr.GetCard("COSMO WRECKER"), LaneID.C, ZoneID.Yellow2 );
        sprite.card.AddAbility("PHALANX", -1);
		sprite.card.cardDisplayName = "HATE WRECKERS";
        sprite = The.One.battleMgr.battlefield.PlaceTroop( Team.YellowTeam, The.One.csvMgr.GetCard("OMEGA TANK"), LaneID.C, ZoneID.Yellow4 );

		// Gives the turn to blue in the deployment phase and enables the dashboard once every
		// troop is down.
		The.One.battleMgr.turnMgr.currentTeam = Team.BlueTeam;
		The.One.battleMgr.turnMgr.phase = TurnManager.Phase.Deployment;
		The.One.battleMgr.dashboard.EnableAll();
        yield break;
	}
}
