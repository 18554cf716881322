/*
 * Drives one troop on the lane battlefield. Deploy places a pooled sprite into a Zone, or two
 * zones for a size-2 card, copies its Card into a private duplicate and a fresh Troop, and then
 * runs the deployment abilities as a coroutine. During play, Attack, AdjustHealth, BuffDebuff,
 * Advance and Retreat read and write the shared Zone occupancy and the managers reached through
 * The.One. Most of these wait on effectSprite, and while an effect plays state reads
 * AnimatingEffect, so other coroutines can poll it to know when the troop is finished. Death runs
 * through CheckForDeath and AnimateDeath and ends in Recycle, which clears the zones, nulls card
 * and troop, and hands the GameObject back to troopPool. Every member that reads _card or _troop
 * therefore needs a Deploy or Morph since the last Recycle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TroopSprite : MonoBehaviour {
	/// <summary>
	/// StartRunning and StartShooting keep exactly one of runSprite and shootSprite active. Each
	/// plays the animation named after the card name plus " run" or " shoot".
	/// </summary>
	public PackedSprite runSprite;
	public PackedSprite shootSprite;
	/// <summary>
	/// Its active flag is what isShouting reports. ShoutAbility turns it on and StopShouting turns
	/// it off.
	/// </summary>
	public GameObject abilityBubbleGO;
	public PackedSprite abilityIconSprite;
	public PackedSprite effectSprite;
	/// <summary>
	/// The role buttons (red, green, structure) and the team buttons (blue, yellow) are overlaid on
	/// the AP/HP box. Update alternates one role button with one team button while shooting, and
	/// StopShooting leaves only the role button visible.
	/// </summary>
	public BTButton aphpButtonRed;
	public BTButton aphpButtonGreen;
	public BTButton aphpButtonBlue;
	public BTButton aphpButtonYellow;
	public BTButton aphpButtonStructure;
	public SpriteText aphpText;
	public PackedSprite aphpBuffIconSprite;
	public PackedSprite aphpDebuffIconSprite;
	/// <summary>
	/// Deploy sets this to the troop layer of the deployment lane (A, B or C) so troops in
	/// different lanes sort correctly.
	/// </summary>
	public FixedSpriteLayer spriteLayer;
	/// <summary>
	/// Shown by Stun at the end of its animation and hidden by UnStun and Morph.
	/// </summary>
	public PackedSprite zzzSprite;
	public GameObject buttonGO;
	public UIButton3D button;
	
	/// <summary>
	/// Private copy made with Duplicate in Deploy and Morph, so buffs and ability changes never
	/// touch the card that was played. It is null after Recycle.
	/// </summary>
	private Card _card;
	/// <summary>
	/// Live attack and health values. _card's points are copied from it at the end of Deploy and
	/// BuffDebuff and after each AdjustHealth.
	/// </summary>
	private Troop _troop;
	private TroopSprite.State _state;
	private Team _team;
	private bool _tapEnabled = true;
	private bool _doubleTapEnabled = true;
	/// <summary>
	/// Per-turn healing budgets. TurnStartedEventHandler refills them from the ability values, and
	/// GetHealers treats any positive budget as available.
	/// </summary>
	private int _bandagePoints;
	private int _repairPoints;
	private int _mutateFeederPoints;
	private bool _isStunned;
	private bool _isSelfDestructing;
	/// <summary>
	/// While the troop is shooting, Update swaps the two visible AP/HP box buttons each time
	/// Time.time passes _lastBlinkChangeTime plus 0.25 seconds.
	/// </summary>
	private float _blinkSpeed = 0.25f;
	private float _lastBlinkChangeTime;
	/// <summary>
	/// Clicked compares POINTER_INFO.activeTime with the previous accepted press. A gap of 0.5
	/// seconds or less counts as a double tap.
	/// </summary>
	private float _lastClickTime;
	private const float _dblClickThreshold = 0.5f;

	public Card card { get { return _card; } }
	public Troop troop { get { return _troop; } }
	public TroopSprite.State state { get { return _state; } set { _state = value; } }
	public Team team { get { return _team; } set { _team = value; } }
	public int bandagePoints { get { return _bandagePoints; } set { _bandagePoints = value; } }	
	public int repairPoints { get { return _repairPoints; } set { _repairPoints = value; } }
	public int mutateFeederPoints { get { return _mutateFeederPoints; } set { _mutateFeederPoints = value; } }
	public bool isSelfDestructing { get { return _isSelfDestructing; } }
	/// <summary>
	/// Reads the card directly, so it throws when read after Recycle.
	/// </summary>
	public int maxHealth { get { return _card.maxHealthPoints; } }
	/// <summary>
	/// Set by MINE LAYER when the troop is summoned. Advance drops the mine in the zone being left
	/// and clears the flag, so one summon lays at most one mine.
	/// </summary>
	public bool hasLandMine { get; set; }
	
	/// <summary>
	/// For a size-2 troop this is the front of its two zones. The second zone is the neighbor
	/// behind it: left for blue, right for yellow.
	/// </summary>
	public Zone zone { get; set; }
	public bool isMoving { get { return _state == TroopSprite.State.Moving; } }

	public bool isShooting { get { return _state == TroopSprite.State.Shooting; } }
	
	public bool isShouting { get { return abilityBubbleGO.activeSelf; } }
	/// <summary>
	/// Compares the troop's health with the card's cap, which BuffDebuff, SCROUNGE and the end of
	/// Deploy can move.
	/// </summary>
	public bool isHurt { get { return _troop.healthPoints < _card.maxHealthPoints; } }

	public bool tapEnabled
	{
		get
		{
			return _tapEnabled;
		}
		set
		{
			_tapEnabled = value;
		}
	}

	public bool doubleTapEnabled
	{
		get
		{
			return _doubleTapEnabled;
		}
		set
		{
			_doubleTapEnabled = value;
		}
	}
	
	public bool canAttackBase
	{
		get
		{
			// A troop in the enemy's tube zone (YellowTube for blue, BlueTube for yellow) can hit
			// the base. Otherwise the check recurses into the friendly troop directly ahead, so a
			// solid line of friendlies reaching the tube can all shoot the base. An enemy or an
			// empty zone ahead ends the chain with false.
			if(_team == Team.BlueTeam && zone.ZoneID == ZoneID.YellowTube)
			{
				return true;
			}
			
			if(_team == Team.YellowTeam && zone.ZoneID == ZoneID.BlueTube)
			{
				return true;
			}
			
			if(ForwardZone != null && ForwardZone.Occupant != null && ForwardZone.Occupant.team == _team)
			{
				return ForwardZone.Occupant.canAttackBase;
			}
			
			return false;
		}
	}

	public bool isStunned
	{
		get
		{
			return _isStunned;
		}
	}
	
	public Zone ForwardZone
	{
		get
		{
			// Blue faces right and yellow faces left. With no card, which is the state after
			// Recycle, this logs an error and returns null.
			if(_card == null)
			{
				Debug.LogError(name + " is checking forward zone with a null card");
				return null;
			}
			return _team == Team.BlueTeam ? zone.RightNeighbor : zone.LeftNeighbor;
		}
	}
	
	public Zone getNeighborZone(int distance = 1, bool forward = true)
	{
		// Walks distance steps from zone and stops early at a null neighbor, so it returns null
		// once the walk leaves the lane. With no card or a distance of 0 it returns zone itself.
		Zone neighborZone = zone;
		if(_card != null)
		{
			int i = 0;
			if(forward)
			{
				while(i < distance && neighborZone != null)
				{
					neighborZone = _team == Team.BlueTeam ? neighborZone.RightNeighbor : neighborZone.LeftNeighbor;
					i++;
				}
			}
			else // backward
			{
				// The backward walk starts from the front zone, so the troopSize - 1 extra steps
				// skip the troop's own rear zone. Example: a size-2 blue troop asked for distance
				// 1 backward moves two zones left.
				distance += _card.troopSize - 1; // += 1 if big card
				while(i < distance && neighborZone != null)
				{
					neighborZone = _team == Team.BlueTeam ? neighborZone.LeftNeighbor : neighborZone.RightNeighbor;
					i++;
				}
			}
		}
		return neighborZone;
	}
	
	public Zone aftZone
	{
		get
		{
			// This is the first zone behind the troop's footprint: one step back for size 1 and
			// two for size 2. It is null at the lane end.
			Zone originalAftZone = _team == Team.BlueTeam ? zone.LeftNeighbor : zone.RightNeighbor;
			if(originalAftZone != null && _card.troopSize == 2)
			{
				// big troops take up one more zone
				originalAftZone = _team == Team.BlueTeam ? originalAftZone.LeftNeighbor : originalAftZone.RightNeighbor;
			}
			return originalAftZone;
		}
	}
	
	public Zone leftZone
	{
		get
		{
			// This is the screen-left neighbor of the whole footprint. A size-2 blue troop's extra
			// zone lies on its left, so it skips one more. A yellow troop's extra zone is on its
			// right, so its left neighbor is adjacent.
			Zone outLeftZone = null;
			if(team == Team.BlueTeam)
			{
				outLeftZone = zone.LeftNeighbor;
				if(outLeftZone != null && _card.troopSize == 2)
				{
					outLeftZone = outLeftZone.LeftNeighbor;
				}
			}
			else
			{
				outLeftZone = zone.LeftNeighbor;
			}
			return outLeftZone;
		}
	}
	
	public Zone rightZone
	{
		get
		{
			// Mirror of leftZone. A size-2 yellow troop's extra zone is on its right and gets
			// skipped, while blue troops use the adjacent right neighbor.
			Zone outRightZone = null;
			if(team == Team.BlueTeam)
			{
				outRightZone = zone.RightNeighbor;
			}
			else
			{
				outRightZone = zone.RightNeighbor;
				if(outRightZone != null && _card.troopSize == 2)
				{
					outRightZone = outRightZone.RightNeighbor;
				}
			}
			return outRightZone;
		}
	}

	/// <summary>
	/// Determines whether this instance is engaged. An instance is engaged if
	/// it has an enemy in front of it (not necessarily adjacent) or a friendly
	/// troop engaged in the zone in front of it. That is a chain engagement.
	/// </summary>
	public bool isEngaged
	{
		get
		{
			// The check recurses through the friendly occupant ahead. In a line of friendlies
			// whose front troop faces an enemy, every troop reports engaged. The chain ends with
			// false at an empty zone or at the lane end.
			if (ForwardZone != null)
			{
				// if the zone in front is engaged
				if (ForwardZone.ContainsEnemy(team))
				{
					return true;
				}
				else if (ForwardZone.ContainsFriendly(team))
				{
					// if zone has a friendly troop and that troop is engaged
					// then this one also is engaged
					if (ForwardZone.Occupant.isEngaged)
					{
						return true;
					}
				}
			}

			return false;
		}
	}

	/// <summary>
	/// the instance is directly engaged if the enemy
	/// troops are next to it.
	/// </summary>
	public bool isDirectlyEngaged
	{
		get
		{
			// Looks only at the adjacent zone. Unlike isEngaged, it does not follow a friendly
			// chain.
			if(ForwardZone.ContainsEnemy(_team))
			{
				return true;
			}

			return false;
		}
	}
	
	public void Start()
	{
		// The delegate is registered once per component lifetime. A pooled sprite keeps it through
		// Recycle and later deployments.
		button.AddInputDelegate(Clicked);
		_lastBlinkChangeTime = Time.time;
	}

	public void Update()
	{
		// The blink runs only while state is Shooting. StopShooting ends it by resetting state and
		// fixing which button is shown.
		if(isShooting)
		{
			if(Time.time > _lastBlinkChangeTime + _blinkSpeed)
			{
				// Pick this team's button and the role button for the card (red by default, green
				// for Push, the structure button for Structure). Each interval shows exactly one
				// of the two.
				GameObject teamSpotGO = _team == Team.BlueTeam ? aphpButtonBlue.gameObject : aphpButtonYellow.gameObject;
				GameObject roleSpotGO = aphpButtonRed.gameObject;
				if(_card.role == CardRole.Push)
				{
					roleSpotGO = aphpButtonGreen.gameObject;
				}
				if(_card.role == CardRole.Structure)
				{
					roleSpotGO = aphpButtonStructure.gameObject;
				}

				if(teamSpotGO.activeSelf)
				{
					roleSpotGO.SetActive(true);
					teamSpotGO.SetActive(false);
				}
				else
				{
					teamSpotGO.SetActive(true);
					roleSpotGO.SetActive(false);
				}

				_lastBlinkChangeTime = Time.time;
			}
		}
	}

	/// <summary>
	/// Deploy the specified TroopSprite.
	/// </summary>
	/// <param name='inCard'>
	/// In card.
	/// </param>
	/// <param name='deploymentZone'>
	/// Deployment zone.
	/// </param>
	/// <param name='place'>
	/// If true, this is a placement card, as opposed to summoning. Just get
	/// out of the way before applying triggers right away.
	/// </param>
	public IEnumerator Deploy(Card inCard, Zone deploymentZone, bool place = false, Team forTeam = Team.None)
	{
		// if this is a deployment - as opposed to a placement - then use the current turn. else, use the passed forTeam
		if(forTeam == Team.None)
		{
			// A summon uses the team whose turn it is. Placement callers pass forTeam. With place
			// set, _team is left unchanged further down, so the sprite keeps whatever team it had
			// before Deploy.
			forTeam = The.One.battleMgr.turnMgr.currentTeam;
		}
		// Reparents the sprite under the battlefield's troop bucket, so a pooled sprite always
		// sits in the same hierarchy when deployed.
		transform.parent = The.One.battleMgr.battlefield.troopBucketGO.transform;

		// Hide every overlay first, so a pooled sprite shows nothing left from its previous life
		// before the summon effect ends.
		effectSprite.gameObject.SetActive(false);
		aphpButtonRed.gameObject.SetActive(false);
		aphpButtonGreen.gameObject.SetActive(false);
		aphpButtonStructure.gameObject.SetActive(false);
		aphpButtonBlue.gameObject.SetActive(false);
		aphpButtonYellow.gameObject.SetActive(false);
		abilityBubbleGO.SetActive(false);
		runSprite.gameObject.SetActive(false);
		shootSprite.gameObject.SetActive(false);
		zzzSprite.gameObject.SetActive(false);
		aphpBuffIconSprite.gameObject.SetActive(false);
		aphpDebuffIconSprite.gameObject.SetActive(false);
		aphpText.gameObject.SetActive(false);

		// assume blue deploy, just opposite for red
		if(inCard.troopSize == 2)
		{
			// A size-2 body is shifted 11 units toward its own rear so it straddles both zones:
			// left for blue, right for yellow. A placement takes the direction from the existing
			// _team and a summon from forTeam. AnimateMoving uses the same offset.
			int xAdjust = (place ? _team : forTeam) == Team.BlueTeam ? -11 : 11;
			transform.position = deploymentZone.transform.position + new Vector3(xAdjust, 0, -15);
		}
		else
		{
			transform.position = deploymentZone.transform.position + new Vector3(0, 0, -15);
		}

		// Occupancy is claimed before the first yield, so other code sees the zones as taken while
		// the summon animation plays.
		zone = deploymentZone;

		// do not change the team if this is a placement card
		if (!place)
		{
			_team = forTeam;
		}
		
		// The rear zone of a size-2 troop is the neighbor behind it, so that neighbor must exist
		// in the lane.
		deploymentZone.Occupant = this;
		if(inCard.troopSize == 2)
		{
			// set the primary neighbor's occupant to this
			if(_team == Team.BlueTeam)
			{
				deploymentZone.LeftNeighbor.Occupant = this;
			}
			else
			{
				deploymentZone.RightNeighbor.Occupant = this;
			}
		}

		// Deploying lasts until the abilities below are finished. The state returns to Default
		// near the end.
		_state = TroopSprite.State.Deploying;

		// Recycle removes the sprite from this shared list again.
		The.One.gameMgr.allTroopSprites.Add(this);

		// Any lane other than A or B falls into the C layer.
		if(zone.LaneID == LaneID.A)
		{
			spriteLayer.layer = SpriteLayer.TroopSpritesA;
		}
		else if(zone.LaneID == LaneID.B)
		{
			spriteLayer.layer = SpriteLayer.TroopSpritesB;
		}
		else// if lane C
		{
			spriteLayer.layer = SpriteLayer.TroopSpritesC;
		}
		spriteLayer.UpdateZ();

		// RefreshGameObjectName needs both the new card and zone, so it runs only after both are
		// set.
		_card = inCard.Duplicate();
		RefreshGameObjectName();

		// The Troop starts at the card's printed stats. Abilities below may change it before the
		// stats are copied back to the card at the end.
		_troop = new Troop();
		_troop.type = _card.troopType;
		_troop.attackPoints = _card.attackPoints;
		_troop.healthPoints = _card.healthPoints;
		
		// special troop abilities
		// COMMANDER
		if(_card.HasAbility("COMMANDER"))
		{
			// COMMANDER sets attack, health and the health cap to the number of distinct friendly
			// occupants in the lane. A size-2 friendly covers two zones, but the Contains check
			// counts it once. This sprite already holds its zone and team at this point, so its
			// own zone is part of the scan.
			List<TroopSprite> currentFriendlyTroops = new List<TroopSprite>();
			foreach(KeyValuePair<ZoneID, Zone> pair in The.One.battleMgr.battlefield.battleLanes.zoneDict[deploymentZone.LaneID])
			{
				if(pair.Value != null && pair.Value.ContainsFriendly(_team))
				{
					if(currentFriendlyTroops.Contains(pair.Value.Occupant) == false)
					{
						currentFriendlyTroops.Add(pair.Value.Occupant);
					}
				}
			}
			_troop.attackPoints = currentFriendlyTroops.Count;
			_card.attackPoints = currentFriendlyTroops.Count;
			_troop.healthPoints = currentFriendlyTroops.Count;
			_card.healthPoints = currentFriendlyTroops.Count;
			_card.maxHealthPoints = currentFriendlyTroops.Count;
		}
		
		// The touch area is stretched along x to cover one or two zones.
		buttonGO.transform.localScale = new Vector3(_card.troopSize, 1, 1);
	
		// Placement and turbo mode skip the summon effect. The Deploy sound plays only after the
		// effect has finished.
		if(place == false && The.One.persistenceMgr.isTurboMode == false)
		{
			effectSprite.gameObject.SetActive(true);
			if(_card.role == CardRole.Push)
			{
				effectSprite.PlayAnim("summon green");
			}
			else if(_card.role == CardRole.Structure)
			{
				effectSprite.PlayAnim("summon structure");
			}
			else
			{
				effectSprite.PlayAnim("summon red");
			}

			while(effectSprite.IsAnimating())
			{
				yield return null;
			}
			
			The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Deploy);
		}

		effectSprite.gameObject.SetActive(false);

		// Children are broadcast to separately as well, with DontRequireReceiver, so objects
		// without an UpdateZ handler are ignored.
		gameObject.BroadcastMessage("UpdateZ", SendMessageOptions.DontRequireReceiver);

		foreach(Transform child in transform)
		{
			child.gameObject.BroadcastMessage("UpdateZ", SendMessageOptions.DontRequireReceiver);
		}

		StartRunning();

		// show red soldier if soldier
		switch(_card.role)
		{
			case CardRole.Offensive:
				aphpButtonRed.gameObject.SetActive(true);
				break;
			case CardRole.Push:
				aphpButtonGreen.gameObject.SetActive(true);
				break;
			case CardRole.Structure:
				aphpButtonStructure.gameObject.SetActive(true);
				break;
			default:
				Debug.LogWarning("unsupported card role type when activating aphp box");
				break;
		}
		
		// show the red spot if an offensive card, or green spot if push card, or 
		switch(_card.role)
		{
			case CardRole.Offensive:
				aphpButtonRed.gameObject.SetActive(true);
				break;
			case CardRole.Structure:
				aphpButtonStructure.gameObject.SetActive(true);
				break;
			case CardRole.Push:
				aphpButtonGreen.gameObject.SetActive(true);
				break;
			default:
				Debug.LogWarning("invalid card role for colorizing the aphp box: " + _card.role);
				break;
		}
		
		// The box spans troopSize zone buttons, the gaps between them, and one gap on each side.
		// Example with a zoneButtonWidth of 30 and a zoneSpacing of 2: size 1 gives 30 + 0 + 4 =
		// 34, and size 2 gives 60 + 2 + 4 = 66.
		aphpButtonRed.width = aphpButtonGreen.width = aphpButtonStructure.width = aphpButtonYellow.width = aphpButtonBlue.width = The.One.battleMgr.battlefield.battleLanes.zoneButtonWidth * _card.troopSize + The.One.battleMgr.battlefield.battleLanes.zoneSpacing * (_card.troopSize - 1) + The.One.battleMgr.battlefield.battleLanes.zoneSpacing * 2;
		
		// if an even number width, move the panel up by half a pixel. WTF? i dunno, makes it look centered
		float offsetX = (aphpButtonRed.width % 2 == 0) ? 0 : 0.5f;
		// if it's a big card, we'll need to properly regulate the box		
		if(_card.troopSize == 2)
		{
			offsetX -= 1;// weird?! no clue why it comes out more accurate, but it's visually better
		}
		aphpButtonRed.SetOffset(new Vector3(offsetX, aphpButtonRed.offset.y, aphpButtonRed.offset.z));
		aphpButtonGreen.SetOffset(new Vector3(offsetX, aphpButtonGreen.offset.y, aphpButtonGreen.offset.z));
		aphpButtonStructure.SetOffset(new Vector3(offsetX, aphpButtonStructure.offset.y, aphpButtonStructure.offset.z));
		aphpButtonYellow.SetOffset(new Vector3(offsetX, aphpButtonYellow.offset.y, aphpButtonYellow.offset.z));
		aphpButtonBlue.SetOffset(new Vector3(offsetX, aphpButtonBlue.offset.y, aphpButtonBlue.offset.z));
		
		// set animation for shooting and running, which is static
		if(_card.troopSize == 1)
		{
			// A size-1 troop draws its animation 9 units forward (positive x for blue, negative
			// for yellow). A size-2 troop stays centred because its body already straddles two
			// zones. Morph and ChangeTeam repeat this placement.
			if(_team == Team.BlueTeam)
			{
				runSprite.transform.localPosition = new Vector3(9, 25, 0);
				shootSprite.transform.localPosition = new Vector3(9, 25, 0);
			}
			else
			{
				runSprite.transform.localPosition = new Vector3(-9, 25, 0);
				shootSprite.transform.localPosition = new Vector3(-9, 25, 0);
			}
		}
		else
		{
			if(_team == Team.BlueTeam)
			{
				runSprite.transform.localPosition = new Vector3(0, 25, 0);
				shootSprite.transform.localPosition = new Vector3(0, 25, 0);
			}
			else
			{
				runSprite.transform.localPosition = new Vector3(0, 25, 0);
				shootSprite.transform.localPosition = new Vector3(0, 25, 0);
			}
		}
		
		// flip animation horizontally for Red
		if(_team == Team.YellowTeam)
		{
			// Yellow troops face left, so both animations are mirrored with a negative x scale.
			runSprite.transform.localScale = new Vector3(-1, 1, 1);
			shootSprite.transform.localScale = new Vector3(-1, 1, 1);
		}
		else
		{
			runSprite.transform.localScale = new Vector3(1, 1, 1);
			shootSprite.transform.localScale = new Vector3(1, 1, 1);
		}
		
		aphpText.gameObject.SetActive(true);
		
		// The AP/HP text gets its own per-lane layer, separate from the troop layer.
		FixedSpriteLayer aphpFixedSpriteLayer = aphpText.GetComponent<FixedSpriteLayer>();
		if(zone.LaneID == LaneID.A)
		{
			aphpFixedSpriteLayer.layer = SpriteLayer.APHPTextA;
		}
		else if(zone.LaneID == LaneID.B)
		{
			aphpFixedSpriteLayer.layer = SpriteLayer.APHPTextB;
		}
		else // if lane C
		{
			aphpFixedSpriteLayer.layer = SpriteLayer.APHPTextC;
		}
		aphpFixedSpriteLayer.UpdateZ();
		UpdateApHpText();
		
		// adjust the buff/debuff position
		aphpBuffIconSprite.transform.localPosition = new Vector3(_card.troopSize == 2 ? 23 : 12, aphpBuffIconSprite.transform.localPosition.y, aphpBuffIconSprite.transform.localPosition.z);
		aphpDebuffIconSprite.transform.localPosition = new Vector3(_card.troopSize == 2 ? -23 : -12, aphpDebuffIconSprite.transform.localPosition.y, aphpDebuffIconSprite.transform.localPosition.z);

		// TRIGGER DEPLOYMENT ABILITIES
		// NOTE: THIS DOES NOT HAPPEN FOR PLACEMENT CARDS
		if(place == false)
		{
			// MINE LAYER
			if(_card.HasAbility("MINE LAYER"))
			{
				// Deployment abilities run only for summons. The flag is consumed by the first
				// Advance that leaves a zone without a mine of this team.
				hasLandMine = true;			
			}
			
			// SURPRISE
			if(_card.HasAbility("SURPRISE"))
			{
				// SURPRISE attacks at once, using the ability value as damage. isSurprise lets
				// GetNearestTarget take the first enemy ahead even if validTargets excludes it.
				// Deploy waits for the whole attack.
				ShoutAbility("SURPRISE");
				int surpriseDamage = _card.abilityValues["SURPRISE"];
				yield return StartCoroutine(Attack(surpriseDamage, true));
				
			}

			// PSYBLAST
			if(_card.HasAbility("PSYBLAST"))
			{
				// PSYBLAST stuns every enemy in the lane at the same time. Deploy then waits on
				// each of them in turn. Because they all animate in parallel, the total wait is
				// about one animation long.
				ShoutAbility("PSYBLAST");
				List<TroopSprite> enemyTroops = The.One.battleMgr.battlefield.GetEnemyTroopsInLane(
					deploymentZone.LaneID,
					_team,
					Troop.Type.None,
					CardRole.None);
				
				// first stun
				foreach(TroopSprite troopSprite in enemyTroops)
				{
					StartCoroutine(troopSprite.Stun());
				}

				// then wait for them to stop animating
				foreach(TroopSprite troopSprite in enemyTroops)
				{
					while(troopSprite.effectSprite.IsAnimating())
					{
						yield return null;
					}

					while(troopSprite.state == State.AnimatingEffect)
					{
						yield return null;
					}
				}
			}
				
			// UPGRADE
			List<TroopSprite> buffedTroopSprites = new List<TroopSprite>();
			if(inCard.HasAbility("UPGRADE"))
			{
				List<TroopSprite> matchingTroopSprites = The.One.battleMgr.battlefield.GetFriendlyTroopsInLane(
					deploymentZone.LaneID,
					forTeam,
					Troop.Type.Vehicle,
					CardRole.None);
				
				foreach(TroopSprite troopSprite in matchingTroopSprites)
				{
					// The buff coroutines are started but not awaited, so the loop after the three
					// abilities waits on each target's effectSprite.
					StartCoroutine(troopSprite.BuffDebuff(BuffDebuffType.AP, inCard.abilityValues["UPGRADE"]));
					troopSprite.ShowBuffIcon();
				}
				buffedTroopSprites.AddRange(matchingTroopSprites);
			}

			// FRENZY
			if(inCard.HasAbility("FRENZY"))
			{
				List<TroopSprite> matchingTroopSprites = The.One.battleMgr.battlefield.GetFriendlyTroopsInLane(
					deploymentZone.LaneID,
					forTeam,
					Troop.Type.Mutate,
					CardRole.None);
				
				foreach(TroopSprite troopSprite in matchingTroopSprites)
				{
					StartCoroutine(troopSprite.BuffDebuff(BuffDebuffType.AP, inCard.abilityValues["FRENZY"]));
					troopSprite.ShowBuffIcon();
				}
				buffedTroopSprites.AddRange(matchingTroopSprites);
			}

			// INSPIRE
			if(inCard.HasAbility("INSPIRE"))
			{
				List<TroopSprite> matchingTroopSprites = The.One.battleMgr.battlefield.GetFriendlyTroopsInLane(
					deploymentZone.LaneID,
					forTeam,
					Troop.Type.Soldier,
					CardRole.None);
				
				foreach(TroopSprite troopSprite in matchingTroopSprites)
				{
					StartCoroutine(troopSprite.BuffDebuff(BuffDebuffType.AP, inCard.abilityValues["INSPIRE"]));
					troopSprite.ShowBuffIcon();
				}
				buffedTroopSprites.AddRange(matchingTroopSprites);
			}

			if(buffedTroopSprites.Count > 0)
			{
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
			}

			// then wait for them to stop animating
			foreach(TroopSprite troopSprite in buffedTroopSprites)
			{
				while(troopSprite.effectSprite.IsAnimating())
				{
					yield return null;
				}
			}

			// SUPPRESSION
			if(_card.HasAbility("SUPPRESSION"))
			{
				// SUPPRESSION lowers the AP of every enemy in the lane by 1. BuffDebuff clamps AP
				// at 0 and plays the debuff animation for the negative amount.
				List<TroopSprite> suppressedTroops = The.One.battleMgr.battlefield.GetEnemyTroopsInLane(
					deploymentZone.LaneID,
					forTeam,
					Troop.Type.None,
					CardRole.None);
				
				if(suppressedTroops.Count > 0)
				{
					The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Debuff1);

					foreach(TroopSprite troopSprite in suppressedTroops)
					{
						StartCoroutine(troopSprite.BuffDebuff(BuffDebuffType.AP, -1));
						troopSprite.ShowDebuffIcon();
					}

					foreach(TroopSprite troopSprite in suppressedTroops)
					{
						while(troopSprite.state == State.AnimatingEffect || troopSprite.effectSprite.IsAnimating())
						{
							yield return null;
						}
					}
				}
			}

			// SCROUNGE
			List<TroopSprite> scrounges = The.One.battleMgr.battlefield.GetTroopsInLaneWithAbility(
				deploymentZone.LaneID,
				"SCROUNGE");

			// SCROUNGE: every other friendly troop in this lane that has the ability gains 1
			// health cap and heals 1. The cap is raised first because AdjustHealth clamps to it,
			// so a scrounger at full health still goes up, for example from 3/3 to 4/4. The wait
			// loop also covers this sprite and any enemy scroungers.
			if(scrounges.Count > 0)
			{
				bool playBuffSound = false;
				foreach(TroopSprite troopSprite in scrounges)
				{
					// do not add stuff to this same one; do not add to enemy troops too
					if(troopSprite != this && troopSprite.team == _team)
					{
						troopSprite.card.maxHealthPoints += 1;
						StartCoroutine(troopSprite.AdjustHealth(1));
						troopSprite.ShowBuffIcon();
						playBuffSound = true;
					}
				}
				if(playBuffSound)
				{
					The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
				}

				// wait until they're done animating
				foreach(TroopSprite troopSprite in scrounges)
				{
					while(troopSprite.state == State.AnimatingEffect || troopSprite.effectSprite.IsAnimating())
					{
						yield return null;
					}
				}
			}

			// TINKER
			if(_card.HasAbility("TINKER"))
			{
				// TINKER raises health and health cap for friendly vehicles in the lane. STIMPACK
				// and GENEPUMP below do the same for soldiers and mutates, each with its own
				// ability value.
				List<TroopSprite> tinkedTroops = The.One.battleMgr.battlefield.GetFriendlyTroopsInLane(
					deploymentZone.LaneID,
					forTeam,
					Troop.Type.Vehicle,
					CardRole.None);
				
				if(tinkedTroops.Count > 0)
				{
					The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
					foreach(TroopSprite troopSprite in tinkedTroops)
					{
						StartCoroutine(troopSprite.BuffDebuff(BuffDebuffType.HP, _card.abilityValues["TINKER"]));
						troopSprite.ShowBuffIcon();
					}

					// wait until they're done animating
					foreach(TroopSprite troopSprite in tinkedTroops)
					{
						while(troopSprite.state == State.AnimatingEffect || troopSprite.effectSprite.IsAnimating())
						{
							yield return null;
						}
					}
				}
			}

			// STIMPACK
			if(_card.HasAbility("STIMPACK"))
			{
				List<TroopSprite> stimdTroops = The.One.battleMgr.battlefield.GetFriendlyTroopsInLane(
					deploymentZone.LaneID,
					forTeam,
					Troop.Type.Soldier,
					CardRole.None);
				
				if(stimdTroops.Count > 0)
				{
					The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
					foreach(TroopSprite troopSprite in stimdTroops)
					{
						StartCoroutine(troopSprite.BuffDebuff(BuffDebuffType.HP, _card.abilityValues["STIMPACK"]));
						troopSprite.ShowBuffIcon();
					}

					// wait until they're done animating
					foreach(TroopSprite troopSprite in stimdTroops)
					{
						while(troopSprite.state == State.AnimatingEffect || troopSprite.effectSprite.IsAnimating())
						{
							yield return null;
						}
					}
				}
			}

			// GENEPUMP
			if(_card.HasAbility("GENEPUMP"))
			{
				List<TroopSprite> genePumpedTroops = The.One.battleMgr.battlefield.GetFriendlyTroopsInLane(
					deploymentZone.LaneID,
					forTeam,
					Troop.Type.Mutate,
					CardRole.None);
				
				if(genePumpedTroops.Count > 0)
				{
					The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);

					foreach(TroopSprite troopSprite in genePumpedTroops)
					{
						StartCoroutine(troopSprite.BuffDebuff(BuffDebuffType.HP, _card.abilityValues["GENEPUMP"]));
						troopSprite.ShowBuffIcon();
					}

					// wait until they're done animating
					foreach(TroopSprite troopSprite in genePumpedTroops)
					{
						while(troopSprite.state == State.AnimatingEffect || troopSprite.effectSprite.IsAnimating())
						{
							yield return null;
						}
					}
				}
			}
			
			// ABDUCTION
			if(inCard.HasAbility("ABDUCT"))
			{
				// ABDUCT takes the weakest enemy in the lane only if its health is 4 or less. It
				// plays the magic effect on that troop and recycles it directly, so no death
				// animation, score or death abilities apply.
				TroopSprite abductionCandidate = The.One.battleMgr.battlefield.GetWeakestEnemyInLane(
					deploymentZone.LaneID);
				if(abductionCandidate != null && abductionCandidate.troop.healthPoints <= 4)
				{
					yield return StartCoroutine(abductionCandidate.AnimateMagic());
					abductionCandidate.Recycle();
					yield return null;
				}
			}
			// END DEPLOYMENT ABILITIES
	
			// TACTICIAN
			if(inCard.HasAbility("TACTICIAN"))
			{
				// Values 0 to 9 select a bubble named with that digit. Anything else uses the
				// OTHER bubble, and ShoutAbility plays only animations that exist.
				int tacticianValue = inCard.abilityValues["TACTICIAN"];
				// show that the ability has been activated.
				if(tacticianValue <= 9 && tacticianValue >= 0)
				{
					ShoutAbility("TACTICIAN " + tacticianValue);
				}
				else
				{
					ShoutAbility("TACTICIAN OTHER");
				}
			}
			
			// RESUPPLY
			if(inCard.HasAbility("RESUPPLY"))
			{
				ShoutAbility("RESUPPLY");
				// RESUPPLY runs on the deploying team's own hand.
				if(forTeam == Team.YellowTeam)
				{
					yield return StartCoroutine(The.One.battleMgr.cardHandYellow.Resupply());
				}
				else
				{
					yield return StartCoroutine(The.One.battleMgr.cardHand.Resupply());
				}
			}

			// BRAINJAB
			if(inCard.HasAbility("BRAINJAB"))
			{
				ShoutAbility("BRAINJAB");

				// BRAINJAB runs on the opposing hand: a yellow summon jabs cardHand and a blue
				// summon jabs cardHandYellow.
				if(forTeam == Team.YellowTeam)
				{
					yield return StartCoroutine(The.One.battleMgr.cardHand.BrainJab());
				}
				else
				{
					yield return StartCoroutine(The.One.battleMgr.cardHandYellow.BrainJab());
				}
			}

			// One StopShouting closes the bubble left by whichever ability shouted last.
			StopShouting();
		}

		_state = TroopSprite.State.Default;

		if(!place)
		{
			// Logging, medal counting and the tutorial hook apply only to summons, not to
			// placements.
			The.One.gameLogMgr.WriteLine(forTeam + " deployed " + name);
			// medalMgr counts are done here for proper counting of enemy cards from armories
			The.One.medalMgr.FinishedDeployingTroopSpriteEventHandler(this);
			if(The.One.gameMgr.isTutorial)
			{
				The.One.battleMgr.tutorialMgr.FinishedDeployingTroopSpriteEventHandler(this);
			}
		}

		// update the layer that it may have missed due to some animation methods
		aphpFixedSpriteLayer.UpdateZ();

		// The live stats are written back to the card, and the health cap becomes current health.
		// Example: a 2/3 troop that lost 1 health during deployment ends with a cap of 2.
		_card.attackPoints = _troop.attackPoints;
		_card.healthPoints = _troop.healthPoints;
		_card.maxHealthPoints = _troop.healthPoints;
	}
	
	#region Morph, Undeploy

	/// <summary>
	/// Morph the specified inCard.
	/// </summary>
	/// <param name='inCard'>
	/// In card.
	/// </param>
	public IEnumerator Morph(Card inCard)
	{
		// Morph replaces the card and the Troop with fresh copies of inCard at full printed stats.
		// Zone occupancy is not rewritten.
		zzzSprite.gameObject.SetActive(false);

		_card = inCard.Duplicate();
		RefreshGameObjectName();
		
		_troop = new Troop();
		_troop.type = _card.troopType;
		_troop.attackPoints = _card.attackPoints;
		_troop.healthPoints = _card.healthPoints;
		
		buttonGO.transform.localScale = new Vector3(_card.troopSize, 1, 1);
		effectSprite.gameObject.SetActive(true);

		effectSprite.PlayAnim("magic");

		// The morphed troop joins the team whose turn it is, which is the attacker when IMPLANT
		// calls this. ChangeTeam also moves zone for size-2 cards.
		ChangeTeam(The.One.battleMgr.turnMgr.currentTeam);

		while(effectSprite.IsAnimating())
		{
			yield return null;
		}

		The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
		
		gameObject.BroadcastMessage("UpdateZ");

		foreach(Transform child in transform)
		{
			child.gameObject.BroadcastMessage("UpdateZ", SendMessageOptions.DontRequireReceiver);
		}
		
		effectSprite.gameObject.SetActive(false);

		StartRunning();

		switch(_card.role)
		{
			case CardRole.Offensive:
				aphpButtonRed.gameObject.SetActive(true);
				break;
			case CardRole.Push:
				aphpButtonGreen.gameObject.SetActive(true);
				break;
			case CardRole.Structure:
				aphpButtonStructure.gameObject.SetActive(true);
				break;
			default:
				Debug.LogWarning("invalid card role for colorizing the aphp box: " + _card.role);
				break;
		}
		
		// Buff and debuff markers from the previous card are cleared because the stats were reset.
		HideBuffIcon();
		HideDebuffIcon();
		
		// set animation for shooting and running, which is static
		if(_card.troopSize == 1)
		{
			if(_team == Team.BlueTeam)
			{
				runSprite.transform.localPosition = new Vector3(9, 25, 0);
				shootSprite.transform.localPosition = new Vector3(9, 25, 0);
			}
			else
			{
				runSprite.transform.localPosition = new Vector3(-9, 25, 0);
				shootSprite.transform.localPosition = new Vector3(-9, 25, 0);
			}
		}
		else
		{
			if(_team == Team.BlueTeam)
			{
				runSprite.transform.localPosition = new Vector3(0, 25, 0);
				shootSprite.transform.localPosition = new Vector3(0, 25, 0);
			}
			else
			{
				runSprite.transform.localPosition = new Vector3(0, 25, 0);
				shootSprite.transform.localPosition = new Vector3(0, 25, 0);
			}
		}
		
		// flip animation horizontally for Red
		
		if(_team == Team.YellowTeam)
		{
			runSprite.transform.localScale = new Vector3(-1, 1, 1);
			shootSprite.transform.localScale = new Vector3(-1, 1, 1);
		}
		else
		{
			runSprite.transform.localScale = new Vector3(1, 1, 1);
			shootSprite.transform.localScale = new Vector3(1, 1, 1);
		}
		
		UpdateApHpText();
		
		StopShouting();
	}

	/// <summary>
	/// Undeploy this instance.
	/// </summary>
	public void Recycle()
	{
		// Recycle resets the sprite for reuse by troopPool. It does not hide effectSprite,
		// zzzSprite, the bubble or the AP/HP text; Deploy hides those when the sprite is reused.
		_state = State.Default;
		// Removes the sprite from the same shared list that Deploy added it to.
		The.One.gameMgr.allTroopSprites.Remove(this);
		if(zone != null)
		{
			// Both zones must be freed while _card and _team still hold their values, because
			// troopSize and the facing pick the rear zone. That is why this runs before they are
			// nulled below.
			zone.Occupant = null;
			// 2 spaces? yeah
			if(_card.troopSize == 2)
			{
				if(_team == Team.BlueTeam)
				{
					zone.LeftNeighbor.Occupant = null;
				}
				else
				{
					zone.RightNeighbor.Occupant = null;
				}
			}
		}
		else
		{
			Debug.LogWarning("zone was null for " + name + " while trying to undeploy");
		}
		// After this, ForwardZone, RefreshGameObjectName and any stat read fail until the next
		// Deploy. Several wait loops check troop != null for this reason.
		zone = null;
		tapEnabled = true;
		doubleTapEnabled = true;
		buttonGO.SetActive(true);
		hasLandMine = false;

		_card = null;
		_troop = null;
		_team = Team.None;
		aphpButtonRed.gameObject.SetActive(false);
		aphpButtonGreen.gameObject.SetActive(false);
		aphpButtonStructure.gameObject.SetActive(false);
		aphpButtonBlue.gameObject.SetActive(false);
		aphpButtonYellow.gameObject.SetActive(false);
		_isSelfDestructing = false;
		_isStunned = false;
		runSprite.gameObject.SetActive(false);
		shootSprite.gameObject.SetActive(false);
		
		buttonGO.transform.localScale = Vector3.one;
		HideBuffIcon();
		HideDebuffIcon();
		
		// Recycle ends with the GameObject back in troopPool, so no further deployed state should
		// be read from this sprite.
		The.One.troopPool.Add(gameObject);
	}

	#endregion
	
	public TroopSprite GetNearestTarget(bool isSurprise = false)
	{
		// The scan starts at the troop's own zone and moves toward the enemy base. It returns the
		// first enemy occupant that is in this lane's validTargets, or any enemy when isSurprise
		// is set. Enemies not in the list are passed over and the scan goes on. It returns null at
		// the lane end.
		Zone forwardZone = zone;
		while(forwardZone != null)
		{
			// attack the first thing between you and the base
			if(forwardZone.ContainsEnemy(_team))
			{
				// have to check if the target is something you can actually attack, for Wedges. That does not get checked earlier
				if(The.One.battleMgr.battlefield.validTargets[forwardZone.LaneID].Contains(forwardZone.Occupant) || isSurprise)
				{
					return forwardZone.Occupant;
				}
			}
			forwardZone = _team == Team.BlueTeam ? forwardZone.RightNeighbor : forwardZone.LeftNeighbor;
		}
		return null;
	}
	
	public List<TroopSprite> GetHealers()
	{
		// Adds each occupant that has healing points left and the ability matching this troop's
		// type: BANDAGE for soldiers, REPAIR for vehicles, MUTATE FEEDER for mutates. The chain
		// starts with this troop.
		List<TroopSprite> outList = new List<TroopSprite>();
		
		Zone chainZone = zone;
		while(chainZone != null && chainZone.Occupant != null)
		{
			// there's a friendly guy available to do some healing
			if(chainZone.Occupant.bandagePoints > 0 || chainZone.Occupant.repairPoints > 0 || chainZone.Occupant.mutateFeederPoints > 0)
			{
				// if it has the required ability
				if(_card.troopType == Troop.Type.Soldier && chainZone.Occupant.card.HasAbility("BANDAGE"))
				{
					outList.Add(chainZone.Occupant);
				}
				if(_card.troopType == Troop.Type.Vehicle && chainZone.Occupant.card.HasAbility("REPAIR"))
				{
					outList.Add(chainZone.Occupant);
				}
				if(_card.troopType == Troop.Type.Mutate && chainZone.Occupant.card.HasAbility("MUTATE FEEDER"))
				{
					outList.Add(chainZone.Occupant);
				}
			}
			
			// A friendly occupant leads on to its aftZone. An enemy leads on to its ForwardZone,
			// which points the same way as this troop's rear, so the walk always runs away from
			// this troop's target base. It stops at the first empty zone or at the lane end.
			chainZone = chainZone.Occupant.team == team ? chainZone.Occupant.aftZone : chainZone.Occupant.ForwardZone;
		}
		
		return outList;
	}
	
	public void ChangeTeam(Team team)
	{
		// ChangeTeam re-places and mirrors the run and shoot animations for the new team, as
		// Deploy does.
		_team = team;
		// set animation for shooting and running, which is static
		if(_card.troopSize == 1)
		{
			if(_team == Team.BlueTeam)
			{
				runSprite.transform.localPosition = new Vector3(9, 25, 0);
				shootSprite.transform.localPosition = new Vector3(9, 25, 0);
			}
			else
			{
				runSprite.transform.localPosition = new Vector3(-9, 25, 0);
				shootSprite.transform.localPosition = new Vector3(-9, 25, 0);
			}
		}
		else
		{
			if(_team == Team.BlueTeam)
			{
				runSprite.transform.localPosition = new Vector3(0, 25, 0);
				shootSprite.transform.localPosition = new Vector3(0, 25, 0);
			}
			else
			{
				runSprite.transform.localPosition = new Vector3(0, 25, 0);
				shootSprite.transform.localPosition = new Vector3(0, 25, 0);
			}
		}
		
		// flip animation horizontally for Red
		
		if(_team == Team.BlueTeam)
		{
			runSprite.transform.localScale = new Vector3(1, 1, 1);
			shootSprite.transform.localScale = new Vector3(1, 1, 1);
		}
		else
		{
			runSprite.transform.localScale = new Vector3(-1, 1, 1);
			shootSprite.transform.localScale = new Vector3(-1, 1, 1);
		}

		// zone must stay the front of the footprint. Example: a blue size-2 troop with front Z and
		// rear Z.left becomes yellow, and zone becomes Z.left, which is yellow's front. Both zones
		// keep this sprite as occupant.
		if(_card.troopSize == 2)
		{
			if(_team == Team.BlueTeam)
			{
				zone = zone.RightNeighbor;
			}
			else
			{
				zone = zone.LeftNeighbor;
			}
		}
	}

	/// <summary>
	/// Attacks the enemy base or the nearest target.
	/// </summary>
	/// <param name='overrideAP'>
	/// Override ap.
	/// </param>
	/// <param name='isSurprise'>
	/// If set to <c>true</c> any enemy ahead can be targeted.
	/// </param>
	public IEnumerator Attack(int overrideAP = -1, bool isSurprise = false)
	{
		// Attack ends in one of three ways: a stunned troop only logs, a troop that can reach the
		// base damages the enemy commander, and otherwise it fires at the nearest valid enemy in
		// the lane.
		string logString = string.Empty;
		string modifiersLogString = string.Empty;

		// if you're stunned, forget it
		if(_isStunned == true)
		{
			// A stunned troop deals no damage and the coroutine ends here.
			The.One.gameLogMgr.WriteLine(_team + " " + name + " is stunned and can't attack");
		}
		else
		{
			logString = _team + " " + name + " attacked";
			
			// Base damage is AP, or overrideAP when it is 0 or more (the default of -1 means
			// none). C4 adds 2 and then REMEMBER T-ZAN! doubles the result. Example: 3 AP with
			// both gives (3 + 2) × 2 = 10.
			if(canAttackBase)
			{
				StartShooting();
				
				int damage = _troop.attackPoints;
				if(overrideAP >= 0)
				{
					damage = overrideAP;
				}
				if(_card.HasAbility("C4"))
				{
					damage += 2;
					modifiersLogString += "[C4]";
				}
				if(The.One.battleMgr.battlefield.activeEffects[zone.LaneID][_team].Contains("REMEMBER T-ZAN!"))
				{
					damage *= 2;
					modifiersLogString += "[REMEMBER T-ZAN!]";
				}
				logString += " the enemy base with " + damage + " total AP " + modifiersLogString;
				The.One.gameLogMgr.WriteLine(logString);
				
				// A blue attacker hits the yellow commander and the reverse for yellow. The
				// turnMgr flag limits the damage speech to once per turn and the speech is not
				// awaited, while the commander's Damage is awaited.
				if(_team == Team.BlueTeam)
				{
					if(The.One.battleMgr.turnMgr.yellowDamageDialogThisTurn == false)
					{
						The.One.battleMgr.turnMgr.yellowDamageDialogThisTurn = true;
						if(The.One.persistenceMgr.isTurboMode == false)
						{
							StartCoroutine(The.One.speechMgr.SpeakLoop("AI DAMAGED", false, -1));
						}
					}
					yield return StartCoroutine(The.One.battleMgr.CommanderYellow.Damage(damage, string.Empty));
				}
				else
				{
					if(The.One.battleMgr.turnMgr.blueDamageDialogThisTurn == false)
					{
						The.One.battleMgr.turnMgr.blueDamageDialogThisTurn = true;
						if(The.One.persistenceMgr.isTurboMode == false)
						{
							StartCoroutine(The.One.speechMgr.SpeakLoop("PLAYER DAMAGED", false, -1));
						}
					}
					yield return StartCoroutine(The.One.battleMgr.CommanderBlue.Damage(damage, string.Empty));
				}
				
				StopShooting();
				StopShouting();
			}
			else
			{
				// find an enemy to shoot
				TroopSprite target = GetNearestTarget(isSurprise);
				if(target != null)
				{
					logString = logString + " " + target.name;
				}

				// implant morphs a soldier into fungoids
				if(target != null && target.card.troopType == Troop.Type.Soldier && _card.HasAbility("IMPLANT"))
				{
					// IMPLANT turns the soldier into FUNGOIDS owned by the current turn's team.
					// The attacker then recycles itself, and the morphed troop is checked for an
					// enemy land mine where it stands.
					logString += " and implanting an egg";
					The.One.gameLogMgr.WriteLine(logString);
					yield return StartCoroutine(target.Morph(The.One.csvMgr.GetCard("FUNGOIDS")));
					Recycle();
					
					yield return StartCoroutine(target.CheckForEnemyLandMine());
				}
				else if(target != null)
				{
					StartShooting();
					
					// Troop damage starts from AP or overrideAP. T-ZAN doubles it before the
					// slayer bonuses are added. Example: 2 AP with T-ZAN against a soldier, with
					// SOLDIER SLAYER, gives 2 × 2 + 2 = 6.
					bool ignoreArmor = false;
					
					if(_card.HasAbility("ARMOR PIERCING"))
					{
						ignoreArmor = true;
						modifiersLogString += "[ARMOR PIERCING]";
					}
					
					int damage = _troop.attackPoints;
					if(overrideAP >= 0)
					{
						damage = overrideAP;
					}

					if(The.One.battleMgr.battlefield.activeEffects[zone.LaneID][_team].Contains("REMEMBER T-ZAN!"))
					{
						damage *= 2;
						modifiersLogString += "[REMEMBER T-ZAN!]";
					}
					
					// SOLDIER SLAYER
					if(target.card.troopType == Troop.Type.Soldier && _card.HasAbility("SOLDIER SLAYER"))
					{
						// Each slayer that matches adds 2. FLYING SLAYER checks the FLYING ability
						// rather than the troop type, so it can stack with a type slayer.
						damage += 2;
						ShoutAbility("SOLDIER SLAYER");
						modifiersLogString += "[SOLDIER SLAYER]";
					}
					// MUTANT SLAYER
					if(target.card.troopType == Troop.Type.Mutate && _card.HasAbility("MUTATE SLAYER"))
					{
						damage += 2;
						ShoutAbility("MUTATE SLAYER");
						modifiersLogString += "[MUTATE SLAYER]";
					}
					// VEHICLE SLAYER
					if(target.card.troopType == Troop.Type.Vehicle && _card.HasAbility("VEHICLE SLAYER"))
					{
						damage += 2;
						ShoutAbility("VEHICLE SLAYER");
						modifiersLogString += "[VEHICLE SLAYER]";
					}

					// FLYING SLAYER
					if(target._card.HasAbility("FLYING") && _card.HasAbility("FLYING SLAYER"))
					{
						damage += 2;
						ShoutAbility("FLYING SLAYER");
						modifiersLogString += "[FLYING SLAYER]";
					}
					
					// PENETRATE
					// check for leftover after damage
					int leftoverDamage = damage - target.troop.healthPoints;// will be negative if it didn't die
					
					// leftoverDamage above is taken against the target's health before any armor
					// applies. The hit below is started without awaiting, so all victims animate
					// together. casualties holds them until every hit is dealt, so deaths are
					// checked once at the end.
					logString = logString + " with " + damage + " total AP " + modifiersLogString;
					The.One.gameLogMgr.WriteLine(logString);
					
					// damage the sprite
					StartCoroutine(target.AdjustHealth(-damage, ignoreArmor));
					// only remove after all attacks are done (SPLASH/PENETRATE)
					The.One.battleMgr.battlefield.casualties.Add(target);
					
					TroopSprite nextVictim = target;
					// PENETRATE passes the overkill to up to four more troops directly behind,
					// each one in turn. Every hop needs a same-team occupant in the aftZone, so a
					// gap or an enemy ends it. Example: 7 damage into 3 health leaves 4, then 4
					// into a 2-health troop leaves 2 for the next.
					if(leftoverDamage > 0 && _card.HasAbility("PENETRATE"))
					{
						ShoutAbility("PENETRATE");
						if(nextVictim.aftZone != null && nextVictim.aftZone.Occupant != null && nextVictim.aftZone.Occupant.team == nextVictim.team)
						{
							nextVictim = target.aftZone.Occupant;
							damage = leftoverDamage;
							The.One.gameLogMgr.WriteLine(damage + " AP penetrated to " + nextVictim.name);
							
							// set up leftoverDamage again
							leftoverDamage -= nextVictim.troop.healthPoints;
							StartCoroutine(nextVictim.AdjustHealth(-damage, ignoreArmor));
							The.One.battleMgr.battlefield.casualties.Add(nextVictim);
							
							if(leftoverDamage > 0 && nextVictim.aftZone != null && nextVictim.aftZone.Occupant != null && nextVictim.aftZone.Occupant.team == nextVictim.team)
							{
								nextVictim = nextVictim.aftZone.Occupant;
								damage = leftoverDamage;
								The.One.gameLogMgr.WriteLine(damage + " AP penetrated to " + nextVictim.name);
								
								leftoverDamage -= nextVictim.troop.healthPoints;
								StartCoroutine(nextVictim.AdjustHealth(-damage, ignoreArmor));
								The.One.battleMgr.battlefield.casualties.Add(nextVictim);
								
								if(leftoverDamage > 0 && nextVictim.aftZone != null && nextVictim.aftZone.Occupant != null && nextVictim.aftZone.Occupant.team == nextVictim.team)
								{
									nextVictim = nextVictim.aftZone.Occupant;
									damage = leftoverDamage;
									The.One.gameLogMgr.WriteLine(damage + " AP penetrated to " + nextVictim.name);
									
									leftoverDamage -= nextVictim.troop.healthPoints;
									StartCoroutine(nextVictim.AdjustHealth(-damage, ignoreArmor));
									The.One.battleMgr.battlefield.casualties.Add(nextVictim);
									
									if(leftoverDamage > 0 && nextVictim.aftZone != null && nextVictim.aftZone.Occupant != null && nextVictim.aftZone.Occupant.team == nextVictim.team)
									{
										nextVictim = nextVictim.aftZone.Occupant;
										damage = leftoverDamage;
										The.One.gameLogMgr.WriteLine(damage + " AP penetrated to " + nextVictim.name);
										
										leftoverDamage -= nextVictim.troop.healthPoints;
										StartCoroutine(nextVictim.AdjustHealth(-damage, ignoreArmor));
										The.One.battleMgr.battlefield.casualties.Add(nextVictim);
									}
								}
							}
						}
					}
					
					// Splash starts again from the original target and does not depend on
					// overkill.
					nextVictim = target;
					// always apply splash, no overkill check
					if(_card.HasAbility("SPLASH"))
					{
						ShoutAbility("SPLASH");
						// SPLASH deals its fixed value to up to three occupants in a row behind
						// the target, without checking their team. FLYING occupants only shout and
						// take no damage, but they are still added to casualties.
						int splashDamage = _card.abilityValues["SPLASH"];
						if(nextVictim.aftZone != null && nextVictim.aftZone.Occupant != null)
						{
							nextVictim = target.aftZone.Occupant;
							
							if(nextVictim.card.HasAbility("FLYING"))
							{
								nextVictim.ShoutAbility("FLYING");
							}
							else
							{
								The.One.gameLogMgr.WriteLine(splashDamage + " AP splashed to " + nextVictim.name);
								StartCoroutine(nextVictim.AdjustHealth(-splashDamage, ignoreArmor));
							}

							The.One.battleMgr.battlefield.casualties.Add(nextVictim);
							
							if(nextVictim.aftZone != null && nextVictim.aftZone.Occupant != null)
							{
								nextVictim = nextVictim.aftZone.Occupant;
								
								if(nextVictim.card.HasAbility("FLYING"))
								{
									nextVictim.ShoutAbility("FLYING");
								}
								else
								{
									The.One.gameLogMgr.WriteLine(splashDamage + " AP splashed to " + nextVictim.name);
									StartCoroutine(nextVictim.AdjustHealth(-splashDamage, ignoreArmor));
								}

								The.One.battleMgr.battlefield.casualties.Add(nextVictim);
								
								if(nextVictim.aftZone != null && nextVictim.aftZone.Occupant != null)
								{
									nextVictim = nextVictim.aftZone.Occupant;

									if(nextVictim.card.HasAbility("FLYING"))
									{
										nextVictim.ShoutAbility("FLYING");
									}
									else
									{
										The.One.gameLogMgr.WriteLine(splashDamage + " AP splashed to " + nextVictim.name);
										StartCoroutine(nextVictim.AdjustHealth(-splashDamage, ignoreArmor));
									}

									The.One.battleMgr.battlefield.casualties.Add(nextVictim);
								}
							}
						}

						// base damage
						if(target.team == Team.YellowTeam)
						{
							// The base takes the splash value too when the target's aftZone id is
							// 18 or more for a yellow target, or 2 or less for a blue one. This
							// damage is awaited.
							if((int)target.aftZone.ZoneID >= 18)
							{
								The.One.gameLogMgr.WriteLine(splashDamage + " AP splashed to Yellow Base");
								yield return StartCoroutine(The.One.battleMgr.CommanderYellow.Damage(_card.abilityValues["SPLASH"], string.Empty));
							}
						}

						if(target.team == Team.BlueTeam)
						{
							if((int)target.aftZone.ZoneID <= 2)
							{
								The.One.gameLogMgr.WriteLine(splashDamage + " AP splashed to Blue Base");
								yield return StartCoroutine(The.One.battleMgr.CommanderBlue.Damage(_card.abilityValues["SPLASH"], string.Empty));
							}
						}
					} // end doing the splash

					// wait for casualties to finish animating
					if(The.One.battleMgr.battlefield.casualties.Count > 0)
					{
						// Waits on every casualty's effect and on its AnimatingEffect state,
						// walking the list from the end.
						for(int i = The.One.battleMgr.battlefield.casualties.Count - 1; i >= 0; i--)
						{
							TroopSprite casualty = The.One.battleMgr.battlefield.casualties[i];

							while(casualty != null && casualty.effectSprite.IsAnimating())
							{
								yield return null;
							}

							while(casualty != null && casualty.state == State.AnimatingEffect)
							{
								yield return null;
							}
						}
					}

					StopShooting();
					StopShouting();
					// stop shouting for casualties too
					for(int i = The.One.battleMgr.battlefield.casualties.Count - 1; i >= 0; i--)
					{
						// Stops the bubbles that casualties opened, such as FLYING, before the
						// scavenger check and the death checks.
						TroopSprite casualty = The.One.battleMgr.battlefield.casualties[i];
						if(casualty != null)
						{
							casualty.StopShouting();
						}
					}

					// SCAVENGE
					yield return StartCoroutine(The.One.battleMgr.battlefield.CheckForScavengers(zone.LaneID));
					
					// now after that all checks for deaths
					foreach(TroopSprite troopSprite in The.One.battleMgr.battlefield.casualties)
					{
						// Scavengers have already run, so troops at 0 health were still deployed
						// during that check. Death checks start together here and are waited on
						// below.
						if(troopSprite != null)
						{
							StartCoroutine(troopSprite.CheckForDeath());
						}
					}

					// zone is null once this attacker has been recycled, and then the final wait
					// is skipped.
					if(zone != null)
					{
						List<TroopSprite> troopsOnMap = The.One.battleMgr.battlefield.GetTroopsInLane(zone.LaneID);
						foreach(TroopSprite troopSprite in troopsOnMap)
						{
							while(troopSprite != null && troopSprite.effectSprite.gameObject.activeInHierarchy && (troopSprite.effectSprite.IsAnimating() || troopSprite.state == State.AnimatingEffect))
							{
								yield return null;
							}
						}
					}
				}
			}
		}
	}

	#region AdjustHealth

	/// <summary>
	/// Adds amount to this instances health. Pass in negative to hurt, positive to heal.
	/// Ignore armor is for ignoring armor.
	/// </summary>
	/// <param name='amount'>
	/// Amount.
	/// </param>
	/// <param name='ignoreArmor'>
	/// Ignore armor.
	/// </param>
	public IEnumerator AdjustHealth(int amount, bool ignoreArmor = false)
	{
		// add armor if negative and not ignore armor
		if(ignoreArmor == false && amount < 0)
		{
			// Armor applies only to damage: the ARMOR value is added to the negative amount and
			// the result is capped at 0. Example: -3 with ARMOR 2 becomes -1, and -1 with ARMOR 2
			// becomes 0.
			if(_card.HasAbility("ARMOR"))
			{
				amount += _card.abilityValues["ARMOR"];
				
				// turn into 'zero' effect
				ShoutAbility("ARMOR " + _card.abilityValues["ARMOR"]);
			}

			// prevent from adjusting health the other direction if still damaged
			if(amount > 0)
			{
				amount = 0;
			}
		}
		
		// netAdjustment is the real change after clamping to 0 and the cap. Example: 5 health with
		// a cap of 6, healed by 4, ends at 6 with a net of +1. Logs, medals and animations all use
		// this value.
		int originalHealth = _troop.healthPoints;
		_troop.healthPoints = Mathf.Clamp(_troop.healthPoints + amount, 0, _card.maxHealthPoints);
		int netAdjustment = _troop.healthPoints - originalHealth;
		
		// log if damage or healing
		if(netAdjustment > 0)
		{
			The.One.gameLogMgr.WriteLine(_team + " " + name + " healed " + netAdjustment);
		}
		else
		{
			string logString = _team + " " + name + " took " + (netAdjustment * -1) + " damage";
			if(_card.HasAbility("ARMOR"))
			{
				logString += " (blocked " + _card.abilityValues["ARMOR"] + " with ARMOR)";
			}

			
			The.One.gameLogMgr.WriteLine(logString);
		}
		
		// count damage done to Yellow for medals
		if(netAdjustment < 0 && The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam && _team == Team.YellowTeam)
		{
			// Only damage dealt to yellow troops during blue's turn counts toward
			// damageDoneThisTurn.
			The.One.medalMgr.damageDoneThisTurn += netAdjustment * -1;
		}

		// Turbo mode skips the animation, the healing medal count and RAGE, which are all inside
		// this branch.
		if(The.One.persistenceMgr.isTurboMode == false)
		{
			_state = TroopSprite.State.AnimatingEffect;
			effectSprite.gameObject.SetActive(true);
			if(netAdjustment < 0)
			{
				// Damage and heal animations are named by the amount from 1 to 9. Amounts of 10 or
				// more use the "big" animation, and a net of 0 on an armored card plays "armor
				// zero" with the Armor sound.
				if(netAdjustment < -9)
				{
					effectSprite.PlayAnim("damage big");
				}
				else
				{
					effectSprite.PlayAnim("damage " + (netAdjustment * -1));
				}
			}
			else if(netAdjustment > 0)
			{
				if(netAdjustment > 9)
				{
					effectSprite.PlayAnim("heal big");
				}
				else
				{
					effectSprite.PlayAnim("heal " + (netAdjustment));
				}
				
				// count it towards medal points
				if(_team == Team.BlueTeam)
				{
					The.One.medalMgr.pointsHealedBlueTotal += netAdjustment;
				}
			}
			else if(netAdjustment == 0)
			{
				// armor blocked all the damage
				if(_card.HasAbility("ARMOR"))
				{
					The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Armor);
					effectSprite.PlayAnim("armor zero");
				}
			}
			
			while(effectSprite.IsAnimating())
			{
				yield return null;
			}
			
			// little pause to accentuate the adjustment
			yield return new WaitForSeconds(0.2f);
			
			// RAGE: buff ap by that amount when hurt
			if(netAdjustment < 0 && _troop.healthPoints > 0)
			{
				// RAGE triggers only when damage was taken and the troop survived. It adds the
				// RAGE value to AP and is awaited.
				if(_card.HasAbility("RAGE"))
				{
					yield return StartCoroutine(BuffDebuff(BuffDebuffType.AP, _card.abilityValues["RAGE"]));
				}
			}
		}
		
		// update associated card
		_card.healthPoints = _troop.healthPoints;
		
		// The card's health is synced before the text is refreshed, and the state is released last
		// so anything polling AnimatingEffect sees the final values.
		UpdateApHpText();

		effectSprite.gameObject.SetActive(false);
		
		StopShouting();
		
		_state = State.Default;
	}
	#endregion
	
	#region CheckForDeath, AnimateDeath

	/// <summary>
	/// Checks for death. Calls AnimateDeath if it needs to.
	/// </summary>
	public IEnumerator CheckForDeath()
	{
		// Health at 0 or below starts AnimateDeath and waits for it. A null troop means the sprite
		// was already recycled, so only a warning is logged.
		if(_troop != null)
		{
			if(_troop.healthPoints <= 0)
			{
				yield return StartCoroutine(AnimateDeath());
			}
		}
		else
		{
			Debug.LogWarning(name + " has a null troop");
		}
	}

	public IEnumerator AnimateDeath()
	{
		// AnimateDeath handles scoring and medals, then either plays a SELF DESTRUCT explosion
		// that damages nearby troops and bases or plays the normal death effect. Both paths end in
		// Recycle.
		The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Death);
		
		The.One.gameLogMgr.WriteLine(_team + " " + name + " died");
		if(_team == Team.YellowTeam)
		{
			// TroopsKilledThisTurn counts yellow deaths. Kills 1 to 9 score from the UNIT_KILLED_n
			// entry, and the tenth and later use UNIT_KILLED_10 and set isMasterKiller. Example:
			// the third kill of a turn adds scoreAmountDict["UNIT_KILLED_3"].
			The.One.battleMgr.scoreMgr.TroopsKilledThisTurn++;

			if(The.One.battleMgr.scoreMgr.TroopsKilledThisTurn > 0 && The.One.battleMgr.scoreMgr.TroopsKilledThisTurn < 10)
			{
				The.One.battleMgr.scoreMgr.AddPoints(The.One.csvMgr.scoreAmountDict["UNIT_KILLED_" + The.One.battleMgr.scoreMgr.TroopsKilledThisTurn]);
			}
			else if(The.One.battleMgr.scoreMgr.TroopsKilledThisTurn >= 10)
			{
				The.One.battleMgr.scoreMgr.AddPoints(The.One.csvMgr.scoreAmountDict["UNIT_KILLED_10"]);
				The.One.medalMgr.isMasterKiller = true;
			}
			else
			{
				Debug.LogWarning("no score for the kill; troops killed this turn = " + The.One.battleMgr.scoreMgr.TroopsKilledThisTurn);
			}
		}

		if(team == Team.BlueTeam)
		{
			// Any blue death clears the isIndestructible medal flag.
			The.One.medalMgr.isIndestructible = false;
		}
		
		runSprite.gameObject.SetActive(false);
		shootSprite.gameObject.SetActive(false);
		
		if(_card.HasAbility("SELF DESTRUCT") && _isSelfDestructing == false)
		{
			_state = State.AnimatingEffect;
			// The flag is set before anything else, so this troop never explodes twice and other
			// explosions leave it out of their victim lists.
			_isSelfDestructing = true;
			The.One.gameLogMgr.WriteLine(_team + " " + name + " exploded");

			// explode first, then damage
			GameObject bombEffectGO = The.One.bombEffectPool.Pop();
			// The bomb effect comes from bombEffectPool and goes back after playing. Turbo mode
			// jumps straight to frame 3 and holds it for one frame.
			bombEffectGO.transform.position = transform.position;
			bombEffectGO.GetComponent<FixedSpriteLayer>().UpdateZ();
			PackedSprite bombEffect = bombEffectGO.GetComponent<PackedSprite>();
			
			if(The.One.persistenceMgr.isTurboMode)
			{
				bombEffect.PlayAnim(team + " big");
				bombEffect.SetCurFrame(2);// skip to animation frame 3
				bombEffect.PauseAnim();
				yield return null;
			}
			else
			{
				bombEffect.PlayAnim(team + " big");
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Bomb1);
				while(bombEffect.IsAnimating())
				{
					yield return null;
				}
			}
			
			The.One.bombEffectPool.Add(bombEffectGO);
			
			// now check if there's troops in this lane in these zones.
			List<TroopSprite> splodees = new List<TroopSprite>();
			Zone forwardZone = zone;
			Zone aftZone = zone;
			bool affectedBaseAlready = false;
			
			// For distances 1 to 3 forward and back, this collects each living, non-flying
			// occupant that is not itself exploding, once only, so a size-2 occupant covering two
			// zones is counted once.
			for(int i = 1; i <= 3; i++)
			{
				forwardZone = getNeighborZone(i);
				// FORWARD
				if(forwardZone != null && forwardZone.Occupant != null && !splodees.Contains(forwardZone.Occupant) && forwardZone.Occupant._card.HasAbility("FLYING") == false && forwardZone.Occupant.isSelfDestructing == false && forwardZone.Occupant.troop.healthPoints > 0)
				{
					splodees.Add(forwardZone.Occupant);
				}
				// no occupant so we need to check for base
				else if(affectedBaseAlready == false && forwardZone != null)
				{
					// BLUE BASE
					if((int)zone.ZoneID <= 3)
					{
                        // An existing zone that adds no victim triggers base damage at most once
                        // per explosion. This happens only when this troop's zone id is 3 or less
                        // (blue base) or 17 or more (yellow base), whichever side was empty. If
                        // the commander is still working through earlier damage, the amount is
                        // queued rather than awaited.
                        if (The.One.battleMgr.CommanderBlue.damageLeftToTake > 0)
                        {
                            The.One.battleMgr.CommanderBlue.QueueUpDamage(_card.abilityValues["SELF DESTRUCT"]);
                        }
                        else
                        {
                            yield return StartCoroutine(The.One.battleMgr.CommanderBlue.Damage(_card.abilityValues["SELF DESTRUCT"], "SELF DESTRUCT"));
                        }

						affectedBaseAlready = true;
					}
					
					// YELLOW BASE
					if((int)zone.ZoneID >= 17)
					{
                        if (The.One.battleMgr.CommanderYellow.damageLeftToTake > 0)
                        {
                            The.One.battleMgr.CommanderYellow.QueueUpDamage(_card.abilityValues["SELF DESTRUCT"]);
                        }
                        else
                        {
                            yield return StartCoroutine(The.One.battleMgr.CommanderYellow.Damage(_card.abilityValues["SELF DESTRUCT"], "SELF DESTRUCT"));
                        }

						affectedBaseAlready = true;
					}
				}
				
				// AFT
				aftZone = getNeighborZone(i, false);
				if(aftZone != null && aftZone.Occupant != null && !splodees.Contains(aftZone.Occupant) && aftZone.Occupant._card.HasAbility("FLYING") == false && aftZone.Occupant.isSelfDestructing == false && aftZone.Occupant.troop.healthPoints > 0)
				{
					splodees.Add(aftZone.Occupant);
				}
				// no occupant so we need to check for base
				else if(affectedBaseAlready == false && aftZone != null)
				{
					// BLUE BASE
					if((int)zone.ZoneID <= 3)
					{
                        if (The.One.battleMgr.CommanderBlue.damageLeftToTake > 0)
                        {
                            The.One.battleMgr.CommanderBlue.QueueUpDamage(_card.abilityValues["SELF DESTRUCT"]);
                        }
                        else
                        {
                            yield return StartCoroutine(The.One.battleMgr.CommanderBlue.Damage(_card.abilityValues["SELF DESTRUCT"], "SELF DESTRUCT"));
                        }

						affectedBaseAlready = true;
					}
					
					// YELLOW BASE
					if((int)zone.ZoneID >= 17)
					{
                        if (The.One.battleMgr.CommanderYellow.damageLeftToTake > 0)
                        {
                            The.One.battleMgr.CommanderYellow.QueueUpDamage(_card.abilityValues["SELF DESTRUCT"]);
                        }
                        else
                        {
                            yield return StartCoroutine(The.One.battleMgr.CommanderYellow.Damage(_card.abilityValues["SELF DESTRUCT"], "SELF DESTRUCT"));
                        }

						affectedBaseAlready = true;
					}
				}
			}
			
			// The self-destruct value is turned into a negative amount for AdjustHealth, and all
			// victims are hit at the same time.
			int damageAmount = 0;
			if(_card != null)
			{
				damageAmount = _card.abilityValues["SELF DESTRUCT"] * -1;
			}
			
			foreach(TroopSprite troopSprite in splodees)
			{
				if(troopSprite != null && troopSprite.troop != null)// could've been freed from countdown
				{
					StartCoroutine(troopSprite.AdjustHealth(damageAmount));
				}
			}
			
			// now animate stuff
			foreach(TroopSprite troopSprite in splodees)
			{
				// Waits on every victim's effect and state. A victim that has been recycled or
				// whose effect is inactive is skipped.
				while(troopSprite != null && troopSprite.troop != null && troopSprite.effectSprite.gameObject.activeInHierarchy && troopSprite.effectSprite.IsAnimating())
				{
					yield return null;
				}
				
				while(troopSprite != null && troopSprite.troop != null && troopSprite.effectSprite.gameObject.activeInHierarchy && troopSprite.state == State.AnimatingEffect)
				{
					yield return null;
				}
			}
			
			// The AP/HP box is hidden before the chained death checks, while this troop still
			// holds its zones.
			aphpButtonRed.gameObject.SetActive(false);
			aphpButtonGreen.gameObject.SetActive(false);
			aphpButtonStructure.gameObject.SetActive(false);
			aphpButtonBlue.gameObject.SetActive(false);
			aphpButtonYellow.gameObject.SetActive(false);
			
			// check for deaths afterwards
			foreach(TroopSprite troopSprite in splodees)
			{
				// Victims at 0 health die here, and a victim with SELF DESTRUCT starts its own
				// explosion from this point.
				if(troopSprite.troop != null)
				{
					StartCoroutine(troopSprite.CheckForDeath());
				}
			}
			
			// then wait for it
			foreach(TroopSprite troopSprite in splodees)
			{
				while(troopSprite.troop != null && troopSprite.effectSprite.gameObject.activeInHierarchy && troopSprite.effectSprite.IsAnimating())
				{
					yield return null;
				}
				
				while(troopSprite.troop != null && troopSprite.effectSprite.gameObject.activeInHierarchy && troopSprite.state == State.AnimatingEffect)
				{
					yield return null;
				}
			}

			// Recycle comes last, so the troop occupies its zones until every chained effect has
			// finished.
			Recycle();
		}
		else
		{
			// A normal death plays the team's death effect, except in turbo mode.
			if(The.One.persistenceMgr.isTurboMode == false && _isSelfDestructing == false)
			{
				effectSprite.gameObject.SetActive(true);
				if(team == Team.BlueTeam)
				{
					effectSprite.PlayAnim("death blue");
				}
				else
				{
					effectSprite.PlayAnim("death yellow");
				}

				while(effectSprite.IsAnimating())
				{
					yield return null;
				}
			}

			Recycle();
		}
	}

	#endregion
	
	#region BuffDebuff

	/// <summary>
	/// Gives attack or health points, positive or negative, to this sprite.
	/// </summary>
	/// <param name='buffDebuffType'>
	/// Value type.
	/// </param>
	/// <param name='amount'>
	/// Amount.
	/// </param>
	public IEnumerator BuffDebuff(BuffDebuffType buffDebuffType, int amount)
	{
		// BuffDebuff changes AP or HP on both the Troop and the card, with each value clamped at
		// 0.
		switch(buffDebuffType)
		{
			case BuffDebuffType.AP:
				// actual troop
				_troop.attackPoints += amount;
				// AP buffs move only attack. Example: a 1 AP troop hit by SUPPRESSION (-1) goes to
				// 0, and a second hit stays at 0.
				if(_troop.attackPoints < 0)
				{
					_troop.attackPoints = 0;
				}
				// card
				_card.attackPoints += amount;
				if(_card.attackPoints < 0)
				{
					_card.attackPoints = 0;
				}

				UpdateApHpText();
				break;
			case BuffDebuffType.HP:
				// actual troop
				_troop.healthPoints += amount;
				// HP buffs shift current health, card health and the cap together. Example: a
				// troop at 3 health with a cap of 4, given +2, ends at 5 with a cap of 6.
				if(_troop.healthPoints < 0)
				{
					_troop.healthPoints = 0;
				}
				// card
				_card.healthPoints += amount;
				if(_card.healthPoints < 0)
				{
					_card.healthPoints = 0;
				}
				_card.maxHealthPoints += amount;
				if(_card.maxHealthPoints < 0)
				{
					_card.maxHealthPoints = 0;
				}

				UpdateApHpText();
				break;
			default:
				break;
		}
			
		// wait for the buff or debuff animation
		if(amount > 0)
		{
			// A positive amount plays the buff effect. Zero or a negative amount plays the debuff
			// effect.
			yield return StartCoroutine(AnimateBuff());
		}
		else
		{
			yield return StartCoroutine(AnimateDebuff());
		}
		
		// and then update the card
		_card.attackPoints = _troop.attackPoints;
		// After the animation the card's attack and health are copied from the Troop. The cap
		// keeps the value set above.
		_card.healthPoints = _troop.healthPoints;
	}

	#endregion
	
	#region Animate functions

	/// <summary>
	/// Plays the buff animation.
	/// </summary>
	public IEnumerator AnimateBuff()
	{
		if(The.One.persistenceMgr.isTurboMode == false)
		{
			// In turbo mode nothing plays and state never becomes AnimatingEffect, so anyone
			// waiting on this troop continues at once.
			_state = State.AnimatingEffect;
			effectSprite.gameObject.SetActive(true);
			effectSprite.PlayAnim("buff");
			while(effectSprite.IsAnimating())
			{
				yield return null;
			}
			effectSprite.gameObject.SetActive(false);
			
			_state = State.Default;
		}
	}
	
	/// <summary>
	/// Plays the debuff animation.
	/// </summary>
	public IEnumerator AnimateDebuff()
	{
		if(The.One.persistenceMgr.isTurboMode == false)
		{
			_state = State.AnimatingEffect;
			effectSprite.gameObject.SetActive(true);
			effectSprite.PlayAnim("debuff");
			while(effectSprite.IsAnimating())
			{
				yield return null;
			}
			effectSprite.gameObject.SetActive(false);
			
			_state = State.Default;
		}
	}

	/// <summary>
	/// Animates the magic set that is controlled by the effectSprite.
	/// </summary>
	public IEnumerator AnimateMagic()
	{
		// Unlike buff and debuff, the magic effect plays even in turbo mode. ABDUCT and other
		// callers wait on it.
		_state = State.AnimatingEffect;
		effectSprite.gameObject.SetActive(true);
		effectSprite.PlayAnim("magic");
		while(effectSprite.IsAnimating())
		{
			yield return null;
		}
		effectSprite.gameObject.SetActive(false);
		
		_state = State.Default;
	}
	
	#endregion
	
	public void ShowBuffIcon()
	{
		aphpBuffIconSprite.gameObject.SetActive(true);
	}
	public void ShowDebuffIcon()
	{
		aphpDebuffIconSprite.gameObject.SetActive(true);
	}
	public void HideBuffIcon()
	{
		aphpBuffIconSprite.gameObject.SetActive(false);
	}
	public void HideDebuffIcon()
	{
		aphpDebuffIconSprite.gameObject.SetActive(false);
	}
	
	public void RemoveAbility(string abilityName)
	{
		_card.RemoveAbility(abilityName);
	}
	
	public void StopShouting()
	{
		abilityBubbleGO.SetActive(false);
	}
	
	public IEnumerator Stun(bool animate = true)
	{
		// A stunned troop shows its run sprite frozen on frame 0 of its run animation and keeps
		// the flag until UnStun. The magic effect here does not set AnimatingEffect, so waiters
		// must poll effectSprite.
		_isStunned = true;
		runSprite.StopAnim();
		runSprite.gameObject.SetActive(true);
		shootSprite.StopAnim();
		shootSprite.gameObject.SetActive(false);
		
		// fix bug for frames of 0 when shooting
		runSprite.SetFrame(card.cardName + " run", 0);

		if(animate)
		{
			effectSprite.gameObject.SetActive(true);
			effectSprite.PlayAnim("magic");
			while(effectSprite.IsAnimating())
			{
				yield return null;
			}
			effectSprite.gameObject.SetActive(false);
		}
		
		// zzz appears only after the effect, which marks the troop as stunned until UnStun.
		zzzSprite.gameObject.SetActive(true);
	}
	
	public void UnStun()
	{
		// UnStun also restarts the run animation, even when the troop was not stunned.
		zzzSprite.gameObject.SetActive(false);
		StartRunning();
		_isStunned = false;
	}
	
	public void ShoutAbility(string abilityName)
	{
		// flip the icon if pushback
		if(abilityName == "DOUBLE TIME" || abilityName == "PUSHBACK")
		{
			// The DOUBLE TIME and PUSHBACK icons point in the direction of movement, so they are
			// mirrored for yellow. All other icons are reset to normal scale because the icon
			// sprite is reused.
			if(team == Team.YellowTeam)
			{
				abilityIconSprite.transform.localScale = new Vector3(-1, 1, 1);
			}
			else
			{
				abilityIconSprite.transform.localScale = new Vector3(1, 1, 1);
			}
		}
		else
		{
			abilityIconSprite.transform.localScale = new Vector3(1, 1, 1);
		}
		
		// The bubble opens even when the icon has no animation by that name, for example a
		// TACTICIAN value without its own icon.
		abilityBubbleGO.SetActive(true);
		if(abilityIconSprite.GetAnim(abilityName) != null)
		{
			abilityIconSprite.PlayAnim(abilityName);
		}
	}

	#region Control/UIButton handlers

	void Clicked(ref POINTER_INFO ptr)
	{
		// Presses are ignored while tapping is disabled.
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS && _tapEnabled == true)
		{
			// A press within 0.5 seconds of the previous accepted press counts as a double tap.
			// Every accepted press resets the timer, so presses at 1.0, 1.3 and 1.7 seconds give
			// two double taps.
			if(ptr.activeTime - _lastClickTime <= _dblClickThreshold && _doubleTapEnabled == true)
			{
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Button);

				// In SwitcharooTroops mode a double tap flips the troop's team. The INeed modes do
				// nothing here, and every other mode opens the expanded card view.
				switch(The.One.functionMode)
				{
					case FunctionMode.SwitcharooTroops:
						ChangeTeam(Util.GetOtherTeam(_team));
						break;
					case FunctionMode.INeedThus:
						break;
					case FunctionMode.INeedStructure:
						break;
					case FunctionMode.INeedVehicle:
						break;
					case FunctionMode.INeedMutate:
						break;
					case FunctionMode.INeedTactician:
						break;
					default:
						The.One.expandedCard.Show(_card, true);
						break;
				}
			}
			
			_lastClickTime = ptr.activeTime;
		}
	}
	
	#endregion
	
	#region UI functions

	public void UpdateApHpText()
	{
		// Shows attack/health, for example "3/5". It does nothing after Recycle.
		if(_troop != null)
		{
			aphpText.Text = _troop.attackPoints + "/" + _troop.healthPoints;
		}
	}

	#endregion

	/// <summary>
	/// Resets healing points at the start of a turn and wakes stunned troops.
	/// </summary>
	public void TurnStartedEventHandler()
	{
		// sets all healing abilities
		if(_card != null)
		{
			// Refills the healing budgets from the ability values at each turn start. The budgets
			// are kept as fields because the ability values stay fixed.
			if(_card.HasAbility("BANDAGE"))
			{
				_bandagePoints = _card.abilityValues["BANDAGE"];
			}
			
			if(_card.HasAbility("REPAIR"))
			{
				_repairPoints = _card.abilityValues["REPAIR"];
			}
			
			if(_card.HasAbility("MUTATE FEEDER"))
			{
				_mutateFeederPoints = _card.abilityValues["MUTATE FEEDER"];
			}

			// Wakin' er up
			if(The.One.battleMgr.turnMgr.currentTeam != _team)
			{
				// UnStun runs only when turnMgr.currentTeam differs from this troop's team.
				UnStun();
			}
		}
	}
	
	/// <summary>
	/// Advance this sprite, by pushing it and optionally advancing another TroopSprite.
	/// </summary>
	/// <param name='push'>
	/// If set to <c>true</c> push anything else in the way to the amount
	/// that this sprite is going to advance.
	/// </param>
	/// <param name='deploying'>
	/// If set to <c>true</c> treat this sprite as if it is deploying. This
	/// improves armory friendliness of a sprite being advanced.
	/// </param>
	public void Advance(bool push = false, bool deploying = false)
	{
		// Structures move only when pushed or deploying, and the same is true of stunned troops.
		// No troop moves into a base. A structure ahead blocks the move unless the troop is
		// deploying.
		if(ForwardZone != null)
		{
			// if it isn't a structure or is pushing or deploying
			if(card.troopType != Troop.Type.Structure || push || deploying)
			{
				// stunned troops do not advance unless pushed or deploying
				if(!isStunned || push || deploying)
				{
					// cant advance into base, AND not advancing if there's a structure unless deploying from armory
					if(ForwardZone.IsBase == false && (ForwardZone.ContainsStructure == false || deploying))
					{
						// Moving is set before the coroutine starts and is set back to Default by
						// AnimateMoving or by the blocked branches below.
						_state = State.Moving;

						// The mine goes into the zone being left, only if this team has no mine
						// there yet.
						if(hasLandMine && !zone.hasLandMine[_team])
						{
							ShoutAbility("MINE LAYER");
							zone.DropLandMine(_team, _card.abilityValues["MINE LAYER"]);
							hasLandMine = false;
						}

						// AnimateMoving releases the current zone before its first yield, so a
						// pushed victim frees the zone ahead at once. The destination is claimed
						// only when the move finishes.
						if(ForwardZone.IsOccupied == false)
						{
							StartCoroutine(AnimateAdvancing());
						}
						else
						{
							// Without push an occupied zone ahead stops the troop. With push the
							// occupant moves first and this troop then tries again without push.
							TroopSprite victim = ForwardZone.Occupant;
							
							if(push)
							{
								// push away victim if friendly
								if(victim.team == _team)
								{
									// A friendly victim is advanced with push, so a whole friendly
									// column shifts forward one zone.
									victim.Advance(true, deploying);
									Advance(false, deploying);
								}
								else
								{
									// An enemy victim is pushed back, which in turn pushes back
									// whatever is behind it.
									victim.Retreat(true);
									Advance(false, deploying);
								}
							}
							else
							{
								_state = State.Default;
							}
						}
						// This return keeps the Default reset below from overwriting the Moving
						// state set above.
						return;
					}
				}
			}
		}
		_state = State.Default;
	}

	/// <summary>
	/// Retreat one zone, pushing back whatever is behind if push is set.
	/// </summary>
	/// <param name='push'>
	/// Push.
	/// </param>
	public void Retreat(bool push = false)
	{
		// Retreat moves back one zone. If the zone behind is occupied, it pushes that troop back
		// first only when push is set; otherwise the troop stays put.
		_state = State.Moving;

		// aftZone skips the rear zone of a size-2 troop, so the check looks beyond the whole
		// footprint.
		if(aftZone != null)
		{
			// check if particular zone is empty first
			if(aftZone.IsOccupied == false)
			{
				StartCoroutine(AnimateRetreating());	
			}
			// if it's occupied, push it back if we came here because we're pushing (not standard retreat)
			else
			{
				TroopSprite victim = aftZone.Occupant;
				
				if(push)
				{
					// The victim retreats with push, so a chain of troops behind all shift back
					// before this one tries again.
					victim.Retreat(true);
					Retreat(false);
				}
				else
				{
					_state = State.Default;
				}
			}
		}
		else
		{
			// nowhere to retreat to (already at the end of the lane)
			_state = State.Default;
		}
	}
	
	/// <summary>
	/// Animates moving forward into the next zone.
	/// </summary>
	public IEnumerator AnimateAdvancing()
	{
		// The next zone forward from the front zone: right for blue, left for yellow.
		Zone destinationZone = _team == Team.BlueTeam ? zone.RightNeighbor : zone.LeftNeighbor;
		yield return StartCoroutine(AnimateMoving(destinationZone));
	}
	
	public IEnumerator AnimateRetreating()
	{
		// The neighbor of the front zone toward the troop's own rear, which for a size-2 troop is
		// the zone it already partly covers.
		Zone destinationZone = _team == Team.BlueTeam ? zone.LeftNeighbor : zone.RightNeighbor;

		yield return StartCoroutine(AnimateMoving(destinationZone, true));
	}
	
	/// <summary>
	/// Animates the moving.
	/// </summary>
	/// <param name="destinationZone">Destination zone.</param>
	/// <param name="retreating">If set to <c>true</c> retreating.</param>
	public IEnumerator AnimateMoving(Zone destinationZone, bool retreating = false)
	{
		// The old zones are released first, so other troops can move into them during the
		// animation.
		zone.Occupant = null;
		if(_card.troopSize == 2)
		{
			// big troops also clear the primary neighbor
			if(_team == Team.BlueTeam)
			{
				zone.LeftNeighbor.Occupant = null;
			}
			else
			{
				zone.RightNeighbor.Occupant = null;
			}
		}
		
		// Uses the same 11-unit rear shift for size-2 troops as Deploy, so the body stays between
		// its two zones.
		int xOffset = (_card.troopSize - 1) * (_team == Team.BlueTeam ? -11 : 11);
		// Step size scales with Time.timeScale. At a scale of 1 that is 4 units every 0.025
		// seconds, about 160 units a second.
		float stepDistance = 4 * Time.timeScale;

		// actual move here - just based on x, so there is no y/z variance
		if(The.One.persistenceMgr.isTurboMode == false)
		{
			// Blue moving forward and yellow retreating both travel toward positive x. The other
			// two cases travel toward negative x.
			if(_team == Team.BlueTeam && retreating == false || _team == Team.YellowTeam && retreating == true)
			{
				// The loop stops before a step would overshoot, and the final assignment snaps the
				// troop onto the exact target x. In turbo mode the troop jumps straight there.
				while(transform.position.x + stepDistance < destinationZone.transform.position.x + xOffset)
				{
					transform.Translate(new Vector3(stepDistance, 0, 0));
					yield return new WaitForSeconds(0.025f);
				}
			}
			else
			{
				while(transform.position.x - stepDistance > destinationZone.transform.position.x + xOffset)
				{
					transform.Translate(new Vector3(-stepDistance, 0, 0));
					yield return new WaitForSeconds(0.025f);
				}
			}
		}
		
		// and actually set it, which it'll do if the above loop isn't hit or it's rounding
		transform.position = new Vector3(destinationZone.transform.position.x + xOffset, transform.position.y, transform.position.z);
	
		// The destination and, for size 2, its rear neighbor are claimed only once the troop has
		// arrived.
		zone = destinationZone;
		destinationZone.Occupant = this;
		if(_card != null)
		{
			if(_card.troopSize == 2)
			{
				// big troops also set the primary neighbor as occupied
				if(_team == Team.BlueTeam)
				{
					destinationZone.LeftNeighbor.Occupant = this;
				}
				else
				{
					destinationZone.RightNeighbor.Occupant = this;
				}
			}
		}
		else
		{
			Debug.LogWarning("card is null for " + name + " while trying to move");
		}
		
		RefreshGameObjectName();
		_state = State.Default;
	}
	
	public IEnumerator CheckForEnemyLandMine()
	{
		// A mine laid by the other team is triggered in the front zone first, and each explosion
		// is awaited.
		Team enemyTeam = Util.GetOtherTeam(_team);
		// check if any landmine on the current zone
		if(zone.hasLandMine[enemyTeam])
		{
			The.One.gameLogMgr.WriteLine(_team + " " + name + " triggered an enemy land mine");
			yield return StartCoroutine(zone.SplodeLandMine(this));
		}

		if (_card != null)
		{
			// big card support here - check the neighbor zone it also occupies
			if (_card.troopSize == 2)
			{
				// A size-2 troop also checks the rear zone it covers: left for blue, right for
				// yellow.
				if (_team == Team.BlueTeam && zone.LeftNeighbor.hasLandMine[enemyTeam])
				{
					The.One.gameLogMgr.WriteLine(_team + " " + name + " triggered an enemy land mine");
					yield return StartCoroutine(zone.LeftNeighbor.SplodeLandMine(this));
				}
				else if (_team == Team.YellowTeam && zone.RightNeighbor.hasLandMine[enemyTeam])
				{
					The.One.gameLogMgr.WriteLine(_team + " " + name + " triggered an enemy land mine");
					yield return StartCoroutine(zone.RightNeighbor.SplodeLandMine(this));
				}
			}
		}
	}
	
	public void StartRunning()
	{
		// The run animation is looked up by the card name. A missing animation only logs a
		// warning.
		shootSprite.gameObject.SetActive(false);
		runSprite.gameObject.SetActive(true);
		// play animation
		string animName = card.cardName + " run";
		// GetAnim returning null means no animation of that name exists, which is logged instead
		// of played.
		if(runSprite.GetAnim(animName) != null)
		{
			runSprite.PlayAnim(animName);
		}
		else
		{
			Debug.LogWarning("no run animation found for " + animName);
		}
	}
	
	public void StartShooting()
	{
		// A z of -500 draws the shooter in front of the other troops until StopShooting restores
		// its layer.
		_state = State.Shooting;
		transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -500);
		
		runSprite.gameObject.SetActive(false);
		shootSprite.gameObject.SetActive(true);
		// play animation
		string animName = card.cardName + " shoot";
		if(shootSprite.GetAnim(animName) != null)
		{
			shootSprite.PlayAnim(animName);
		}
		else
		{
			Debug.LogWarning("no shoot animation found for " + animName);
		}

		// The shoot sound loop stops by itself once StopShooting hides shootSprite.
		StartCoroutine(ShootSoundLoop());
	}

	/// <summary>
	/// Shoots sound loop.
	/// </summary>
	public IEnumerator ShootSoundLoop()
	{
		// The animation is captured once, so the interval stays that of the shoot animation that
		// started.
		UVAnimation currentUVAnimation = shootSprite.animations[shootSprite.CurAnimIndex];
		while(shootSprite.gameObject.activeSelf)
		{
			The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Shoot1);
			// One Shoot1 plays per full cycle of the animation. Example: 8 frames at 16 fps plays
			// a shot every 0.5 seconds.
			yield return new WaitForSeconds((1f / currentUVAnimation.framerate) * currentUVAnimation.GetFrameCount());
		}
	}
	
	public void StopShooting()
	{
		// UpdateZ puts the troop back on its lane layer after the -500 set by StartShooting.
		GetComponent<FixedSpriteLayer>().UpdateZ();

		_state = State.Default;
		StartRunning();
		
		// set back to default and make it run
		GameObject teamSpotGO = _team == Team.BlueTeam ? aphpButtonBlue.gameObject : aphpButtonYellow.gameObject;
		// Ends the Update blink by leaving the role button shown and the team button hidden.
		GameObject roleSpotGO = aphpButtonRed.gameObject;
		if(_card.role == CardRole.Push)
		{
			roleSpotGO = aphpButtonGreen.gameObject;
		}
		if(_card.role == CardRole.Structure)
		{
			roleSpotGO = aphpButtonStructure.gameObject;
		}
		roleSpotGO.SetActive(true);
		teamSpotGO.SetActive(false);
	}
	
	public void RefreshGameObjectName()
	{
		// Game log lines use this name. It needs a card and a zone, and it is refreshed whenever
		// the zone changes.
		name = _card.cardName.Replace(" ", "_") + "_Lane" + zone.LaneID + "_Zone" + zone.ZoneID;
	}
	
	/// <summary>
	/// Other coroutines poll these values, mostly AnimatingEffect, to know when this troop has
	/// finished an action.
	/// </summary>
	public enum State
	{
		Default,
		Deploying,
		Moving,
		Shooting,
		AnimatingDeath,
		/// <summary>
		/// Set while an effect animation plays and cleared when it ends, so callers can wait on it.
		/// </summary>
		AnimatingEffect
	}
}
