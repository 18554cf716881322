/*
 * Resolves played tactic cards as coroutines. Execute takes a card and an optional lane, and first
 * sorts the troops on the board into lists by team, lane, role and type. It then switches on the
 * card name to a block that buffs, damages, moves, converts or spawns troops, changes a
 * commander's health, or acts on a hand. Blocks that find nothing to act on usually play a failure
 * "poof" at the caster's tube through Poof or PoofAll, which turbo mode skips. Tactics aimed at
 * the opponent's hand first run CheckForCounterspy, whose shared flag can veto the effect until
 * Execute or Reset clears it. After the switch Execute logs the play and, on blue turns only,
 * notifies the score, medal and tutorial handlers, saves and re-enables input.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// One instance holds the beam, runner and sprite references and the counterspy flag for every
/// Execute it runs, so two overlapping Executes would share that flag.
/// </summary>
public class Tactics : MonoBehaviour
{
	/// <summary>
	/// Beam objects are indexed by lane value 1 to 3, since QUANTUM OVERLOAD casts LaneID to int
	/// for the index; element 0 of each array is never touched here. The arrays ending in 1 hold
	/// the first beam stage, shown for a quarter second, and those ending in 2 hold the stage that
	/// replaces it. The blue or yellow pair is chosen by the casting team.
	/// </summary>
	public BTButton[] phasersBlue1;
	public BTButton[] phasersBlue2;
	public BTButton[] phasersYellow1;
	public BTButton[] phasersYellow2;

	/// <summary>
	/// Runners that travel from the caster's tube to the enemy tube. Their AdjustedAnimLength paces
	/// the per-zone hit loops, and their isAnimating flag is polled before any death checks run.
	/// </summary>
	public LaneRunner guerrillaStrikeLaneRunner;
	public LaneRunner strafingRunLaneRunner;
	public LaneRunner medicDispatchLaneRunner;

	/// <summary>
	/// Effect sprite that is moved onto the ORBITAL PHASER target and hidden again when its
	/// animation ends, and also by Reset.
	/// </summary>
	public PackedSprite orbitalPhaserSprite;

	/// <summary>
	/// Two scene markers whose horizontal distance sets the width of every phaser beam at the start
	/// of each Execute.
	/// </summary>
	public GameObject phaserWidthMarkerBlue;
	public GameObject phaserWidthMarkerYellow;

	/// <summary>
	/// Set by CheckForCounterspy when the opponent held a COUNTERSPY card; tactics aimed at the
	/// opponent's hand skip their effect while it is true. It is an instance field, so it carries
	/// over between calls until the last line of Execute or Reset clears it.
	/// </summary>
	bool _counterspyHappened = false;

	/// <summary>
	/// Runs Reset as the component wakes, so the beams and the orbital sprite start hidden and the
	/// counterspy flag starts clear.
	/// </summary>
	public void Awake()
	{
		Reset();
	}
	
	/// <summary>
	/// Returns the component to an idle state. It stops every coroutine started on this component,
	/// which includes the nested effect steps and per-troop animations launched from Execute. It
	/// then hides beam indices 1 to 3 in all four arrays and the orbital sprite, and clears the
	/// counterspy flag. If an Execute is stopped before reaching its last line, this is where the
	/// flag gets cleared.
	/// </summary>
	public void Reset()
	{
		StopAllCoroutines();

		phasersBlue1[1].gameObject.SetActive(false);
		phasersBlue1[2].gameObject.SetActive(false);
		phasersBlue1[3].gameObject.SetActive(false);
		
		phasersBlue2[1].gameObject.SetActive(false);
		phasersBlue2[2].gameObject.SetActive(false);
		phasersBlue2[3].gameObject.SetActive(false);
		
		phasersYellow1[1].gameObject.SetActive(false);
		phasersYellow1[2].gameObject.SetActive(false);
		phasersYellow1[3].gameObject.SetActive(false);
		
		phasersYellow2[1].gameObject.SetActive(false);
		phasersYellow2[2].gameObject.SetActive(false);
		phasersYellow2[3].gameObject.SetActive(false);

		orbitalPhaserSprite.gameObject.SetActive(false);

		_counterspyHappened = false;
	}

	/// <summary>
	/// Applies one tactic card. laneID defaults to LaneID.LENGTH, which the code treats as "no
	/// lane". With no lane, only the board-wide lists (troopSprites, mutateTroopSprites,
	/// friendlyTroopSprites, friendlyPushTroopSprites, enemyTroopSprites) are filled. With a lane,
	/// only the lane lists, enemyTroopSprites (that lane's enemies), the highest-stat picks and
	/// closestEnemyTroopSprite are filled. Each case reads one family, so running a lane card
	/// without a lane, or the reverse, finds empty lists and takes the failure path. An unknown
	/// cardName matches no case but is still logged and, on blue turns, reported as used.
	/// </summary>
	public IEnumerator Execute(Card card, LaneID laneID = LaneID.LENGTH)
	{
		// The enemy is blue only while yellow is acting; any other current team, including one
		// that is neither colour, leaves yellow as the enemy.
		Team enemyTeam = Team.YellowTeam;
		if (The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam)
		{
			enemyTeam = Team.BlueTeam;
		}
		
		// Starts at zero and updates on a strict ">", so only an enemy with positive health can be
		// picked, and on a tie the first one met in the lane's zone enumeration wins.
		int highestHealth = 0;
		TroopSprite highestHealthEnemyTroopSpriteInLane = null;

		// Unlike the health pick, this one considers every troop in the lane, friend or foe, and
		// it too needs a positive value to be picked.
		int highestCombined = 0;
		TroopSprite highestCombinedTroopSpriteInLane = null;
		
		// Board-wide lists, filled only when no lane is given.
		List<TroopSprite> troopSprites = new List<TroopSprite>();
		List<TroopSprite> mutateTroopSprites = new List<TroopSprite>();

		List<TroopSprite> friendlyTroopSprites = new List<TroopSprite>();
		List<TroopSprite> friendlyPushTroopSprites = new List<TroopSprite>();
		List<TroopSprite> enemyTroopSprites = new List<TroopSprite>();
		
		// Lane lists, filled only when a lane is given.
		List<TroopSprite> troopSpritesInLane = new List<TroopSprite>();
		List<TroopSprite> mutateTroopSpritesInLane = new List<TroopSprite>();
		List<TroopSprite> friendlyTroopSpritesInLane = new List<TroopSprite>();
		List<TroopSprite> friendlySoldierTroopSpritesInLane = new List<TroopSprite>();
		List<TroopSprite> friendlyPushTroopSpritesInLane = new List<TroopSprite>();
		List<TroopSprite> friendlyMutateTroopSpritesInLane = new List<TroopSprite>();
		List<TroopSprite> enemyTroopSpritesInLane = new List<TroopSprite>();
		List<TroopSprite> enemyTroopSpritesInLaneNonFlying = new List<TroopSprite>();
		List<TroopSprite> enemyTroopSpritesInLaneFlying = new List<TroopSprite>();

		// The enemy nearest the caster's own tube in the chosen lane; it stays null when no lane
		// is given or no enemy is found.
		TroopSprite closestEnemyTroopSprite = null;
		
		// LaneID.LENGTH is the "no lane" sentinel and selects the board-wide scan in the else
		// branch.
		if (laneID != LaneID.LENGTH)
		{
			// The lane's dictionary has one entry per zone, and a two-zone troop occupies two
			// entries (REVERSE TIME sets both), so each insert below is guarded with Contains to
			// keep every troop once. For example, a size-2 enemy is added to
			// enemyTroopSpritesInLane once, but its stats are compared twice, which does not
			// change the picks.
			foreach (KeyValuePair<ZoneID, Zone> kvp in The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID])
			{
				if (kvp.Value.Occupant != null)
				{
					TroopSprite troopSprite = kvp.Value.Occupant;
					if (!troopSpritesInLane.Contains(troopSprite))
					{
						troopSpritesInLane.Add(troopSprite);
					}

					// Example: troops at 3 AP/4 HP (sum 7) and 2 AP/6 HP (sum 8) leave the second
					// one as highestCombinedTroopSpriteInLane.
					if (troopSprite.troop.healthPoints + troopSprite.troop.attackPoints > highestCombined)
					{
						highestCombined = troopSprite.troop.healthPoints + troopSprite.troop.attackPoints;
						highestCombinedTroopSpriteInLane = troopSprite;
					}

					if (troopSprite.card.troopType == Troop.Type.Mutate && !mutateTroopSpritesInLane.Contains(troopSprite))
					{
						mutateTroopSpritesInLane.Add(troopSprite);
					}
					
					// Any occupant whose team is not enemyTeam falls through to the friendly lists
					// in the else branch.
					if (troopSprite.team == enemyTeam)
					{
						if (!enemyTroopSprites.Contains(troopSprite))
						{
							enemyTroopSprites.Add(troopSprite);
						}

						if (!enemyTroopSpritesInLane.Contains(troopSprite))
						{
							enemyTroopSpritesInLane.Add(troopSprite);
						}

						// Stealth enemies can never become the ORBITAL PHASER target, and an enemy
						// at 0 HP is never picked, because the comparison starts at 0.
						if (troopSprite.troop.healthPoints > highestHealth && !troopSprite.card.HasAbility("STEALTH"))
						{
							highestHealth = troopSprite.troop.healthPoints;
							highestHealthEnemyTroopSpriteInLane = troopSprite;
						}

						// Flying and ground enemies are kept apart so that ARTILLERY BARRAGE! hits
						// only ground troops and GRAVITY SMASH hits only flyers.
						if (troopSprite.card.HasAbility("FLYING"))
						{
							if (!enemyTroopSpritesInLaneFlying.Contains(troopSprite))
							{
								enemyTroopSpritesInLaneFlying.Add(troopSprite);
							}
						}
						else
						{
							if (!enemyTroopSpritesInLaneNonFlying.Contains(troopSprite))
							{
								enemyTroopSpritesInLaneNonFlying.Add(troopSprite);
							}
						}
					}
					else
					{
						if (!friendlyTroopSpritesInLane.Contains(troopSprite))
						{
							friendlyTroopSpritesInLane.Add(troopSprite);
						}
						
						if (troopSprite.card.role == CardRole.Push && !friendlyPushTroopSpritesInLane.Contains(troopSprite))
						{
							friendlyPushTroopSpritesInLane.Add(troopSprite);
						}

						// Mutate and Soldier are exclusive here: a friendly Mutate never enters
						// the soldier list read by KILL! KILL!, and the mutate list feeds FORM
						// MUTATRO.
						if (troopSprite.card.troopType == Troop.Type.Mutate)
						{
							if (!friendlyMutateTroopSpritesInLane.Contains(troopSprite))
							{
								friendlyMutateTroopSpritesInLane.Add(troopSprite);
							}
						} else if (troopSprite.card.troopType == Troop.Type.Soldier && !friendlySoldierTroopSpritesInLane.Contains(troopSprite))
						{
							friendlySoldierTroopSpritesInLane.Add(troopSprite);
						}
					}
				}
			}
			
			// Scans only interior zones, excluding both tubes, starting next to the caster's tube
			// and stopping at the first enemy. MIND CONTROL and SAUCER JACK therefore act on the
			// enemy nearest the caster. Friendly troops in between are passed over rather than
			// blocking the search.
			if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
			{
				for (int i = (int)ZoneID.BlueTube + 1; i <= (int)ZoneID.YellowTube - 1; ++i)
				{
			       	TroopSprite troopSpriteTmp = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][(ZoneID)i].Occupant;
			       	if (troopSpriteTmp != null)
					{
						if (troopSpriteTmp.team == enemyTeam)
						{
							closestEnemyTroopSprite = troopSpriteTmp;
							break;
						}
					}
			    }
			}
			else
			{
				// Yellow walks the same interior range in reverse, from the zone beside the yellow
				// tube toward the blue one.
				for (int i = (int)ZoneID.YellowTube - 1; i >= (int)ZoneID.BlueTube + 1; --i)
				{
			       	TroopSprite troopSpriteTmp = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][(ZoneID)i].Occupant;
			       	if (troopSpriteTmp != null)
					{
						if (troopSpriteTmp.team == enemyTeam)
						{
							closestEnemyTroopSprite = troopSpriteTmp;
							break;
						}
					}
			    }
			}
		}
		else
		{
			// Lane values 1 to 3 are cast to LaneID to cover the three battle lanes. No
			// highest-stat pick or closest enemy is computed in this mode.
			for (int laneIDInt = 1; laneIDInt <= 3; ++laneIDInt)
			{
				foreach (KeyValuePair<ZoneID, Zone> kvp in The.One.battleMgr.battlefield.battleLanes.zoneDict[(LaneID)laneIDInt])
				{
					if (kvp.Value.Occupant != null)
					{
						TroopSprite troopSprite = kvp.Value.Occupant;
						if (!troopSprites.Contains(troopSprite))
						{
							troopSprites.Add(troopSprite);
						}
						
						if (troopSprite.card.troopType == Troop.Type.Mutate && !mutateTroopSprites.Contains(troopSprite))
						{
							mutateTroopSprites.Add(troopSprite);
						}

						if (troopSprite.team == enemyTeam)
						{
							if (!enemyTroopSprites.Contains(troopSprite))
							{
								enemyTroopSprites.Add(troopSprite);
							}
						}
						else
						{
							if (!friendlyTroopSprites.Contains(troopSprite))
							{
								friendlyTroopSprites.Add(troopSprite);
							}
							
							if (troopSprite.card.role == CardRole.Push && !friendlyPushTroopSprites.Contains(troopSprite))
							{
								friendlyPushTroopSprites.Add(troopSprite);
							}
						}
					}
				}
			}
		}

		// The beam width is the absolute x distance between the two markers, so it follows the
		// markers wherever they sit. It is applied to all twelve beams on every Execute, whatever
		// the card, before any beam is shown.
		float phaserWidth = Math.Abs(phaserWidthMarkerBlue.transform.position.x - phaserWidthMarkerYellow.transform.position.x);

		phasersBlue1[1].width = phaserWidth;
		phasersBlue1[2].width = phaserWidth;
		phasersBlue1[3].width = phaserWidth;

		phasersBlue2[1].width = phaserWidth;
		phasersBlue2[2].width = phaserWidth;
		phasersBlue2[3].width = phaserWidth;

		phasersYellow1[1].width = phaserWidth;
		phasersYellow1[2].width = phaserWidth;
		phasersYellow1[3].width = phaserWidth;

		phasersYellow2[1].width = phaserWidth;
		phasersYellow2[2].width = phaserWidth;
		phasersYellow2[3].width = phaserWidth;

		// Each beam's UpdateCamera runs only after every width has been assigned.
		phasersBlue1[1].UpdateCamera();
		phasersBlue1[2].UpdateCamera();
		phasersBlue1[3].UpdateCamera();
		
		phasersBlue2[1].UpdateCamera();
		phasersBlue2[2].UpdateCamera();
		phasersBlue2[3].UpdateCamera();
		
		phasersYellow1[1].UpdateCamera();
		phasersYellow1[2].UpdateCamera();
		phasersYellow1[3].UpdateCamera();
		
		phasersYellow2[1].UpdateCamera();
		phasersYellow2[2].UpdateCamera();
		phasersYellow2[3].UpdateCamera();
		
		// Each case label must match cardName exactly, punctuation included. Steps awaited with
		// yield return must finish before the case moves on. Coroutines started with a bare
		// StartCoroutine run alongside, and the polling loops that follow them wait for them.
		switch (card.cardName)
		{
		case "AIRLOCK MISHAP":
			// Gives the opponent's COUNTERSPY cards a chance to fire first; if one does,
			// _counterspyHappened is set and the hand effect below is skipped.
			yield return StartCoroutine(CheckForCounterspy());

			if (!_counterspyHappened)
			{
				// cardHand is the blue hand and cardHandYellow the yellow one, as RECON ADVANCE!
				// and CheckForCounterspy show, so this branch targets the opponent's hand.
				if (The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam)
				{
					yield return StartCoroutine(The.One.battleMgr.cardHand.AirlockMishap());
				}
				else
				{
					yield return StartCoroutine(The.One.battleMgr.cardHandYellow.AirlockMishap());
				}
			}
			break;
		
		case "ARM GRENADES!":
			// Acts only on friends in the chosen lane. With none, a failure poof plays unless
			// turbo mode is on, in which case nothing visible happens.
			if (friendlyTroopSpritesInLane.Count > 0)
			{
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
				foreach (TroopSprite troopSprite in friendlyTroopSpritesInLane)
				{
					// SPLASH stacks: an existing value rises by one, otherwise the ability is
					// added at 1. Example: SPLASH 2 becomes 3, and a troop without SPLASH gets
					// SPLASH 1.
					if (troopSprite.card.HasAbility("SPLASH"))
					{
						troopSprite.card.abilityValues["SPLASH"] = troopSprite.card.abilityValues["SPLASH"] + 1;
					}
					else
					{
						troopSprite.card.AddAbility("SPLASH", 1);
					}

					// AnimateBuff is started without waiting, so every troop animates at once. The
					// next loop waits on each troop's effect sprite in turn and so ends when the
					// slowest one is done.
					StartCoroutine(troopSprite.AnimateBuff());
					troopSprite.ShowBuffIcon();
				}
				
				foreach (TroopSprite troopSprite in friendlyTroopSpritesInLane)
				{
					while (troopSprite.effectSprite.IsAnimating()) yield return null;
				}
			} else if (!The.One.persistenceMgr.isTurboMode)
			{
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
				yield return StartCoroutine(Poof(laneID));
			}
			break;
		
		case "ARMOR COLUMN!":
			// Three deploy calls with the same card are awaited one after another, so each unit
			// finishes deploying before the next one starts.
			Card armorColumnTankCard = The.One.csvMgr.GetCard("ARMOR COLUMN");
			yield return StartCoroutine(The.One.battleMgr.battlefield.DeployTroop(armorColumnTankCard, laneID, Team.None));
			yield return StartCoroutine(The.One.battleMgr.battlefield.DeployTroop(armorColumnTankCard, laneID, Team.None));
			yield return StartCoroutine(The.One.battleMgr.battlefield.DeployTroop(armorColumnTankCard, laneID, Team.None));
			break;
		
		case "ARMOR RESUPPLY!":
			if (friendlyTroopSpritesInLane.Count > 0)
			{
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
				foreach (TroopSprite troopSprite in friendlyTroopSpritesInLane)
				{
					troopSprite.card.StackAbility("ARMOR", 1);
					StartCoroutine(troopSprite.AnimateBuff());
					troopSprite.ShowBuffIcon();
				}
				
				foreach (TroopSprite troopSprite in friendlyTroopSpritesInLane)
				{
					while (troopSprite.effectSprite.IsAnimating()) yield return null;
				}
			} else if (!The.One.persistenceMgr.isTurboMode)
			{
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
				yield return StartCoroutine(Poof(laneID));
			}
			break;
		
		// This case has no failure branch, so the lane explosion plays even when the lane holds no
		// ground enemy.
		case "ARTILLERY BARRAGE!":
			The.One.battleMgr.laneSploder.style = LaneSploder.Style.Bomb;
			The.One.battleMgr.laneSploder.StartSplode(laneID);
			// Only ground enemies in the lane are hit; stealth ones shout their ability and take
			// no damage.
			foreach (TroopSprite troopSprite in enemyTroopSpritesInLaneNonFlying)
			{
				if (troopSprite.card.HasAbility("STEALTH"))
				{
					troopSprite.ShoutAbility("STEALTH");
				}
				else
				{
					StartCoroutine(troopSprite.AdjustHealth(-3));
				}
			}
			
			// Waits for both the effect sprite and the AnimatingEffect state to end before any
			// death check, so the health change has finished animating before CheckForDeath runs.
			foreach (TroopSprite troopSprite in enemyTroopSpritesInLaneNonFlying)
			{
				while (troopSprite.effectSprite.IsAnimating()) yield return null;
				
				while (troopSprite.state == TroopSprite.State.AnimatingEffect) yield return null;
			}
			
			// StopShouting ends any stealth shout. The yield after each CheckForDeath starts the
			// death checks one frame apart.
			foreach (TroopSprite troopSprite in enemyTroopSpritesInLaneNonFlying)
			{
				troopSprite.StopShouting();
				StartCoroutine(troopSprite.CheckForDeath());
				yield return null;
			}
			
			while (The.One.battleMgr.laneSploder.isAnimating) yield return null;
			
			// Started on gameMgr rather than on this component, so Reset's StopAllCoroutines does
			// not stop this wait.
			yield return The.One.gameMgr.StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());
			break;
		
		case "ASTRO NINJAS!":
			Card astroNinjaUnitCard = The.One.csvMgr.GetCard("ASTRO NINJA");
			// Deploys one unit to each of lanes A, B and C in turn, ignoring laneID.
			yield return StartCoroutine(The.One.battleMgr.battlefield.DeployTroop(astroNinjaUnitCard, LaneID.A, Team.None));
			yield return StartCoroutine(The.One.battleMgr.battlefield.DeployTroop(astroNinjaUnitCard, LaneID.B, Team.None));
			yield return StartCoroutine(The.One.battleMgr.battlefield.DeployTroop(astroNinjaUnitCard, LaneID.C, Team.None));
			break;
		
		case "BIOAGENT HX":
			// troopSprites is filled only by the no-lane scan, so this hits every troop on the
			// board, friend and foe, and needs the card to be executed without a lane.
			if (troopSprites.Count > 0)
			{
				The.One.battleMgr.laneSploder.style = LaneSploder.Style.Generic;
				// Passes LaneID.None to StartSplode for this board-wide effect, whereas ARTILLERY
				// BARRAGE! passes its own lane.
				The.One.battleMgr.laneSploder.StartSplode(LaneID.None);
				foreach (TroopSprite troopSprite in troopSprites)
				{
					if (troopSprite.card.HasAbility("STEALTH"))
					{
						troopSprite.ShoutAbility("STEALTH");
					}
					else
					{
						// Deals 3 damage to each non-stealth troop. The second argument, true, is
						// also passed by NEURAL LEECH but by none of the other damage tactics.
						StartCoroutine(troopSprite.AdjustHealth(-3, true));
					}
				}
				
				foreach (TroopSprite troopSprite in troopSprites)
				{
					while (troopSprite.effectSprite.IsAnimating()) yield return null;
					
					while (troopSprite.state == TroopSprite.State.AnimatingEffect) yield return null;
				}
				
				foreach (TroopSprite troopSprite in troopSprites)
				{
					troopSprite.StopShouting();
					StartCoroutine(troopSprite.CheckForDeath());
					yield return null;
				}
				
				while (The.One.battleMgr.laneSploder.isAnimating) yield return null;
				
				yield return The.One.gameMgr.StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());
			} else if (!The.One.persistenceMgr.isTurboMode)
			{
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
				yield return StartCoroutine(PoofAll());
			}
			break;
		
		case "BLOK'S SHOUT!":
			yield return StartCoroutine(CheckForCounterspy());

			if (!_counterspyHappened)
			{
				if (The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam)
				{
					yield return StartCoroutine(The.One.battleMgr.cardHand.BloksShout());
				}
				else
				{
					yield return StartCoroutine(The.One.battleMgr.cardHandYellow.BloksShout());
				}
			}
			break;
		
		case "BRAIN BLAST!":
			yield return StartCoroutine(CheckForCounterspy());

			if (!_counterspyHappened)
			{
				if (The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam)
				{
					yield return StartCoroutine(The.One.battleMgr.cardHand.BrainBlast());
				}
				else
				{
					yield return StartCoroutine(The.One.battleMgr.cardHandYellow.BrainBlast());
				}
			}
			break;
		
		case "DEPLOY SEMTEX!":
			// Board-wide friends only. A troop that already has C4 is skipped, so repeated plays
			// do not stack C4 and that troop gets no buff animation.
			if (friendlyTroopSprites.Count > 0)
			{
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
				foreach (TroopSprite troopSprite in friendlyTroopSprites)
				{
					if (!troopSprite.card.HasAbility("C4"))
					{
						// C4 is added with the value -1, the same value LASER UPGRADE and OSCAR
						// MIKE! use for the abilities they grant.
						troopSprite.card.AddAbility("C4", -1);
						StartCoroutine(troopSprite.AnimateBuff());
						troopSprite.ShowBuffIcon();
					}
				}
				
				foreach (TroopSprite troopSprite in friendlyTroopSprites)
				{
					while (troopSprite.effectSprite.IsAnimating()) yield return null;
				}
			} else if (!The.One.persistenceMgr.isTurboMode)
			{
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
				yield return StartCoroutine(PoofAll());
			}
			break;
		
		case "ELECWAVE":
			// enemyTroopSprites holds every enemy on the board when no lane is given, or only that
			// lane's enemies when one is.
			if (enemyTroopSprites.Count > 0)
			{
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Debuff1);
				foreach (TroopSprite troopSprite in enemyTroopSprites)
				{
					bool animated = false;

					// The loop works on a copy of the ability names, so it does not depend on any
					// change RemoveAbility makes to the card's abilities; a Dictionary changed
					// during a foreach over it throws.
					List<string> abilityList = new List<string>();
					foreach (KeyValuePair<string, int> kvp in troopSprite.card.abilityValues)
					{
						abilityList.Add(kvp.Key);
					}

					foreach (string ability in abilityList)
					{
						// Strips every ability not on this keep list, MINE LAYER included. A troop
						// whose abilities are all on the list and whose role is not Push is left
						// unchanged and gets no debuff icon.
						if (ability != "ABDUCT" &&
						    ability != "FLYING" &&
						    ability != "FRENZY" &&
						    ability != "GENEPUMP" &&
						    ability != "PHALANX" &&
						    ability != "RESUPPLY" &&
						    ability != "SQUAD" &&
						    ability != "STIMPACK" &&
						    ability != "SUPPRESSION" &&
						    ability != "SURPRISE" &&
						    ability != "TACTICIAN" &&
						    ability != "TINKER" &&
						    ability != "UPGRADE" &&
						    ability != "INSPIRE" &&
						    ability != "PSYBLAST")
						{
							troopSprite.card.RemoveAbility(ability);
							animated = true;
						}
					}

					// A troop that lost MINE LAYER has no mine left to drop.
					if (!troopSprite.card.HasAbility("MINE LAYER"))
					{
						troopSprite.hasLandMine = false;
					}
					
					// Push troops become Offensive, and their green AP/HP badge is swapped for the
					// red one; this change alone is enough to show the debuff icon.
					if (troopSprite.card.role == CardRole.Push)
					{
						troopSprite.card.role = CardRole.Offensive;
						troopSprite.aphpButtonGreen.gameObject.SetActive(false);
						troopSprite.aphpButtonRed.gameObject.SetActive(true);
						animated = true;
					}
					
					if (animated)
					{
						troopSprite.ShowDebuffIcon();
						StartCoroutine(troopSprite.AnimateDebuff());
					}
				}
				
				foreach (TroopSprite troopSprite in enemyTroopSprites)
				{
					while (troopSprite.effectSprite.IsAnimating()) yield return null;
				}

				// Once all animations have ended, effect sprites are hidden on every enemy in the
				// list, including those that were not debuffed.
				foreach (TroopSprite troopSprite in enemyTroopSprites)
				{
					troopSprite.effectSprite.gameObject.SetActive(false);
				}
			}
			else if (!The.One.persistenceMgr.isTurboMode)
			{
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
				yield return StartCoroutine(PoofAll());
			}
			break;
		
		case "ENTRENCH!":
			// Push-role friends across the board only, so the card must be executed without a
			// lane.
			if (friendlyPushTroopSprites.Count > 0)
			{
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
				foreach (TroopSprite troopSprite in friendlyPushTroopSprites)
				{
					troopSprite.troop.attackPoints++;
					troopSprite.troop.healthPoints += 2;
					
					troopSprite.card.attackPoints++;
					troopSprite.card.healthPoints += 2;
					
					// Troop and card each gain +1 AP and +2 HP, and card max health rises only
					// when the new card health exceeds it. Example: card HP 5 with max 6 becomes
					// 7, and max becomes 7; card HP 3 with max 6 becomes 5, and max stays 6.
					if (troopSprite.card.healthPoints > troopSprite.card.maxHealthPoints)
					{
						troopSprite.card.maxHealthPoints = troopSprite.card.healthPoints;
					}
					
					troopSprite.UpdateApHpText();
					StartCoroutine(troopSprite.AnimateBuff());
					troopSprite.ShowBuffIcon();
				}
				
				foreach (TroopSprite troopSprite in friendlyPushTroopSprites)
				{
					while (troopSprite.effectSprite.IsAnimating()) yield return null;
				}
			} else if (!The.One.persistenceMgr.isTurboMode)
			{
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
				yield return StartCoroutine(PoofAll());
			}
			break;
		
		case "FIRE AT WILL!":
			if (enemyTroopSpritesInLane.Count > 0)
			{
				// Pending damage starts at each non-stealth enemy's full health, so a lane with 5
				// or fewer total HP is wiped out. Stealth enemies shout and get no entry.
				int totalHP = 0;
				Dictionary<TroopSprite, int> pendingDamage = new Dictionary<TroopSprite, int>();
				foreach (TroopSprite troopSprite in enemyTroopSpritesInLane)
				{
					if (troopSprite.card.HasAbility("STEALTH"))
					{
						troopSprite.ShoutAbility("STEALTH");
					}
					else
					{
						totalHP += troopSprite.troop.healthPoints;
						pendingDamage[troopSprite] = troopSprite.troop.healthPoints;
					}
				}
				
				// Above 5 total, single points are taken back from random enemies until the
				// remaining pending sum equals i, which stops at 5. So exactly 5 damage is spread
				// at random over the non-stealth enemies. Example: enemies at 4 and 3 HP give 7;
				// two random decrements might leave 3 and 2, dealing 3 and 2.
				if (totalHP > 5)
				{
					for (int i = totalHP; i > 5 && enemyTroopSpritesInLane.Count > 0; )
					{
						TroopSprite targetEnemy = enemyTroopSpritesInLane[UnityEngine.Random.Range(0, enemyTroopSpritesInLane.Count)];
						// The random pick can land on a stealth enemy, which is still in the list;
						// it is dropped from the list without using up a point. Dictionary.Remove
						// on a key that is not there simply returns false.
						if (targetEnemy.card.HasAbility("STEALTH"))
						{
							targetEnemy.ShoutAbility("STEALTH");
							pendingDamage.Remove(targetEnemy);
							enemyTroopSpritesInLane.Remove(targetEnemy);
						}
						else if (pendingDamage[targetEnemy] > 0)
						{
							pendingDamage[targetEnemy] = pendingDamage[targetEnemy] - 1;
							i = i - 1;
						}
						else
						{
							// An enemy whose pending damage is already 0 leaves the list so later
							// picks skip it. The removals in this loop leave
							// enemyTroopSpritesInLane trimmed for the rest of this Execute.
							pendingDamage.Remove(targetEnemy);
							enemyTroopSpritesInLane.Remove(targetEnemy);
						}
					}
				}
				
				foreach (KeyValuePair<TroopSprite, int> pendingDamageKVP in pendingDamage)
				{
					StartCoroutine(pendingDamageKVP.Key.AdjustHealth(pendingDamageKVP.Value * -1));
				}
				
				foreach (KeyValuePair<TroopSprite, int> pendingDamageKVP in pendingDamage)
				{
					while (pendingDamageKVP.Key.effectSprite.IsAnimating()) yield return null;
					
					while (pendingDamageKVP.Key.state == TroopSprite.State.AnimatingEffect) yield return null;
				}
				
				// Clears shouts over enemyTroopSprites, which still holds every lane enemy,
				// including stealth ones removed from enemyTroopSpritesInLane above.
				foreach (TroopSprite enemyTroopSprite in enemyTroopSprites)
				{
					enemyTroopSprite.StopShouting();
				}
				
				// All death checks start in the same frame here, and the loop after this one waits
				// on their effect sprites.
				foreach (KeyValuePair<TroopSprite, int> pendingDamageKVP in pendingDamage)
				{
					StartCoroutine(pendingDamageKVP.Key.CheckForDeath());
				}
				
				foreach (KeyValuePair<TroopSprite, int> pendingDamageKVP in pendingDamage)
				{
					while (pendingDamageKVP.Key.effectSprite.IsAnimating()) yield return null;
				}
			} else if (!The.One.persistenceMgr.isTurboMode)
			{
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
				yield return StartCoroutine(Poof(laneID));
			}
			break;
			
		case "FORM MUTATRO":

			int combinedAP = 0;
			int combinedHP = 0;

			// In turbo mode the magic animation and its wait are skipped, and the merge goes
			// straight ahead.
			if (!The.One.persistenceMgr.isTurboMode)
			{
				foreach (TroopSprite troopSprite in friendlyMutateTroopSpritesInLane)
				{
					troopSprite.effectSprite.gameObject.SetActive(true);
					troopSprite.effectSprite.PlayAnim("magic");
				}
				
				foreach (TroopSprite troopSprite in friendlyMutateTroopSpritesInLane)
				{
					while (troopSprite.effectSprite.IsAnimating()) yield return null;
				}
			}

			// AP and HP are read from the live troop values before each troop is recycled.
			// Example: friendly Mutates at 2/3 and 1/4 give a MUTATRO with 3 AP, 7 HP and 7 max
			// HP.
			foreach (TroopSprite troopSprite in friendlyMutateTroopSpritesInLane)
			{
				combinedAP += troopSprite.troop.attackPoints;
				combinedHP += troopSprite.troop.healthPoints;

				troopSprite.Recycle();
			}

			// One frame passes after recycling before the merged unit is created and deployed.
			yield return null;

			// The card returned by GetCard has its attack, health and max health overwritten with
			// the sums before it is deployed into the lane.
			Card mutatroCard = The.One.csvMgr.GetCard("MUTATRO");
			mutatroCard.attackPoints = combinedAP;
			mutatroCard.healthPoints = combinedHP;
			mutatroCard.maxHealthPoints = combinedHP;

			yield return StartCoroutine(The.One.battleMgr.battlefield.DeployTroop(mutatroCard, laneID, Team.None));
			break;

		case "GENERATE CLONE":
			// The source troop can belong to either team, and its own card object is passed to
			// DeployTroop for the new unit.
			if (highestCombinedTroopSpriteInLane != null)
			{
				if (!The.One.persistenceMgr.isTurboMode)
				{
					highestCombinedTroopSpriteInLane.effectSprite.gameObject.SetActive(true);
					highestCombinedTroopSpriteInLane.effectSprite.PlayAnim("magic");
				}
				
				// The deploy is awaited while the source troop's magic animation plays; the loop
				// after it waits for that animation only if it is still running.
				yield return StartCoroutine(The.One.battleMgr.battlefield.DeployTroop(highestCombinedTroopSpriteInLane.card, laneID, Team.None));
				
				while (highestCombinedTroopSpriteInLane.effectSprite.IsAnimating()) yield return null;

				highestCombinedTroopSpriteInLane.effectSprite.gameObject.SetActive(false);
			} else if (!The.One.persistenceMgr.isTurboMode)
			{
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
				yield return StartCoroutine(Poof(laneID));
			}
			break;
		
		case "GRAVITY SMASH":
			// Only flying enemies in the lane take 4 damage, with no stealth check. The failure
			// branch has no turbo check, so here the poof plays even in turbo mode.
			if (enemyTroopSpritesInLaneFlying.Count > 0)
			{
				foreach (TroopSprite troopSprite in enemyTroopSpritesInLaneFlying)
				{
					StartCoroutine(troopSprite.AdjustHealth(-4));
				}
				
				foreach (TroopSprite troopSprite in enemyTroopSpritesInLaneFlying)
				{
					while (troopSprite.effectSprite.IsAnimating()) yield return null;
					
					while (troopSprite.state == TroopSprite.State.AnimatingEffect) yield return null;
				}
				
				// Death checks run one frame apart, only for the flyers that were hit.
				foreach (TroopSprite troopSprite in enemyTroopSpritesInLaneFlying)
				{
					StartCoroutine(troopSprite.CheckForDeath());
					yield return null;
				}
				
				yield return The.One.gameMgr.StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());
			} else
			{
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
				yield return StartCoroutine(Poof(laneID));
			}
			break;
		
		case "GUERRILLA STRIKE!":
			Vector3 guerrillaStrikeStartPos = Vector3.zero;
			Vector3 guerrillaStrikeEndPos = Vector3.zero;
			// The runner travels from the caster's tube to the enemy's in both branches, matching
			// the direction of the zone walk below.
			if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
			{
				guerrillaStrikeStartPos = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][ZoneID.BlueTube].transform.position;
				guerrillaStrikeEndPos = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][ZoneID.YellowTube].transform.position;
			}
			else
			{
				guerrillaStrikeStartPos = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][ZoneID.YellowTube].transform.position;
				guerrillaStrikeEndPos = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][ZoneID.BlueTube].transform.position;
			}
			
			// StartRun is not awaited; the zone walk below runs while the runner moves.
			guerrillaStrikeLaneRunner.StartRun(guerrillaStrikeStartPos, guerrillaStrikeEndPos, 15);
			
			StartCoroutine(The.One.soundMgr.StrafingRun());
			
			List<TroopSprite> guerrillaStrikeTargets = new List<TroopSprite>();
			if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
			{
				// Walks interior zones from the caster's side and hits each enemy once, even one
				// spanning two zones. Flying and stealth enemies shout instead of taking the 1
				// damage.
				for (int i = (int)ZoneID.BlueTube + 1; i <= (int)ZoneID.YellowTube - 1; ++i)
				{
					Zone zone = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][(ZoneID)i];
					if (zone.Occupant != null && zone.Occupant.team == enemyTeam && !guerrillaStrikeTargets.Contains(zone.Occupant))
					{
						if (zone.Occupant.card.HasAbility("FLYING"))
						{
							zone.Occupant.ShoutAbility("FLYING");
						}
						else if (zone.Occupant.card.HasAbility("STEALTH"))
				    	{
				    		zone.Occupant.ShoutAbility("STEALTH");
				    	}
				    	else
				    	{
					    	guerrillaStrikeTargets.Add(zone.Occupant);
					    	StartCoroutine(zone.Occupant.AdjustHealth(-1));
				    	}
			    	}
			    	
			    	// Each interior zone, occupied or not, waits a fixed fraction of the runner's
			    	// AdjustedAnimLength, which spreads the hits across the run.
			    	yield return new WaitForSeconds(guerrillaStrikeLaneRunner.AdjustedAnimLength / 19f);
		    	}
			}
			else
			{
				for (int i = (int)ZoneID.YellowTube - 1; i >= (int)ZoneID.BlueTube + 1; --i)
				{
					Zone zone = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][(ZoneID)i];
					if (zone.Occupant != null && zone.Occupant.team == enemyTeam && !guerrillaStrikeTargets.Contains(zone.Occupant))
					{
						if (zone.Occupant.card.HasAbility("FLYING"))
						{
							zone.Occupant.ShoutAbility("FLYING");
						}
						else if (zone.Occupant.card.HasAbility("STEALTH"))
				    	{
				    		zone.Occupant.ShoutAbility("STEALTH");
				    	}
				    	else
				    	{
					    	guerrillaStrikeTargets.Add(zone.Occupant);
					    	StartCoroutine(zone.Occupant.AdjustHealth(-1));
				    	}
			    	}
			    	
			    	yield return new WaitForSeconds(guerrillaStrikeLaneRunner.AdjustedAnimLength / 19f);
		    	}
			}
			
			while (guerrillaStrikeLaneRunner.isAnimating) yield return null;
			
			// Waits for each hit troop's damage animation before clearing shouts and checking
			// deaths.
			foreach (TroopSprite troopSprite in guerrillaStrikeTargets)
			{
				while (troopSprite.effectSprite.IsAnimating()) yield return null;
				while (troopSprite.state == TroopSprite.State.AnimatingEffect) yield return null;
			}
			
			// Shouts are cleared for every enemy in the lane, because flying and stealth enemies
			// shouted without becoming targets.
			foreach (TroopSprite troopSprite in enemyTroopSpritesInLane)
			{
				troopSprite.StopShouting();
			}
			
			// Only damaged targets get a death check, one per frame.
			foreach (TroopSprite troopSprite in guerrillaStrikeTargets)
			{
				StartCoroutine(troopSprite.CheckForDeath());
				yield return null;
			}
			
			yield return The.One.gameMgr.StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());
			break;
		
		case "GUNG HO!":
			if (friendlyTroopSpritesInLane.Count > 0)
			{
				// Delegates to the battlefield, which gives +1 AP to the current team's units in
				// this lane; the final false is passed through unchanged.
				yield return StartCoroutine(The.One.battleMgr.battlefield.BuffDebuffUnits(BuffDebuffType.AP, 1, laneID, The.One.battleMgr.turnMgr.currentTeam, false));
			}
			
			else if (!The.One.persistenceMgr.isTurboMode)
			{
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
				yield return StartCoroutine(Poof(laneID));
			}
			break;
		
		case "KILL! KILL!":
			// Needs friendly Soldier-type troops in the lane. Each gains COUNTER STRIKE at value 0
			// and +1 AP on both troop and card.
			if (friendlySoldierTroopSpritesInLane.Count > 0)
			{
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
				foreach (TroopSprite troopSprite in friendlySoldierTroopSpritesInLane)
				{
					troopSprite.card.AddAbility("COUNTER STRIKE", 0);
					troopSprite.troop.attackPoints++;
					troopSprite.card.attackPoints++;
					troopSprite.UpdateApHpText();
					StartCoroutine(troopSprite.AnimateBuff());
					troopSprite.ShowBuffIcon();
				}
				
				// Waits on all friends in the lane, a superset of the soldiers that animated.
				foreach (TroopSprite troopSprite in friendlyTroopSpritesInLane)
				{
					while (troopSprite.effectSprite.IsAnimating()) yield return null;
				}
			} else if (!The.One.persistenceMgr.isTurboMode)
			{
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
				yield return StartCoroutine(Poof(laneID));
			}
			break;
		
		case "LASER UPGRADE":
			// Adds ARMOR PIERCING and PENETRATE to every friend on the board that lacks them, and
			// plays the buff if either was added. Needs the no-lane form.
			if (friendlyTroopSprites.Count > 0)
			{
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
				foreach (TroopSprite troopSprite in friendlyTroopSprites)
				{
					bool playAnim = false;
					
					if (!troopSprite.card.HasAbility("ARMOR PIERCING"))
					{
						troopSprite.card.AddAbility("ARMOR PIERCING", -1);
						playAnim = true;
					}
					
					if (!troopSprite.card.HasAbility("PENETRATE"))
					{
						troopSprite.card.AddAbility("PENETRATE", -1);
						playAnim = true;
					}
					
					if (playAnim)
					{
						troopSprite.ShowBuffIcon();
						StartCoroutine(troopSprite.AnimateBuff());
					}
				}
				
				foreach (TroopSprite troopSprite in friendlyTroopSprites)
				{
					while (troopSprite.effectSprite.IsAnimating()) yield return null;
				}
			} else if (!The.One.persistenceMgr.isTurboMode)
			{
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
				yield return StartCoroutine(PoofAll());
			}
			break;
		
		case "MAN UP!":
			if (friendlyTroopSpritesInLane.Count > 0)
			{
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
				// Adds one ARMOR stack and +2 to troop health, card health and card max health
				// together, so a troop at full health stays at full health.
				foreach (TroopSprite troopSprite in friendlyTroopSpritesInLane)
				{
					troopSprite.card.StackAbility("ARMOR", 1);
					troopSprite.troop.healthPoints += 2;
					troopSprite.card.healthPoints += 2;
					troopSprite.card.maxHealthPoints += 2;
					troopSprite.UpdateApHpText();
					StartCoroutine(troopSprite.AnimateBuff());
					troopSprite.ShowBuffIcon();
				}
				
				foreach (TroopSprite troopSprite in friendlyTroopSpritesInLane)
				{
					while (troopSprite.effectSprite.IsAnimating()) yield return null;
				}
			} else if (!The.One.persistenceMgr.isTurboMode)
			{
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
				yield return StartCoroutine(Poof(laneID));
			}
			break;
		
		case "MEDIC DISPATCH!":
			Vector3 medicDispatchStartPos = Vector3.zero;
			Vector3 medicDispatchEndPos = Vector3.zero;
			// Same run and zone walk as GUERRILLA STRIKE!, but the targets are the caster's own
			// troops. Flying and stealth troops are not excluded, and there is no failure path
			// when the lane has none.
			if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
			{
				medicDispatchStartPos = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][ZoneID.BlueTube].transform.position;
				medicDispatchEndPos = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][ZoneID.YellowTube].transform.position;
			}
			else
			{
				medicDispatchStartPos = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][ZoneID.YellowTube].transform.position;
				medicDispatchEndPos = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][ZoneID.BlueTube].transform.position;
			}
			
			medicDispatchLaneRunner.StartRun(medicDispatchStartPos, medicDispatchEndPos, 15);
			
			List<TroopSprite> medicDispatchTargets = new List<TroopSprite>();
			if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
			{
				for (int i = (int)ZoneID.BlueTube + 1; i <= (int)ZoneID.YellowTube - 1; ++i)
				{
					Zone zone = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][(ZoneID)i];
					if (zone.Occupant != null && zone.Occupant.team == The.One.battleMgr.turnMgr.currentTeam && !medicDispatchTargets.Contains(zone.Occupant))
					{
				    	medicDispatchTargets.Add(zone.Occupant);
					    // Each friend gets +3 HP through BuffDebuff once, even if it spans two
					    // zones.
					    StartCoroutine(zone.Occupant.BuffDebuff(BuffDebuffType.HP, 3));
					    zone.Occupant.ShowBuffIcon();
			    	}
			    	
			    	yield return new WaitForSeconds(medicDispatchLaneRunner.AdjustedAnimLength / 19f);
		    	}
			}
			else
			{
				for (int i = (int)ZoneID.YellowTube - 1; i >= (int)ZoneID.BlueTube + 1; --i)
				{
					Zone zone = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][(ZoneID)i];
					if (zone.Occupant != null && zone.Occupant.team == The.One.battleMgr.turnMgr.currentTeam && !medicDispatchTargets.Contains(zone.Occupant))
					{
				    	medicDispatchTargets.Add(zone.Occupant);
					    StartCoroutine(zone.Occupant.BuffDebuff(BuffDebuffType.HP, 3));
					    zone.Occupant.ShowBuffIcon();
			    	}
			    	
			    	yield return new WaitForSeconds(medicDispatchLaneRunner.AdjustedAnimLength / 19f);
		    	}
			}
			
			while (medicDispatchLaneRunner.isAnimating) yield return null;
			
			foreach (TroopSprite troopSprite in medicDispatchTargets)
			{
				while (troopSprite.effectSprite.IsAnimating()) yield return null;
				while (troopSprite.state == TroopSprite.State.AnimatingEffect) yield return null;
			}
			
			foreach (TroopSprite troopSprite in medicDispatchTargets)
			{
				// Death checks still run on the healed troops, one per frame.
				StartCoroutine(troopSprite.CheckForDeath());
				yield return null;
			}
			
			yield return The.One.gameMgr.StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());
			break;
		
		case "MIND CONTROL":
			// Acts only on the enemy nearest the caster's tube. If that troop is not a Soldier or
			// Mutate, or has stealth, the card fails even when enemies further back would qualify.
			if (closestEnemyTroopSprite != null)
			{
				if ((closestEnemyTroopSprite.card.troopType == Troop.Type.Soldier ||
				    closestEnemyTroopSprite.card.troopType == Troop.Type.Mutate) &&
				    !closestEnemyTroopSprite.card.HasAbility("STEALTH"))
				{
					if (!The.One.persistenceMgr.isTurboMode)
					{
						closestEnemyTroopSprite.effectSprite.gameObject.SetActive(true);
						closestEnemyTroopSprite.effectSprite.PlayAnim("magic");
						The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
						
						while (closestEnemyTroopSprite.effectSprite.IsAnimating()) yield return null;
						
						closestEnemyTroopSprite.effectSprite.gameObject.SetActive(false);
					}
					
					// CheckForEnemyLandMine is awaited right after the team change, so it runs
					// with the troop already on its new side.
					closestEnemyTroopSprite.ChangeTeam(The.One.battleMgr.turnMgr.currentTeam);
					yield return StartCoroutine(closestEnemyTroopSprite.CheckForEnemyLandMine());
				}
				else
				{
					if (!The.One.persistenceMgr.isTurboMode)
					{
						// On this failure the troop itself plays the poof, not the tube; the
						// stealth shout shows why the card failed.
						if (closestEnemyTroopSprite.card.HasAbility("STEALTH") && !The.One.persistenceMgr.isTurboMode)
						{
							closestEnemyTroopSprite.ShoutAbility("STEALTH");
						}
						closestEnemyTroopSprite.effectSprite.gameObject.SetActive(true);
						closestEnemyTroopSprite.effectSprite.PlayAnim("poof");
						The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
						
						while (closestEnemyTroopSprite.effectSprite.IsAnimating()) yield return null;
						
						closestEnemyTroopSprite.effectSprite.gameObject.SetActive(false);
						closestEnemyTroopSprite.StopShouting();
					}
				}
			}
			else if (!The.One.persistenceMgr.isTurboMode)
			{
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
				yield return StartCoroutine(Poof(laneID));
			}
			break;
		
		case "MIND UPGRADE!":
			The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.CardLoot);
			// Only adds points and plays a sound; the board is left unchanged.
			The.One.battleMgr.scoreMgr.AddPoints(10000);
			break;
		
		case "MUTATE BIOWEAPON":
			yield return StartCoroutine(CheckForCounterspy());

			if (!_counterspyHappened)
			{
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Debuff1);
				if (The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam)
				{
					// Places a MUTATE INTRUDER! trap card in the opponent's hand. When that card
					// is executed, the case below deploys a MUTATE INTRUDER unit into the chosen
					// lane.
					yield return StartCoroutine(The.One.battleMgr.cardHand.InsertTrapCard("MUTATE INTRUDER!"));
				}
				else
				{
					yield return StartCoroutine(The.One.battleMgr.cardHandYellow.InsertTrapCard("MUTATE INTRUDER!"));
				}
			}
			break;
		
		case "MUTATE INTRUDER!":
			Card mutateIntruderUnitCard = The.One.csvMgr.GetCard("MUTATE INTRUDER");
			yield return StartCoroutine(The.One.battleMgr.battlefield.DeployTroop(mutateIntruderUnitCard, laneID, Team.None));
			break;
		
		case "NEURAL LEECH":
			if (enemyTroopSpritesInLane.Count > 0)
			{
				// Each non-stealth enemy in the lane loses 1 HP and adds 1 to the heal for the
				// caster's commander. Example: three enemies, one with stealth, take 2 damage in
				// total and give a heal of 2.
				int healPoints = 0;
				foreach (TroopSprite troopSprite in enemyTroopSpritesInLane)
				{
					if (troopSprite.card.HasAbility("STEALTH"))
					{
						troopSprite.ShoutAbility("STEALTH");
					}
					else
					{
						StartCoroutine(troopSprite.AdjustHealth(-1, true));
						healPoints++;
					}
				}
				
				foreach (TroopSprite troopSprite in enemyTroopSpritesInLane)
				{
					while (troopSprite.effectSprite.IsAnimating()) yield return null;
					while (troopSprite.state == TroopSprite.State.AnimatingEffect) yield return null;
				}
				
				if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
				{
					// The heal is started but not awaited; the isHealing polls at the end of the
					// case wait for it.
					StartCoroutine(The.One.battleMgr.CommanderBlue.Heal(healPoints));
				}
				else
				{
					StartCoroutine(The.One.battleMgr.CommanderYellow.Heal(healPoints));
				}
				
				foreach (TroopSprite troopSprite in enemyTroopSpritesInLane)
				{
					troopSprite.StopShouting();
					StartCoroutine(troopSprite.CheckForDeath());
				}
				
				foreach (TroopSprite troopSprite in enemyTroopSpritesInLane)
				{
					while (troopSprite.effectSprite.IsAnimating()) yield return null;
				}

				while (The.One.battleMgr.CommanderBlue.isHealing) yield return null;				
				while (The.One.battleMgr.CommanderYellow.isHealing) yield return null;
			} else if (!The.One.persistenceMgr.isTurboMode)
			{
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
				yield return StartCoroutine(Poof(laneID));
			}
			break;
		
		case "ORBITAL PHASER!":
			if (highestHealthEnemyTroopSpriteInLane != null)
			{
				orbitalPhaserSprite.gameObject.SetActive(true);
				// Places the sprite on the target and nudges it one unit along its own z axis
				// before playing animation 0.
				orbitalPhaserSprite.gameObject.transform.position = highestHealthEnemyTroopSpriteInLane.transform.position;
				orbitalPhaserSprite.transform.Translate(new Vector3(0, 0, 1));
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.UnstablePhaser);
				orbitalPhaserSprite.PlayAnim(0);
				// Damage starts together with the beam animation. The beam is hidden when its
				// animation ends, then the troop's damage animation is waited on before the death
				// check.
				StartCoroutine(highestHealthEnemyTroopSpriteInLane.AdjustHealth(-4));
				while (orbitalPhaserSprite.IsAnimating()) yield return null;
				orbitalPhaserSprite.gameObject.SetActive(false);
				while (highestHealthEnemyTroopSpriteInLane.effectSprite.IsAnimating()) yield return null;
				while (highestHealthEnemyTroopSpriteInLane.state == TroopSprite.State.AnimatingEffect) yield return null;
				StartCoroutine(highestHealthEnemyTroopSpriteInLane.CheckForDeath());
				yield return The.One.gameMgr.StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());
			} else if (!The.One.persistenceMgr.isTurboMode)
			{
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
				yield return StartCoroutine(Poof(laneID));
			}
			break;
		
		case "ORGANIC ALLOYS":
			// Heals the caster's commander by 5 and waits for the heal to finish.
			if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
			{
				yield return StartCoroutine(The.One.battleMgr.CommanderBlue.Heal(5));
			}
			else
			{
				yield return StartCoroutine(The.One.battleMgr.CommanderYellow.Heal(5));
			}
			break;
		
		case "OSCAR MIKE!":
			if (friendlyTroopSprites.Count > 0)
			{
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
				foreach (TroopSprite troopSprite in friendlyTroopSprites)
				{
					// DOUBLE TIME is added once per friend across the board; troops that already
					// have it get no animation.
					if (!troopSprite.card.HasAbility("DOUBLE TIME"))
					{
						troopSprite.card.AddAbility("DOUBLE TIME", -1);
						StartCoroutine(troopSprite.AnimateBuff());
						troopSprite.ShowBuffIcon();
					}
				}
				
				foreach (TroopSprite troopSprite in friendlyTroopSprites)
				{
					while (troopSprite.effectSprite.IsAnimating()) yield return null;
				}
			} else if (!The.One.persistenceMgr.isTurboMode)
			{
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
				yield return StartCoroutine(PoofAll());
			}
			break;
		
		case "PSIONIC ZAPWAVE":
			if (enemyTroopSprites.Count > 0)
			{
				// Stuns every non-stealth enemy in enemyTroopSprites, then waits on all troop
				// effect animations before clearing shouts.
				foreach (TroopSprite troopSprite in enemyTroopSprites)
				{
					if (troopSprite.card.HasAbility("STEALTH"))
					{
						troopSprite.ShoutAbility("STEALTH");
					}
					else
					{
						StartCoroutine(troopSprite.Stun(true));
					}
				}
				
				yield return The.One.gameMgr.StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());

				foreach (TroopSprite troopSprite in enemyTroopSprites)
				{
					troopSprite.StopShouting();
				}
			}
			else if (!The.One.persistenceMgr.isTurboMode)
			{
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
				yield return StartCoroutine(PoofAll());
			}
			break;
		
		case "PSYCHIC ASSAULT":
			yield return StartCoroutine(CheckForCounterspy());

			if (!_counterspyHappened)
			{
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
				// The two sides differ. Against blue, the hand effect is applied at once with a
				// plain call that is not awaited. Against yellow, the name is queued in yellow's
				// turnStartTactics, so the effect happens through the turn manager rather than
				// here.
				if (The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam)
				{
					The.One.battleMgr.cardHand.PsychicAssault();
				}
				else
				{
					The.One.battleMgr.turnMgr.turnStartTactics[Team.YellowTeam].Add("PSYCHIC ASSAULT");
				}
			}
			break;
		
		case "PUSH THROUGH!":
			if (friendlyTroopSpritesInLane.Count > 0)
			{
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
				foreach (TroopSprite troopSprite in friendlyTroopSpritesInLane)
				{
					// Adds one PUSHBACK stack per play to every friend in the lane.
					troopSprite.card.StackAbility("PUSHBACK", 1);
					StartCoroutine(troopSprite.AnimateBuff());
					troopSprite.ShowBuffIcon();
				}
				
				foreach (TroopSprite troopSprite in friendlyTroopSpritesInLane)
				{
					while (troopSprite.effectSprite.IsAnimating()) yield return null;
				}
			} else if (!The.One.persistenceMgr.isTurboMode)
			{
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
				yield return StartCoroutine(Poof(laneID));
			}
			break;
		
		case "QUANTUM OVERLOAD":
			if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
			{
				// Needs a real lane, because laneID is cast to int to index the beam arrays. The
				// first stage shows for 0.25 s, and the second stays on until deactivateAllPhasers
				// at the end of the case.
				phasersBlue1[(int)laneID].gameObject.SetActive(true);
			    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.UnstablePhaser);
				yield return new WaitForSeconds(0.25f);
				phasersBlue1[(int)laneID].gameObject.SetActive(false);
				phasersBlue2[(int)laneID].gameObject.SetActive(true);
			}
			else
			{
				phasersYellow1[(int)laneID].gameObject.SetActive(true);
			    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.UnstablePhaser);
				yield return new WaitForSeconds(0.25f);
				phasersYellow1[(int)laneID].gameObject.SetActive(false);
				phasersYellow2[(int)laneID].gameObject.SetActive(true);
			}
			
			// Every non-stealth troop in the lane, from both teams, is counted and marked for
			// destruction. Example: two enemies, one friend and one stealth enemy give damageDealt
			// 3.
			List<TroopSprite> markForDestroy = new List<TroopSprite>();
			int damageDealt = 0;
			foreach (TroopSprite troopSprite in troopSpritesInLane)
			{
				if (troopSprite.card.HasAbility("STEALTH"))
				{
					troopSprite.ShoutAbility("STEALTH");
				}
				else
				{
					damageDealt++;
					markForDestroy.Add(troopSprite);
				}
			}
			
			// The damage goes to the caster's own commander, one point per destroyed troop. It is
			// started without waiting, and the isTakingDamage polls below wait for it.
			if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
			{
				StartCoroutine(The.One.battleMgr.CommanderBlue.Damage(damageDealt, card.cardName));
			}
			else
			{
				StartCoroutine(The.One.battleMgr.CommanderYellow.Damage(damageDealt, card.cardName));
			}
			
			// Turbo mode skips the one-second pause before the deaths.
			if (!The.One.persistenceMgr.isTurboMode) yield return new WaitForSeconds(1f);

			foreach (TroopSprite troopSprite in troopSpritesInLane)
			{
				troopSprite.StopShouting();
			}
			
			foreach (TroopSprite troopSprite in markForDestroy)
			{
				// Marked troops have their health forced to 0 and go straight to AnimateDeath
				// rather than CheckForDeath, so their health before the card does not matter.
				troopSprite.troop.healthPoints = 0;
				troopSprite.UpdateApHpText();
				troopSprite.StopShouting();
				StartCoroutine(troopSprite.AnimateDeath());
			}
			
			yield return The.One.gameMgr.StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());
			
			while (The.One.battleMgr.CommanderBlue.isTakingDamage) yield return null;
			while (The.One.battleMgr.CommanderYellow.isTakingDamage) yield return null;
			
			deactivateAllPhasers();
			break;
		
		case "REALITY SCRAMBLE":
			// Affects troops of both teams in the lane; stealth troops keep their stats.
			if (troopSpritesInLane.Count > 0)
			{
				if (!The.One.persistenceMgr.isTurboMode)
				{
					foreach (TroopSprite troopSprite in troopSpritesInLane)
					{
						if (troopSprite.card.HasAbility("STEALTH"))
						{
							troopSprite.ShoutAbility("STEALTH");
						}
						else
						{
							troopSprite.effectSprite.gameObject.SetActive(true);
							troopSprite.effectSprite.PlayAnim("magic");
						}
					}
					
					foreach (TroopSprite troopSprite in troopSpritesInLane)
					{
						while (troopSprite.effectSprite.IsAnimating()) yield return null;
					}
				}
				
				foreach (TroopSprite troopSprite in troopSpritesInLane)
				{
					if (!troopSprite.card.HasAbility("STEALTH"))
					{
						// Swaps AP and HP on both troop and card, and card max health becomes the
						// old AP. Example: 2 AP/5 HP becomes 5 AP/2 HP with max 2, and a troop
						// with 0 AP ends at 0 HP before the death check below.
						int healthPoints = troopSprite.troop.healthPoints;
						int attackPoints = troopSprite.troop.attackPoints;
						troopSprite.card.attackPoints = healthPoints;
						troopSprite.card.healthPoints = attackPoints;
						troopSprite.card.maxHealthPoints = attackPoints;
						troopSprite.troop.attackPoints = healthPoints;
						troopSprite.troop.healthPoints = attackPoints;
						troopSprite.UpdateApHpText();
						// Both icons are shown, because one stat went up and the other down.
						troopSprite.ShowBuffIcon();
						troopSprite.ShowDebuffIcon();
					}
				}
				
				foreach (TroopSprite troopSprite in troopSpritesInLane)
				{
					troopSprite.effectSprite.gameObject.SetActive(false);
				}
				
				foreach (TroopSprite troopSprite in troopSpritesInLane)
				{
					troopSprite.StopShouting();
					StartCoroutine(troopSprite.CheckForDeath());
					yield return null;
				}
				
				yield return The.One.gameMgr.StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());
			} else if (!The.One.persistenceMgr.isTurboMode)
			{
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
				yield return StartCoroutine(Poof(laneID));
			}
			break;
		
		case "RECON ADVANCE!":
			// Acts on the caster's own hand with no counterspy check; a current team that is
			// neither colour only logs a warning.
			if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
			{
				yield return StartCoroutine(The.One.battleMgr.cardHand.ReconAdvance());
			}
			else if (The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam)
			{
				yield return StartCoroutine(The.One.battleMgr.cardHandYellow.ReconAdvance());
			}
			else
			{
				Debug.LogWarning("invalid team while executing RECON ADVANCE! tactic");
			}
			break;
		
		case "REMEMBER T-ZAN!":
			// Needs the no-lane form. It records the effect for the current team on all three
			// lanes and plays buff animations; no troop stats change in this case.
			if (friendlyTroopSprites.Count > 0)
			{
				The.One.battleMgr.battlefield.activeEffects[LaneID.A][The.One.battleMgr.turnMgr.currentTeam].Add("REMEMBER T-ZAN!");
				The.One.battleMgr.battlefield.activeEffects[LaneID.B][The.One.battleMgr.turnMgr.currentTeam].Add("REMEMBER T-ZAN!");
				The.One.battleMgr.battlefield.activeEffects[LaneID.C][The.One.battleMgr.turnMgr.currentTeam].Add("REMEMBER T-ZAN!");
				
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
				
				foreach (TroopSprite troopSprite in friendlyTroopSprites)
				{
					StartCoroutine(troopSprite.AnimateBuff());
				}
				
				foreach (TroopSprite troopSprite in friendlyTroopSprites)
				{
					while (troopSprite.state == TroopSprite.State.AnimatingEffect) yield return null;
					while (troopSprite.effectSprite.IsAnimating()) yield return null;
				}
			} else if (!The.One.persistenceMgr.isTurboMode)
			{
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
				yield return StartCoroutine(PoofAll());
			}
			break;
		
		case "REVERSE TIME":
			// Requires at least one enemy in enemyTroopSprites, then reworks all three lanes
			// whatever laneID is.
			if (enemyTroopSprites.Count > 0)
			{
				if (!The.One.persistenceMgr.isTurboMode)
				{
					The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Debuff1);

					foreach (TroopSprite troopSprite in enemyTroopSprites)
					{
						troopSprite.effectSprite.gameObject.SetActive(true);
						troopSprite.effectSprite.PlayAnim("magic");
					}
					
					foreach (TroopSprite troopSprite in enemyTroopSprites)
					{
						while (troopSprite.effectSprite.IsAnimating()) yield return null;
					}
				}
				
				for (int i = 1; i <= 3; ++i)
				{
					// The walk starts at the interior zone beside the enemy tube and steps toward
					// the caster's side: through LeftNeighbor when blue casts, RightNeighbor when
					// yellow casts, until a null neighbour ends the lane.
					ZoneID zoneID = (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam) ? ZoneID.YellowTube - 1 : ZoneID.BlueTube + 1;
					Zone zone = The.One.battleMgr.battlefield.battleLanes.zoneDict[(LaneID)i][zoneID];
			    	while (zone != null)
					{
				    	// For each empty zone, the search looks further along the same direction
				    	// for the first troop not on the caster's team, passing over the caster's
				    	// own troops, and pulls it back into the gap. This packs enemies toward
				    	// their own tube. Example: from the enemy tube the zones read empty,
				    	// friend, enemy X; X is moved into the empty zone, past the friend.
				    	if(!zone.IsOccupied)
				    	{
				    		Zone enemyZone = zone;
				    		TroopSprite enemyTroopSpriteInLane = null;
				    		while (enemyZone != null && enemyTroopSpriteInLane == null)
				    		{
				    			if (enemyZone.IsOccupied && enemyZone.Occupant.team != The.One.battleMgr.turnMgr.currentTeam)
				    			{
				    				enemyTroopSpriteInLane = enemyZone.Occupant;
				    			}
				    			enemyZone = (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam) ? enemyZone.LeftNeighbor : enemyZone.RightNeighbor;
				    		}
				    		
				    		if (enemyTroopSpriteInLane != null)
				    		{
				    			// A two-zone enemy takes the empty zone and the next one along:
				    			// zone steps one further, and the empty zone becomes its
				    			// RightNeighbor (blue caster) or LeftNeighbor (yellow caster).
				    			if (enemyTroopSpriteInLane.card.troopSize == 2)
				    			{
				    				zone = (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam) ? zone.LeftNeighbor : zone.RightNeighbor;
				    			}

				    			// Size-1 troops sit at the zone's x; size-2 troops are offset by
				    			// 11, negative for a blue troop and positive for a yellow one.
				    			// Example: a yellow size-2 troop at a zone with x 100 is placed at
				    			// x 111.
				    			int marginOffset = (enemyTroopSpriteInLane.card.troopSize - 1) * ((enemyTroopSpriteInLane.team == Team.BlueTeam) ? -11 : 11);
				    			enemyTroopSpriteInLane.transform.position = new Vector3(zone.transform.position.x + marginOffset, enemyTroopSpriteInLane.transform.position.y, enemyTroopSpriteInLane.transform.position.z);
				    			// The old zone, and for two-zone troops its partner on the same
				    			// side, are cleared before the troop is assigned to its new zone,
				    			// so no zone keeps a stale occupant.
				    			enemyTroopSpriteInLane.zone.Occupant = null;
				    			if (enemyTroopSpriteInLane.card.troopSize == 2)
				    			{
				    				if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
				    				{
										enemyTroopSpriteInLane.zone.RightNeighbor.Occupant = null;
									}
									else
									{
										enemyTroopSpriteInLane.zone.LeftNeighbor.Occupant = null;
									}
								}
				    			enemyTroopSpriteInLane.zone = zone;
				    			zone.Occupant = enemyTroopSpriteInLane;
				    			if (enemyTroopSpriteInLane.card.troopSize == 2)
				    			{
				    				if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
				    				{
										zone.RightNeighbor.Occupant = enemyTroopSpriteInLane;
									}
									else
									{
										zone.LeftNeighbor.Occupant = enemyTroopSpriteInLane;
									}
								}
				    		}
				    	}
						
						// The walk continues from the zone just filled, or the further one for
						// two-zone troops, so a moved troop is not treated as a new gap.
						zone = (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam) ? zone.LeftNeighbor : zone.RightNeighbor;
					}
				}
				
				if (!The.One.persistenceMgr.isTurboMode)
				{
					The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Deploy);

					foreach (TroopSprite troopSprite in enemyTroopSprites)
					{
						troopSprite.effectSprite.PlayAnim("magic");
					}
					
					foreach (TroopSprite troopSprite in enemyTroopSprites)
					{
						while (troopSprite.effectSprite.IsAnimating()) yield return null;
						
						troopSprite.effectSprite.gameObject.SetActive(false);
						// RefreshGameObjectName runs only on the non-turbo path, after each
						// troop's animation ends.
						troopSprite.RefreshGameObjectName();
					}
				}
			} else if (!The.One.persistenceMgr.isTurboMode)
			{
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
				yield return StartCoroutine(PoofAll());
			}
			break;
		
		case "SAUCER JACK":
			// Mirrors MIND CONTROL for Vehicle targets, with stealth checked first: a stealthy
			// nearest enemy shouts and the lane poofs, and any non-vehicle plays the poof on
			// itself.
			if (closestEnemyTroopSprite != null && !closestEnemyTroopSprite.card.HasAbility("STEALTH"))
			{
				if (closestEnemyTroopSprite.card.troopType == Troop.Type.Vehicle)
				{
					if (!The.One.persistenceMgr.isTurboMode)
					{
						closestEnemyTroopSprite.effectSprite.gameObject.SetActive(true);
						closestEnemyTroopSprite.effectSprite.PlayAnim("magic");
						The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
			
						while (closestEnemyTroopSprite.effectSprite.IsAnimating()) yield return null;
						
						closestEnemyTroopSprite.effectSprite.gameObject.SetActive(false);
					}
			
					closestEnemyTroopSprite.ChangeTeam(The.One.battleMgr.turnMgr.currentTeam);
					yield return StartCoroutine(closestEnemyTroopSprite.CheckForEnemyLandMine());
				}
				else
				{
					if (!The.One.persistenceMgr.isTurboMode)
					{
						closestEnemyTroopSprite.effectSprite.gameObject.SetActive(true);
						closestEnemyTroopSprite.effectSprite.PlayAnim("poof");
						The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
						
						while (closestEnemyTroopSprite.effectSprite.IsAnimating()) yield return null;
						
						closestEnemyTroopSprite.effectSprite.gameObject.SetActive(false);
					}
				}
			}
			else if (!The.One.persistenceMgr.isTurboMode)
			{
				if (closestEnemyTroopSprite != null && closestEnemyTroopSprite.card.HasAbility("STEALTH"))
				{
					closestEnemyTroopSprite.ShoutAbility("STEALTH");
					The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
					yield return StartCoroutine(Poof(laneID));
					closestEnemyTroopSprite.StopShouting();
				}
				else
				{
					The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
					yield return StartCoroutine(Poof(laneID));
				}
			}
			break;
		
		case "SEND THE RESERVES!":
			Card reserveSoldierUnitCard = The.One.csvMgr.GetCard("RESERVE SOLDIER");
			// Four reserve soldiers, each deploy awaited before the next one starts.
			yield return StartCoroutine(The.One.battleMgr.battlefield.DeployTroop(reserveSoldierUnitCard, laneID, Team.None));
			yield return StartCoroutine(The.One.battleMgr.battlefield.DeployTroop(reserveSoldierUnitCard, laneID, Team.None));
			yield return StartCoroutine(The.One.battleMgr.battlefield.DeployTroop(reserveSoldierUnitCard, laneID, Team.None));
			yield return StartCoroutine(The.One.battleMgr.battlefield.DeployTroop(reserveSoldierUnitCard, laneID, Team.None));
			break;
		
		case "SET CHARGES!":
			// Lays up to three of the caster's mines, each with value 2, in the first interior
			// zones from the caster's side that lack one; zones already mined are skipped and not
			// counted. Example: if the first zone already has a caster mine, the next three
			// unmined zones get mines.
			int minesLaid = 0;
			if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
			{
				for (int i = (int)ZoneID.BlueTube + 1; i <= (int)ZoneID.YellowTube - 1 && minesLaid < 3; ++i)
				{
					Zone zone = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][(ZoneID)i];
					if (!zone.hasLandMine[The.One.battleMgr.turnMgr.currentTeam])
					{
						zone.DropLandMine(The.One.battleMgr.turnMgr.currentTeam, 2);
						minesLaid += 1;
					}
				}
			}
			else
			{
				for (int i = (int)ZoneID.YellowTube - 1; i >= (int)ZoneID.BlueTube + 1 && minesLaid < 3; --i)
				{
					Zone zone = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][(ZoneID)i];
					if (!zone.hasLandMine[The.One.battleMgr.turnMgr.currentTeam])
					{
						zone.DropLandMine(The.One.battleMgr.turnMgr.currentTeam, 2);
						minesLaid += 1;
					}
				}
			}
			
			// Mines are processed at once whenever the battlefield reports any to process.
			if (The.One.battleMgr.battlefield.CheckForLandMines())
			{
				yield return StartCoroutine(The.One.battleMgr.battlefield.ProcessLandMines());
			}
			break;
		
		case "SPACE DUMP":
			yield return StartCoroutine(CheckForCounterspy());
			
			if (!_counterspyHappened)
			{
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
				if (The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam)
				{
					// Puts a SPACE GARBAGE trap in the opponent's hand; the SPACE GARBAGE case
					// below is what runs when that card is executed.
					yield return StartCoroutine(The.One.battleMgr.cardHand.InsertTrapCard("SPACE GARBAGE"));
				}
				else
				{
					yield return StartCoroutine(The.One.battleMgr.cardHandYellow.InsertTrapCard("SPACE GARBAGE"));
				}
			}
			break;
		
		case "SPACE GARBAGE":
			// Damages the commander of the team not currently acting by 1, so whoever plays the
			// trap hurts the other side.
			if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
			{
				yield return StartCoroutine(The.One.battleMgr.CommanderYellow.Damage(1, card.cardName));
			}
			else if (The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam)
			{
				yield return StartCoroutine(The.One.battleMgr.CommanderBlue.Damage(1, card.cardName));
			}
			else
			{
				Debug.LogWarning("invalid team while executing SPACE GARBAGE tactic");
			}
			break;
		
		case "SPORE BURST":
			// Every Mutate on the board, from both teams, gains +1 AP, +1 HP and +1 max HP. Needs
			// the no-lane form.
			if (mutateTroopSprites.Count > 0)
			{
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
				
				foreach (TroopSprite mutateTroopSprite in mutateTroopSprites)
				{
					mutateTroopSprite.troop.attackPoints++;
					mutateTroopSprite.card.attackPoints++;
					mutateTroopSprite.troop.healthPoints++;
					mutateTroopSprite.card.healthPoints++;
					mutateTroopSprite.card.maxHealthPoints++;
					mutateTroopSprite.UpdateApHpText();
					StartCoroutine(mutateTroopSprite.AnimateBuff());
					mutateTroopSprite.ShowBuffIcon();
				}
				
				yield return The.One.gameMgr.StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());
			}
			else if (!The.One.persistenceMgr.isTurboMode)
			{
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
				yield return StartCoroutine(PoofAll());
			}
			break;
		
		case "STRAFING RUN!":
			Vector3 strafingRunStartPos = Vector3.zero;
			Vector3 strafingRunEndPos = Vector3.zero;
			if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
			{
				strafingRunStartPos = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][ZoneID.BlueTube].transform.position;
				strafingRunEndPos = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][ZoneID.YellowTube].transform.position;
			}
			else
			{
				strafingRunStartPos = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][ZoneID.YellowTube].transform.position;
				strafingRunEndPos = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][ZoneID.BlueTube].transform.position;
			}

			// Same sequence as GUERRILLA STRIKE!, with 2 damage per hit and its own run value.
			strafingRunLaneRunner.StartRun(strafingRunStartPos, strafingRunEndPos, 31);
			
			StartCoroutine(The.One.soundMgr.StrafingRun());
			
			List<TroopSprite> strafingRunTargets = new List<TroopSprite>();
			if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
			{
				for (int i = (int)ZoneID.BlueTube + 1; i <= (int)ZoneID.YellowTube - 1; ++i)
				{
					Zone zone = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][(ZoneID)i];
					if (zone.Occupant != null && zone.Occupant.team == enemyTeam && !strafingRunTargets.Contains(zone.Occupant))
					{
						if (zone.Occupant.card.HasAbility("FLYING"))
						{
							zone.Occupant.ShoutAbility("FLYING");
						}
						else if (zone.Occupant.card.HasAbility("STEALTH"))
				    	{
				    		zone.Occupant.ShoutAbility("STEALTH");
				    	}
				    	else
				    	{
					    	strafingRunTargets.Add(zone.Occupant);
					    	StartCoroutine(zone.Occupant.AdjustHealth(-2));
				    	}
				    }
				    
			    	yield return new WaitForSeconds(strafingRunLaneRunner.AdjustedAnimLength / 19f);
		    	}
			}
		    else
			{
				for (int i = (int)ZoneID.YellowTube - 1; i >= (int)ZoneID.BlueTube + 1; --i)
				{
			       	Zone zone = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][(ZoneID)i];
			       	if (zone.Occupant != null && zone.Occupant.team == enemyTeam && !strafingRunTargets.Contains(zone.Occupant))
			       	{
						if (zone.Occupant.card.HasAbility("FLYING"))
						{
							zone.Occupant.ShoutAbility("FLYING");
						}
						else if (zone.Occupant.card.HasAbility("STEALTH"))
				    	{
				    		zone.Occupant.ShoutAbility("STEALTH");
				    	}
				    	else
				    	{
					    	strafingRunTargets.Add(zone.Occupant);
					    	StartCoroutine(zone.Occupant.AdjustHealth(-2));
				    	}
				    }
				    
			    	yield return new WaitForSeconds(strafingRunLaneRunner.AdjustedAnimLength / 19f);
		    	}
			}

			while (strafingRunLaneRunner.isAnimating) yield return null;
			
			foreach (TroopSprite troopSprite in strafingRunTargets)
			{
				while (troopSprite.effectSprite.IsAnimating()) yield return null;
				while (troopSprite.state == TroopSprite.State.AnimatingEffect) yield return null;
			}
			
			foreach (TroopSprite troopSprite in enemyTroopSpritesInLane)
			{
				troopSprite.StopShouting();
			}
			
			foreach (TroopSprite troopSprite in strafingRunTargets)
			{
				StartCoroutine(troopSprite.CheckForDeath());
				yield return null;
			}
			
			yield return The.One.gameMgr.StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());
			break;
		
		case "TELEPATH RECON":
			if (enemyTroopSprites.Count > 0)
			{
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Debuff1);
				foreach (TroopSprite troopSprite in enemyTroopSprites)
				{
					if (troopSprite.card.HasAbility("STEALTH"))
					{
						troopSprite.ShoutAbility("STEALTH");
					}
					else
					{
						// AP drops by 1 on both troop and card, each clamped at 0 separately.
						// Example: troop AP 0 goes to -1 and is clamped back to 0, while card AP 2
						// becomes 1.
						troopSprite.troop.attackPoints--;
						if (troopSprite.troop.attackPoints < 0)
						{
							troopSprite.troop.attackPoints = 0;
						}
						
						troopSprite.card.attackPoints--;
						if (troopSprite.card.attackPoints < 0)
						{
							troopSprite.card.attackPoints = 0;
						}
						
						troopSprite.UpdateApHpText();
						StartCoroutine(troopSprite.AnimateDebuff());
						troopSprite.ShowDebuffIcon();
					}
				}
				
				foreach (TroopSprite troopSprite in enemyTroopSprites)
				{
					while (troopSprite.effectSprite.IsAnimating()) yield return null;
				}
				
				foreach (TroopSprite troopSprite in enemyTroopSprites)
				{
					troopSprite.StopShouting();
				}
			} else if (!The.One.persistenceMgr.isTurboMode)
			{
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
				yield return StartCoroutine(PoofAll());
			}
			break;
		
		case "TRANSPORT SEAL":
			The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Debuff1);
			// Tags the lane with the effect for the caster and seals it against the other team
			// through Util.GetOtherTeam; nothing is awaited.
			The.One.battleMgr.battlefield.activeEffects[laneID][The.One.battleMgr.turnMgr.currentTeam].Add("TRANSPORT SEAL");
			The.One.battleMgr.battlefield.SealLane(laneID, Util.GetOtherTeam(The.One.battleMgr.turnMgr.currentTeam));
			break;
		
		case "UNSTABLE PHASER!":
			if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
			{
				// Beams fire in all three lanes in the caster's colour, and the second stage stays
				// visible while the commanders take damage.
				phasersBlue1[1].gameObject.SetActive(true);
				phasersBlue1[2].gameObject.SetActive(true);
				phasersBlue1[3].gameObject.SetActive(true);
				
			    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.UnstablePhaser);
			    
				yield return new WaitForSeconds(0.25f);
				
				phasersBlue1[1].gameObject.SetActive(false);
				phasersBlue1[2].gameObject.SetActive(false);
				phasersBlue1[3].gameObject.SetActive(false);

				phasersBlue2[1].gameObject.SetActive(true);
				phasersBlue2[2].gameObject.SetActive(true);
				phasersBlue2[3].gameObject.SetActive(true);
			} else
			{
				phasersYellow1[1].gameObject.SetActive(true);
				phasersYellow1[2].gameObject.SetActive(true);
				phasersYellow1[3].gameObject.SetActive(true);
				
			    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.UnstablePhaser);
			    
				yield return new WaitForSeconds(0.25f);
				
				phasersYellow1[1].gameObject.SetActive(false);
				phasersYellow1[2].gameObject.SetActive(false);
				phasersYellow1[3].gameObject.SetActive(false);

				phasersYellow2[1].gameObject.SetActive(true);
				phasersYellow2[2].gameObject.SetActive(true);
				phasersYellow2[3].gameObject.SetActive(true);
			}
			
			if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
			{
				// The caster's commander takes 1 damage first, and the opponent's takes 4 only if
				// the caster still has HP above 0 afterwards; both are awaited.
				yield return StartCoroutine(The.One.battleMgr.CommanderBlue.Damage(1, card.cardName));
				
				if (The.One.battleMgr.CommanderBlue.currentHp > 0)
				{
					yield return StartCoroutine(The.One.battleMgr.CommanderYellow.Damage(4, card.cardName));
				}
			}
			else
			{
				yield return StartCoroutine(The.One.battleMgr.CommanderYellow.Damage(1, card.cardName));
				
				if (The.One.battleMgr.CommanderYellow.currentHp > 0)
				{
					yield return StartCoroutine(The.One.battleMgr.CommanderBlue.Damage(4, card.cardName));
				}
			}
			
			deactivateAllPhasers();
			break;
		
		case "VOLATILE BLOOD!":
			if (troopSpritesInLane.Count > 0)
			{
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);

				foreach (TroopSprite troopSprite in troopSpritesInLane)
				{
					// Every troop in the lane, from both teams, gets SELF DESTRUCT at 3;
					// AnimateMagic is skipped in turbo mode.
					troopSprite.card.AddAbility("SELF DESTRUCT", 3);
					if (!The.One.persistenceMgr.isTurboMode)
					{
						StartCoroutine(troopSprite.AnimateMagic());
					}
					troopSprite.ShowBuffIcon();
				}
				
				// Only friendly troops in the lane are waited on, although enemies animate too.
				foreach (TroopSprite troopSprite in friendlyTroopSpritesInLane)
				{
					while (troopSprite.effectSprite.IsAnimating()) yield return null;
				}
			} else if (!The.One.persistenceMgr.isTurboMode)
			{
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
				yield return StartCoroutine(Poof(laneID));
			}
			break;
		}

		// Logging runs for every card, including failed plays, and names the lane only when one
		// was given.
		if (laneID == LaneID.LENGTH)
		{
			The.One.gameLogMgr.WriteLine(The.One.battleMgr.turnMgr.currentTeam + " used " + card.cardName);
		}
		else
		{
			The.One.gameLogMgr.WriteLine(The.One.battleMgr.turnMgr.currentTeam + " used " + card.cardName + " on lane " + laneID);
		}

		// The notifications, save and input re-enable below run only after a blue play; a yellow
		// play runs none of them.
		if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
		{
				The.One.medalMgr.CardSuccessfullyUsedEventHandler(card);
				
				The.One.battleMgr.scoreMgr.CardSuccessfullyUsedEventHandler(card);
				The.One.battleMgr.calcLogic.CardSuccessfullyUsedEventHandler(card);
				
				if (The.One.gameMgr.isTutorial)
				{
					The.One.battleMgr.tutorialMgr.CardSuccessfullyUsedEventHandler(card);
				}
				
				// The game in progress is saved after every blue tactic, including one that
				// failed.
				The.One.persistenceMgr.SaveGameInProgress();
			
			// On-rails tutorials leave input as it is. Otherwise the dashboard is re-enabled only
			// in the deployment phase, while the numerals and the blue hand are re-enabled in
			// every phase.
			if (!The.One.gameMgr.isOnRailsTutorial)
			{
				if (The.One.battleMgr.turnMgr.phase == TurnManager.Phase.Deployment)
				{
					The.One.battleMgr.dashboard.EnableAll();
				}

				The.One.battleMgr.calcLogic.EnableAllNumerals();
				The.One.battleMgr.cardHand.EnableAllCards();
			}
		}

		// Clears the counterspy result so the next Execute starts with the flag off.
		_counterspyHappened = false;
	}
	
	/// <summary>
	/// Hides beam indices 1 to 3 in all four arrays; called at the end of QUANTUM OVERLOAD and
	/// UNSTABLE PHASER!. Unlike Reset, it leaves the orbital sprite, the coroutines and the flag
	/// alone.
	/// </summary>
	private void deactivateAllPhasers()
	{
		phasersBlue1[1].gameObject.SetActive(false);
		phasersBlue1[2].gameObject.SetActive(false);
		phasersBlue1[3].gameObject.SetActive(false);
		
		phasersBlue2[1].gameObject.SetActive(false);
		phasersBlue2[2].gameObject.SetActive(false);
		phasersBlue2[3].gameObject.SetActive(false);
		
		phasersYellow1[1].gameObject.SetActive(false);
		phasersYellow1[2].gameObject.SetActive(false);
		phasersYellow1[3].gameObject.SetActive(false);
		
		phasersYellow2[1].gameObject.SetActive(false);
		phasersYellow2[2].gameObject.SetActive(false);
		phasersYellow2[3].gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Starts one Poof per lane so all three play together, then yields each Coroutine in turn; the
	/// wait lasts until the slowest one has ended.
	/// </summary>
	public IEnumerator PoofAll()
	{
		List<Coroutine> poofLoops = new List<Coroutine>();
		for (int i = 1; i <= 3; ++i)
		{
			poofLoops.Add(StartCoroutine(Poof((LaneID)i)));
		}
		
		foreach (Coroutine poofLoop in poofLoops)
		{
			yield return poofLoop;
		}
	}
	
	/// <summary>
	/// Borrows a bomb effect from the pool and parents it to the caster's tube zone in the lane at
	/// a fixed local offset. It refreshes the effect's z layer, plays "poof" with the fail sound,
	/// and returns the effect to the pool when the animation ends. laneID must be a key of
	/// zoneDict, as lanes 1 to 3 are.
	/// </summary>
	public IEnumerator Poof(LaneID laneID)
	{
		GameObject bombEffectGO = The.One.bombEffectPool.Pop();
		ZoneID zoneID = (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam) ? ZoneID.BlueTube : ZoneID.YellowTube;
		bombEffectGO.transform.parent = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][zoneID].transform;
		bombEffectGO.transform.localPosition = new Vector3(11.5f, 5.5f, 0);
		bombEffectGO.GetComponent<FixedSpriteLayer>().UpdateZ();
		PackedSprite bombSprite = bombEffectGO.GetComponent<PackedSprite>();
		bombSprite.PlayAnim("poof");
        The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
		while (bombSprite.IsAnimating()) {yield return null;}
		The.One.bombEffectPool.Add(bombEffectGO);
	}
	
	/// <summary>
	/// Looks in the hand of the team not acting for cards with COUNTERSPY. Each such card deploys
	/// its own card into all three lanes for its owner, waits for deployment and effect animations,
	/// is discarded and sets _counterspyHappened. With no such cards the flag is left as it was and
	/// the coroutine ends without yielding.
	/// </summary>
	IEnumerator CheckForCounterspy()
	{
		if (The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam)
		{
			List<CombatCard> counterspyCards = The.One.battleMgr.cardHand.CardsWithAbility("COUNTERSPY");
			foreach(CombatCard counterspyCard in counterspyCards)
			{
				for (int i = 1; i <= 3; ++i)
				{
					// The three deploys are started together rather than awaited one by one; the
					// two waits after the loop cover all of them.
					StartCoroutine(The.One.battleMgr.battlefield.DeployTroop(counterspyCard.card, (LaneID)i, Team.BlueTeam));	
				}
				yield return StartCoroutine(The.One.gameMgr.WaitForAllTroopsToStopDeploying());
				yield return StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());
				The.One.battleMgr.cardHand.Discard(counterspyCard.gameObject);
				// With several COUNTERSPY cards, each one fires in turn and the flag simply stays
				// true.
				_counterspyHappened = true;
			}
		}
		else
		{
			List<CombatCard> counterspyCards = The.One.battleMgr.cardHandYellow.CardsWithAbility("COUNTERSPY");
			foreach(CombatCard counterspyCard in counterspyCards)
			{
				for (int i = 1; i <= 3; ++i)
				{
					StartCoroutine(The.One.battleMgr.battlefield.DeployTroop(counterspyCard.card, (LaneID)i, Team.YellowTeam));	
				}
				yield return StartCoroutine(The.One.gameMgr.WaitForAllTroopsToStopDeploying());
				yield return StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());
				The.One.battleMgr.cardHandYellow.Discard(counterspyCard.gameObject);
				_counterspyHappened = true;
			}
		}
	}
}
