/*
 * Runs the yellow team's card plays for each of its turns. TurnStartedEventHandler starts
 * StartTurnLoop, which sets this turn's meta budget from the commander's meta table and then
 * starts PlayNextCard. PlayNextCard chooses one card and a lane, plays it, and calls itself until
 * no card can be played; it then deals and starts the advancement phase. The chosen card code, its
 * lane and a restore flag are saved before each play, so a reloaded game can finish that same
 * play. SaveState and RestoreState carry this state, and RestoreState rebuilds the commander data
 * from the game manager.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class PlayerAI : MonoBehaviour
{
	public GameObject cardHandGO;

	/// <summary>
	/// Code of the card picked for the current play. It is saved before the play starts so a
	/// restored game can find the same card in hand again.
	/// </summary>
	private string _nextCard = string.Empty;
	/// <summary>
	/// Meta left to spend this turn. StartTurnLoop sets it and each played card subtracts its meta
	/// cost.
	/// </summary>
	private int _metaPointsThisTurn = 0;
	/// <summary>
	/// Supplies the per-turn meta table and the enemyCommander value that picks the lane rules.
	/// StartCombat and RestoreState set it.
	/// </summary>
	private CommanderInfo _commanderInfo = default(CommanderInfo);
	/// <summary>
	/// Lane chosen for _nextCard, reused when a restored game replays that card.
	/// </summary>
	private LaneID _nextLaneID = LaneID.None;
	/// <summary>
	/// True from the moment a card is chosen until its play finishes. While it is set, PlayNextCard
	/// looks for _nextCard in hand before trying any other card.
	/// </summary>
	private bool _restoreMidDeployment = false;

	public CommanderInfo commanderInfo
	{
		get { return _commanderInfo; }
	}

	// Need to wait for CSVMgr to load
	public IEnumerator Start()
	{
		while (!The.One.csvMgr.isReady)
		{
			yield return null;
		}

		Reset();
	}

	/// <summary>
	/// Clears the saved selection and the budget, but leaves _restoreMidDeployment and
	/// _commanderInfo as they are.
	/// </summary>
	public void Reset()
	{
		_nextCard = string.Empty;
		_nextLaneID = LaneID.None;
		_metaPointsThisTurn = 0;
	}

	/// <summary>
	/// Each value is written under a fixed key, and RestoreState reads the same keys back.
	/// </summary>
	public void SaveState(ES2Writer writer)
	{
		writer.Write(_metaPointsThisTurn, "ai-mptt");
		writer.Write(_nextCard, "ai-nxcd");
		writer.Write((int)_nextLaneID, "ai-nxli");
		writer.Write(_restoreMidDeployment, "ai-rmdt");
	}

	public void RestoreState(ES2Reader reader)
	{
		_metaPointsThisTurn = reader.Read<int>("ai-mptt");
		_nextCard = reader.Read<string>("ai-nxcd");
		_nextLaneID = (LaneID)reader.Read<int>("ai-nxli");
		// Commander data is not saved. It is looked up again from the game manager's opposing
		// commander, so that value must already be restored when this runs.
		_commanderInfo = The.One.csvMgr.GetCommanderInfo(The.One.gameMgr.opposingCommander);
		_restoreMidDeployment = reader.Read<bool>("ai-rmdt");
	}

	public void StartCombat()
	{
		Reset();
		_commanderInfo = The.One.csvMgr.GetCommanderInfo(The.One.gameMgr.opposingCommander);
	}

	public void TurnStartedEventHandler()
	{
		// Only yellow turns start the AI. The loop runs as a coroutine so the event handler
		// returns at once.
		if (The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam)
		{
			StartCoroutine(StartTurnLoop());
		}
	}

	public IEnumerator StartTurnLoop()
	{
		The.One.battleMgr.turnMgr.yellowDamageDialogThisTurn = false;
		The.One.battleMgr.turnMgr.blueDamageDialogThisTurn = false;

		// Waits for pending troop effect animations so the AI does not act while they are still
		// playing.
		yield return StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());

		// Need csvmgr to be ready
		while (!The.One.csvMgr.isReady)
		{
			yield return null;
		}

		int turn = The.One.battleMgr.turnMgr.currentTurnCounts[(int)Team.YellowTeam];

		// The deploying speech is skipped in turbo mode and when commanders are pacifist.
		if (!The.One.persistenceMgr.isTurboMode && !The.One.persistenceMgr.pacifistCommanders)
		{
			yield return StartCoroutine(The.One.speechMgr.SpeakLoop("DEPLOYING", false, turn));
		}

		// The meta table index stops at 8, so the table needs at least nine entries. Turn 3 reads
		// meta[3], and turns 8, 11 or 20 all read meta[8].
		if (turn >= 8)
		{
			_metaPointsThisTurn = _commanderInfo.meta[8];
		}
		else
		{
			_metaPointsThisTurn = _commanderInfo.meta[turn];
		}

		// Integer halving rounds down: a budget of 5 becomes 2.
		if (The.One.battleMgr.turnMgr.turnStartTactics[Team.YellowTeam].Contains("PSYCHIC ASSAULT"))
		{
			_metaPointsThisTurn = _metaPointsThisTurn / 2;
		}

		// Pacifist commanders play no cards. The hand is dealt and the turn goes straight to
		// advancement.
		if (The.One.persistenceMgr.pacifistCommanders)
		{
			The.One.battleMgr.cardHandYellow.Deal();
			StartCoroutine(The.One.battleMgr.turnMgr.BeginAdvancementPhase());
		}
		else
		{
			// Started without a yield, so PlayNextCard runs as its own coroutine.
			StartCoroutine(PlayNextCard());
		}
	}

	/// <summary>
	/// Plays at most one card per call and then calls itself. The chain ends when no affordable,
	/// placeable card is left, and that last call deals the hand and starts the advancement phase.
	/// </summary>
	public IEnumerator PlayNextCard()
	{
		yield return StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());

		CombatCardYellow selectedCombatCard = null;
		LaneID selectedLaneID = LaneID.None;
		bool hasZeroMetaCostCards = false;

		// there might be a card in hand with a cost of 0 meta.  If we have no meta left, we should still check for this card first
		foreach (AI.HandPriority key in The.One.battleMgr.cardHandYellow.cardHandBuckets.Keys)
		{
			// A zero-cost card lets a card play go ahead even when the budget is 0.
			foreach (CombatCardYellow combatCard in The.One.battleMgr.cardHandYellow.cardHandBuckets[key])
			{
				if (combatCard.card.metaCost == 0)
				{
					hasZeroMetaCostCards = true;
				}
			}
		}

		// With no meta left and no free card, the branch at the bottom ends the turn.
		if (_metaPointsThisTurn > 0 || hasZeroMetaCostCards)
		{
			if (_restoreMidDeployment)
			{
				selectedLaneID = _nextLaneID;
			}

			// Set when the restored card is found, so the outer bucket loop also stops.
			bool foundRestoredCard = false;
			foreach(AI.HandPriority key in The.One.battleMgr.cardHandYellow.cardHandBuckets.Keys)
			{
				foreach (CombatCardYellow combatCard in The.One.battleMgr.cardHandYellow.cardHandBuckets[key])
				{
					// The restored card is taken whatever its cost, and it replaces any card
					// picked earlier in the scan.
					if (_restoreMidDeployment && combatCard.card.code == _nextCard)
					{
						selectedCombatCard = combatCard;
						selectedLaneID = _nextLaneID;
						foundRestoredCard = true;
						break;
					}

					// Buckets are scanned in the dictionary's key order. Only the first affordable
					// card is taken; if its lane search fails it is set back to null, and the scan
					// goes on to the next card.
					if (combatCard.card.metaCost <= _metaPointsThisTurn && selectedCombatCard == null)
					{
						// && binds tighter than ||, so this reads as (instant tactic) or PHALANX.
						// Neither case needs a lane.
						if (combatCard.card.role == CardRole.Tactic && combatCard.card.troopType == Troop.Type.Instant
							|| combatCard.card.HasAbility("PHALANX"))
						{
							// REVERSE TIME is only played once the enemy has advanced. Until then
							// it is passed over.
							if (combatCard.card.cardName != "REVERSE TIME" || (combatCard.card.cardName == "REVERSE TIME" && UtilAI.EnemyHasAdvanced()))
							{
								selectedCombatCard = combatCard;
							}
						}
						else if (combatCard.card.role == CardRole.Tactic && combatCard.card.troopType == Troop.Type.AllLanes)
						{
							// An all-lanes tactic is skipped, and the scan continues, when no lane
							// is valid for it.
							if (UtilAI.CheckForAtLeastOneValidLane(combatCard.card, Team.YellowTeam))
							{
								selectedCombatCard = combatCard;
							}
							else
							{
								Debug.Log("no valid lane found for " + combatCard.card.cardName);
							}
						}
						else
						{
							// The card needs a lane. It is selected for now and is cleared again
							// if no lane can be found.
							selectedCombatCard = combatCard;

							List<LaneID> matchingLaneIDs = new List<LaneID>();

							// Tactics other than the five named ones use the lane rules of the
							// first switch. Troops and the five named tactics use the stat-based
							// second switch.
							if (selectedCombatCard.card.role == CardRole.Tactic && selectedCombatCard.card.cardName != "ASTRO NINJAS!" && selectedCombatCard.card.cardName != "SEND THE RESERVES!"
								&& selectedCombatCard.card.cardName != "ARMOR COLUMN!" && selectedCombatCard.card.cardName != "MUTATE INTRUDER!" && selectedCombatCard.card.cardName != "SET CHARGES!")
							{
								switch (_commanderInfo.enemyCommander)
								{
									case EnemyCommander.HateBit:
									default:
										matchingLaneIDs = UtilAI.GetBestLanesForCard(combatCard.card);
										break;
									case EnemyCommander.Uracillon:
										// Checks whether the blue team's lane A is sealed. Every
										// other card for this commander avoids lane A.
										if (selectedCombatCard.card.cardName == "TRANSPORT SEAL" && !The.One.battleMgr.battlefield.IsLaneSealed(Team.BlueTeam, LaneID.A))
										{
											matchingLaneIDs.Add(LaneID.A);
										}
										else 
										{
											List<LaneID> avoidLaneIDs = new List<LaneID>{ LaneID.A };
											matchingLaneIDs = UtilAI.GetBestLanesForCard(combatCard.card, avoidLaneIDs);
										}
										break;
									case EnemyCommander.Fancybot:

										// Random.Range with int bounds excludes the upper bound,
										// so this gives 1 to 3, which the lane loop further down also
										// treats as lanes A to C.
										matchingLaneIDs.Add((LaneID)UnityEngine.Random.Range(1, 4));
										break;

								}
							}
							else
							{
								// Per-lane counts for yellow. The keys read below are
								// "friendlies", "enemies" and "friendly non-structures".
								Dictionary<string, int> laneStatA = UtilAI.GetLaneStats(LaneID.A, Team.YellowTeam);
								Dictionary<string, int> laneStatB = UtilAI.GetLaneStats(LaneID.B, Team.YellowTeam);
								Dictionary<string, int> laneStatC = UtilAI.GetLaneStats(LaneID.C, Team.YellowTeam);

								switch (_commanderInfo.enemyCommander)
								{
									// These commanders list every unsealed yellow lane, and one of
									// them is picked at random further down.
									case EnemyCommander.SgtSlam:
									case EnemyCommander.Fancybot:
										if (!The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, LaneID.A))
										{
											matchingLaneIDs.Add(LaneID.A);
										}
										if (!The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, LaneID.B))
										{
											matchingLaneIDs.Add(LaneID.B);
										}
										if (!The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, LaneID.C))
										{
											matchingLaneIDs.Add(LaneID.C);
										}
										break;
									// SECTION EIGHTER goes to lane B. Other cards avoid B; if the
									// best-lane search returns none or all three lanes, only the
									// unsealed lanes out of A and C are kept.
									case EnemyCommander.CplKrak:
										if (selectedCombatCard.card.cardName == "SECTION EIGHTER" && !The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, LaneID.B))
										{
											matchingLaneIDs.Add(LaneID.B);
										}
										else
										{ 
											List<LaneID> avoidLaneIDs = new List<LaneID>{ LaneID.B };
											matchingLaneIDs = UtilAI.GetBestLanesForCard(combatCard.card, avoidLaneIDs);
											if (matchingLaneIDs.Count == 0 || matchingLaneIDs.Count == 3)
											{ // failsafe
												matchingLaneIDs.Clear();
												if (!The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, LaneID.A))
												{
													matchingLaneIDs.Add(LaneID.A);
												}
												if (!The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, LaneID.C))
												{
													matchingLaneIDs.Add(LaneID.C);
												}
											}
										}
										break;
									case EnemyCommander.Cytosinor:
										// Picks the first empty lane in the order A, then C. If
										// both are occupied or sealed, it falls back to B if B is
										// unsealed.
										if (laneStatA["friendlies"] == 0 && !The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, LaneID.A))
										{
											matchingLaneIDs.Add(LaneID.A);
										}
										else if (laneStatC["friendlies"] == 0 && !The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, LaneID.C))
										{
											matchingLaneIDs.Add(LaneID.C);
										}
										else if (!The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, LaneID.B))
										{
											matchingLaneIDs.Add(LaneID.B);
										}
										break;
									case EnemyCommander.SgtBlok:

										// Each delta is friendlies minus enemies, and the lane
										// with the smallest delta wins, ties going to A and then
										// B. With A sealed at -3, B at 0 and C at 1, B loses its
										// test (0 <= -3 is false), so C is chosen.
										int deltaA = laneStatA["friendlies"] - laneStatA["enemies"];
										int deltaB = laneStatB["friendlies"] - laneStatB["enemies"];
										int deltaC = laneStatC["friendlies"] - laneStatC["enemies"];

										if (!The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, LaneID.A) && deltaA <= deltaB && deltaA <= deltaC)
										{
											matchingLaneIDs.Add(LaneID.A);
										}
										else if (!The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, LaneID.B) && deltaB <= deltaA && deltaB <= deltaC)
										{
											matchingLaneIDs.Add(LaneID.B);
										}
										else if (!The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, LaneID.C))
										{
											matchingLaneIDs.Add(LaneID.C);
										}
										break;
									case EnemyCommander.Uracillon:
										// ZERO CLONE goes to lane A. Other cards avoid A, and if
										// the search returns none or all three lanes, only the
										// unsealed lanes out of B and C are kept.
										if (selectedCombatCard.card.cardName == "ZERO CLONE" && !The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, LaneID.A))
										{
											matchingLaneIDs.Add(LaneID.A);
										}
										else 
										{ 
											List<LaneID> avoidLaneIDs = new List<LaneID>{ LaneID.A };
											matchingLaneIDs = UtilAI.GetBestLanesForCard(combatCard.card, avoidLaneIDs);
											if (matchingLaneIDs.Count == 0 || matchingLaneIDs.Count == 3)
											{ // failsafe
												matchingLaneIDs.Clear();
												if (!The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, LaneID.B))
												{
													matchingLaneIDs.Add(LaneID.B);
												}
												if (!The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, LaneID.C))
												{
													matchingLaneIDs.Add(LaneID.C);
												}
											}
										}
										break;

									case EnemyCommander.ShadowNerd:
										LaneID lnid = LaneID.None; 
										// Structures go to every unsealed lane that has no
										// friendly non-structures. If every lane has some, the
										// fallback picks one lane by comparing those counts,
										// starting from A.
										if (selectedCombatCard.card.role == CardRole.Structure)
										{
											if (laneStatA["friendly non-structures"] == 0 && !The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, LaneID.A))
											{
												matchingLaneIDs.Add(LaneID.A);
											}
											if (laneStatB["friendly non-structures"] == 0 && !The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, LaneID.B))
											{
												matchingLaneIDs.Add(LaneID.B);
											}
											if (laneStatC["friendly non-structures"] == 0 && !The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, LaneID.C))
											{
												matchingLaneIDs.Add(LaneID.C);
											}
											if (matchingLaneIDs.Count == 0 && laneStatA["friendly non-structures"] != 0 && laneStatB["friendly non-structures"] != 0 && laneStatC["friendly non-structures"] != 0)
											{ // failsafe
												if (!The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, LaneID.A))
												{
													lnid = LaneID.A;
												}
												if (laneStatB["friendly non-structures"] < laneStatA["friendly non-structures"]  && !The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, LaneID.B))
												{
													lnid = LaneID.B;
												}
												if (laneStatC["friendly non-structures"] < (lnid == LaneID.A ? laneStatA : laneStatB)["friendly non-structures"] && !The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, LaneID.C))
												{
													lnid = LaneID.C;
												}
											}
										}
										else
										{
											// Non-structures overwrite lnid as the later checks
											// pass. For example A=1, B=2, C=0 gives A, then B, and
											// C does not beat B, so B is used.
											if (laneStatA["friendly non-structures"] > 0 && !The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, LaneID.A))
											{
												lnid = LaneID.A;
											}
											if (laneStatB["friendly non-structures"] > laneStatA["friendly non-structures"] && !The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, LaneID.B))
											{
												lnid = LaneID.B;
											}
											if (laneStatC["friendly non-structures"] > laneStatB["friendly non-structures"] && !The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, LaneID.C))
											{
												lnid = LaneID.C;
											}
										}
										if (lnid != LaneID.None)
										{
											matchingLaneIDs.Add(lnid);
										}
										// If no lane came out of this, the generic best-lane
										// search is used.
										if (matchingLaneIDs.Count == 0)
										{
											matchingLaneIDs = UtilAI.GetBestLanesForCard(combatCard.card);
										}
										break;
									default:
										// The default rule lists every unsealed lane that has no
										// friendly troops.
										if (laneStatA["friendlies"] == 0 && !The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, LaneID.A))
										{
											matchingLaneIDs.Add(LaneID.A);
										}
										if (laneStatB["friendlies"] == 0 && !The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, LaneID.B))
										{
											matchingLaneIDs.Add(LaneID.B);
										}
										if (laneStatC["friendlies"] == 0 && !The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, LaneID.C))
										{
											matchingLaneIDs.Add(LaneID.C);
										}
										break;
								}
							}
							// Fallback for every rule above that produced no lane.
							if (matchingLaneIDs.Count == 0)
							{
								matchingLaneIDs = UtilAI.GetBestLanesForCard(combatCard.card);
							}

							string logMessage = "determined " + matchingLaneIDs.Count + " good lanes for " + combatCard.card.cardName + ":  ";
							foreach (LaneID lnid in matchingLaneIDs)
							{
								logMessage = logMessage + lnid + "  ";
							}

							// A single lane is used directly. With several, one is chosen
							// uniformly at random.
							if (matchingLaneIDs.Count == 1)
							{
								selectedLaneID = matchingLaneIDs[0];
							}
							else if (matchingLaneIDs.Count > 1)
							{
								selectedLaneID = matchingLaneIDs[UnityEngine.Random.Range(0, matchingLaneIDs.Count)];
							}
							else
							{
								// no match found, so we have to handle it based on the card
								if (combatCard.card.role == CardRole.Tactic && selectedCombatCard.card.cardName != "ASTRO NINJAS!" && selectedCombatCard.card.cardName != "SEND THE RESERVES!"
									&& selectedCombatCard.card.cardName != "ARMOR COLUMN!" && selectedCombatCard.card.cardName != "MUTATE INTRUDER!" && selectedCombatCard.card.cardName != "SET CHARGES!")
								{
									// Fancybot still plays into a random lane from 1 to 3. For
									// other commanders the card is dropped, so the scan tries the
									// next card.
									if (_commanderInfo.enemyCommander == EnemyCommander.Fancybot)
									{
										selectedLaneID = (LaneID)UnityEngine.Random.Range(1, 4);
									}
									else
									{  //  Set card to null so we move on to the next card
										selectedCombatCard = null;
									}
								}
								else
								{
									// Troops and the five named tactics can go to any lane that is
									// not sealed for yellow.
									List<LaneID> validCandidates = new List<LaneID>();
									for (int i = 1; i <= 3; i++)
									{
										if (!The.One.battleMgr.battlefield.IsLaneSealed(Team.YellowTeam, (LaneID)i))
										{
											validCandidates.Add((LaneID)i);
										}
									}

									if (combatCard.card.role == CardRole.Tactic &&
										(selectedCombatCard.card.cardName == "ASTRO NINJAS!" || selectedCombatCard.card.cardName == "SEND THE RESERVES!"
									 		|| selectedCombatCard.card.cardName == "ARMOR COLUMN!" || selectedCombatCard.card.cardName == "MUTATE INTRUDER!" || selectedCombatCard.card.cardName == "SET CHARGES!"))
									{
										// The five named tactics ignore sealing and may target any
										// of the three lanes.
										validCandidates.Clear();
										validCandidates.Add(LaneID.A);
										validCandidates.Add(LaneID.B);
										validCandidates.Add(LaneID.C);
									}

									if (validCandidates.Count > 0)
									{
										selectedLaneID = validCandidates[UnityEngine.Random.Range(0, validCandidates.Count)];
									}
									else
									{
										// Every lane is sealed, so the card is dropped and the
										// scan goes on.
										selectedCombatCard = null;
									}
								}
							}
						}
					}
				}

				if (foundRestoredCard)
				{
					break;
				}
			}


			if (selectedCombatCard != null)
			{
				// The choice is saved before any effect happens, so a reload in the middle of a
				// play restores the same card and lane. During a restore it is not saved again.
				if (!_restoreMidDeployment)
				{ // Save states for potential mid deployment persistence
					_nextCard = selectedCombatCard.card.code;
					_nextLaneID = selectedLaneID;
					_restoreMidDeployment = true;
					The.One.persistenceMgr.SaveGameInProgress();
				}

				// For example, a budget of 3 and a card that costs 2 leave 1 for the next call.
				_metaPointsThisTurn -= selectedCombatCard.card.metaCost;

				// remove the card from the hand and position it next to the play region
				The.One.battleMgr.cardHandYellow.Discard(selectedCombatCard.gameObject);
				The.One.expandedCard.Hide();

				if (!The.One.persistenceMgr.isTurboMode)
				{
					The.One.battleMgr.cardPileMgr.selectedCardGO = selectedCombatCard.gameObject;
					The.One.expandedCard.aiDeploy = true;
					The.One.expandedCard.Show(selectedCombatCard.card, true, true);
					// The tap callback is this class's TapToContinue, which hides the expanded
					// card.
					The.One.tapToContinue.Show(this, "TapToContinue", 78);
					The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.CardPlay);

					// wait for them to view the card
					while (The.One.battleMgr.cardPileMgr.selectedCardGO != null)
					{
						yield return null;
					}

					The.One.tapToContinue.Hide();

					// 30% chance to play dialog
					if (UnityEngine.Random.Range(0, 100) < 30)
					{
						StartCoroutine(The.One.speechMgr.SpeakLoop("AI " + selectedCombatCard.card.cardName, false, -1));
					}
				}
				else
				{
					// In turbo mode only tactics are shown, for one second, and troops deploy
					// without any display.
					if (selectedCombatCard.card.role == CardRole.Tactic)
					{
						// Shows tactic card
						The.One.expandedCard.aiDeploy = true;
						The.One.expandedCard.Show(selectedCombatCard.card, true, true);
						yield return new WaitForSeconds(1f);
						The.One.expandedCard.Hide();
						The.One.tapToContinue.Hide();
					}
				}

				if (selectedCombatCard.card.role == CardRole.Tactic)
				{
					// Instant and all-lanes tactics get LaneID.LENGTH instead of a single lane.
					// Other tactics use the lane chosen above.
					if (selectedCombatCard.card.troopType == Troop.Type.Instant || selectedCombatCard.card.troopType == Troop.Type.AllLanes)
					{
						yield return StartCoroutine(The.One.battleMgr.tactics.Execute(selectedCombatCard.card, LaneID.LENGTH));
					}
					else
					{
						yield return StartCoroutine(The.One.battleMgr.tactics.Execute(selectedCombatCard.card, selectedLaneID));
					}
				}
				else
				{
					if (selectedCombatCard.card.HasAbility("PHALANX"))
					{
						// PHALANX deploys without a chosen lane.
						yield return StartCoroutine(The.One.battleMgr.battlefield.DeployPhalanx(selectedCombatCard.card));
					}
					else
					{ 
						yield return StartCoroutine(The.One.battleMgr.battlefield.DeployTroop(selectedCombatCard.card, selectedLaneID, Team.None));
					}
				}

				// Gimmick cards are recycled. Other cards are moved onto yellow's discard pile at
				// its origin.
				if (selectedCombatCard.isGimmick)
				{
					selectedCombatCard.Recycle();
				}
				else
				{
					selectedCombatCard.gameObject.transform.parent = The.One.battleMgr.cardPileMgr.discardPileYellowGO.transform;
					selectedCombatCard.gameObject.transform.localPosition = Vector3.zero;
				}

				// Playing a card successfully has completed this restoration stage
				_restoreMidDeployment = false;
				The.One.persistenceMgr.SaveGameInProgress();
				// Yielding on the recursive call means this coroutine only finishes when the whole
				// chain of plays ends.
				yield return StartCoroutine(PlayNextCard());
			}
			else
			{
				// No playable card was found, so the turn moves to advancement even if some meta
				// is left.
				The.One.battleMgr.cardHandYellow.Deal();
				// Also concludes ditto
				_restoreMidDeployment = false;
				The.One.persistenceMgr.SaveGameInProgress();
				StartCoroutine(The.One.battleMgr.turnMgr.BeginAdvancementPhase());
			}
		}
		else
		{
			The.One.battleMgr.cardHandYellow.Deal();
			// Also concludes ditto
			_restoreMidDeployment = false;
			The.One.persistenceMgr.SaveGameInProgress();
			StartCoroutine(The.One.battleMgr.turnMgr.BeginAdvancementPhase());
		}
	}

	/// <summary>
	/// Called by the tap-to-continue prompt shown during a non-turbo play.
	/// </summary>
	public void TapToContinue()
	{
		The.One.expandedCard.Hide();
	}
}
