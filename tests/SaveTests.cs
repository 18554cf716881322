/*
 * Checks that a battle in progress and a won battle's debrief survive a restart. Each test drives
 * the game through Boot, captures the state, calls Boot.Again on the same data folder and compares
 * the state after resume. Board and Battle turn the live battle into one comparable string.
 * TagPrefixesInFile reads a save file's top-level JSON keys so the order in which sections are
 * written can be checked.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;

/// <summary>
/// Save and resume: a battle in progress and a won battle's debrief come back after a restart.
/// </summary>
public class SaveTests
{
	static string Board()
	{
		// Only troops placed in a zone count. Each becomes "team name lane zone attack/health",
		// and the strings are sorted so the result does not depend on the order of
		// allTroopSprites.
		return string.Join(";", The.One.gameMgr.allTroopSprites.Where(t => t.zone != null)
			.Select(t => t.team + " " + t.card.cardName + " " + t.zone.LaneID + " " + t.zone.ZoneID + " " + t.card.attackPoints + "/" + t.card.healthPoints)
			.OrderBy(s => s));
	}

	static string Battle()
	{
		BattleMgr battle = The.One.battleMgr;
		// Board, the sorted hand, both commanders' HP, the score, both turn counts and the
		// numerals used this turn all go into one string, so any field that changes across a
		// resume fails the equality check.
		return string.Join("|", Board(),
			string.Join(",", Boot.CardsInHand().Select(c => c.card.cardName).OrderBy(n => n)),
			battle.CommanderBlue.currentHp, battle.CommanderYellow.currentHp, battle.scoreMgr.currentScore,
			battle.turnMgr.currentTurnCounts[(int)Team.BlueTeam], battle.turnMgr.currentTurnCounts[(int)Team.YellowTeam], battle.calcLogic.numeralsUsedThisTurn);
	}

	static List<string> TagPrefixesInFile(string file)
	{
		List<string> prefixes = new List<string>();
		using (JsonDocument json = JsonDocument.Parse(File.ReadAllText(Path.Combine(Application.persistentDataPath, file))))
		{
			foreach (JsonProperty tag in json.RootElement.EnumerateObject())
			{
				// The prefix is the text before the first hyphen, so "cmdr-chpb" gives "cmdr". A
				// key with no hyphen makes IndexOf return -1 and Substring throw.
				string prefix = tag.Name.Substring(0, tag.Name.IndexOf('-'));
				// Only back-to-back repeats are merged, so "gm-a, gm-b, bf-c" gives gm, bf. A
				// prefix that comes back later is listed again and breaks the expected sequence.
				if (prefixes.Count == 0 || prefixes[prefixes.Count - 1] != prefix)
				{
					prefixes.Add(prefix);
				}
			}
		}
		return prefixes;
	}

	[Fact]
	public void ABattleInProgressResumesAfterARestartAndPlaysOn()
	{
		string dir = Boot.StartBattle(EnemyCommander.Fancybot, true);
		Boot.RunUntil(Boot.IsPlayersTurn);
		// On the next line the card's cost is matched against a numeral button's text, so First
		// throws if no numeral shows that cost.
		CombatCard played = Boot.CardsInHand().First(c => c.card.role != CardRole.Tactic && c.card.cost <= 9);
		Numeral numeral = The.One.battleMgr.calcLogic.cardHandNumbers.numerals.First(n => n.button.Text == played.card.cost.ToString());
		// Tapping the numeral, then the card, then lane A deploys it. The wait below ends once no
		// card is selected and the player's turn has come round again.
		Boot.Run("tap " + EngineLoop.PathOf(numeral.gameObject));
		Boot.Run("tap " + EngineLoop.PathOf(played.button.gameObject));
		Boot.Run("tap Battle/DeploymentMgr/laneAButton");
		Boot.RunUntil(() => The.One.battleMgr.cardPileMgr.selectedCardGO == null && Boot.IsPlayersTurn());
		string before = Battle();

		Boot.Again(dir);
		// Allows up to 20 seconds for the resumed battle to reach the player's turn. A null title
		// shows the restart skipped the title screen.
		Boot.RunUntil(() => The.One.battleMgrExists && !The.One.vs.isClosed && Boot.IsPlayersTurn(), 20f);
		Assert.Null(The.One.title);
		Assert.Equal(EnemyCommander.Fancybot, The.One.gameMgr.opposingCommander);
		Assert.Equal(before, Battle());

		// Pressing fight after the resume must raise blue's turn count by exactly one, which shows
		// the restored battle still plays on.
		int turns = The.One.battleMgr.turnMgr.currentTurnCounts[(int)Team.BlueTeam];
		Boot.Run("tap Battle/Dashboard/DashboardRight/fightButton/uiButton");
		Boot.RunUntil(() => Boot.IsPlayersTurn() && The.One.battleMgr.turnMgr.currentTurnCounts[(int)Team.BlueTeam] == turns + 1);
	}

	[Fact]
	public void AWonBattlesDebriefResumesWithTheSameDropsAddedOnce()
	{
		string dir = Boot.StartBattle(EnemyCommander.Fancybot, true, true);
		Boot.RunUntil(Boot.IsPlayersTurn);
		Boot.Run("key Escape");
		Boot.Run("tap OptionsMenu/overlayButton/NormalOptionsGO/DevOptionsButton");
		Boot.Run("tap OptionsMenu/overlayButton/DevOptionsGO/ButtonWrapperBattleDev/VictoryNowButton");
		// The dev victory button wins at once. Waits up to 30 seconds for at least two loot cards,
		// and dbv.txt existing shows the victory was saved.
		Boot.RunUntil(() => The.One.debrief.lootGO.GetComponentsInChildren<CombatCard>().Length >= 2, 30f);
		Assert.True(File.Exists(Path.Combine(dir, "dbv.txt")));
		List<string> drops = The.One.debrief.lootGO.GetComponentsInChildren<CombatCard>().Select(c => c.card.cardName).OrderBy(n => n).ToList();
		// The library snapshot is taken after the drops appear, so an equal library after resume
		// means they were not added a second time.
		Dictionary<string, int> library = The.One.deckMgr.LoadLibraryDict();

		Boot.Again(dir);
		Assert.Null(The.One.title);
		Boot.RunUntil(() => The.One.debrief.MainMenuButton.gameObject.activeSelf, 60f);
		Assert.Equal(drops, The.One.debrief.lootGO.GetComponentsInChildren<CombatCard>().Select(c => c.card.cardName).OrderBy(n => n).ToList());
		Assert.Equal(library, The.One.deckMgr.LoadLibraryDict());
		// dbv.txt is gone once the resumed debrief finishes.
		Assert.False(File.Exists(Path.Combine(dir, "dbv.txt")));
	}

	[Fact]
	public void SavesAreWrittenInTheOrderTheResumesReadThem()
	{
		Boot.StartBattle(EnemyCommander.Stardog, true);
		Boot.RunUntil(Boot.IsPlayersTurn);
		The.One.persistenceMgr.SaveGameInProgress();
		// Expected section order of the in-progress save. The next check also requires blue
		// commander HP to be written before yellow.
		Assert.Equal(new[] { "gm", "bf", "cmdr", "tm", "sc", "md", "cp", "ch", "hy", "cr", "ai", "cl" }, TagPrefixesInFile("asg.txt"));
		Assert.True(File.ReadAllText(Path.Combine(Application.persistentDataPath, "asg.txt")).IndexOf("cmdr-chpb")
			< File.ReadAllText(Path.Combine(Application.persistentDataPath, "asg.txt")).IndexOf("cmdr-chpy"));
		The.One.persistenceMgr.SaveVictoryInProgress();
		// The victory save has its own, shorter section order.
		Assert.Equal(new[] { "gm", "db", "tm", "md", "sc", "cr" }, TagPrefixesInFile("dbv.txt"));
	}
}
