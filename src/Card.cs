/*
 * Holds one card's stats, text, AI priorities and a string-keyed table of ability values.
 * Abilities are added, stacked, tested and removed through that table. Duplicate builds a new
 * Card, filling each property from this one.
 */
using System.Collections.Generic;

public class Card {
	private string _code;
	private string _cardName; 
	private string _cardDisplayName; 
	private string _tacticTextSmall;
	private string _tacticTextBig;
	private int _cost;
	private int _metaCost;
	private int _attackPoints;
	private int _healthPoints;
	private int _maxHealthPoints;
	private CardRole _role;
	private Troop.Type _troopType;
	private int _troopSize;
	private CardRarity _rarity;
	private string _owner;
	private AI.HandPriority _handPriority;
	/// <summary>
	/// Each entry maps AI lane priorities to strings; Duplicate hands this same list object to the
	/// copy.
	/// </summary>
	private List<Dictionary<AI.LanePriority, string>> _lanePriorities = new List<Dictionary<AI.LanePriority, string>>();
	private TacticTargetType _tacticTargetType;
	/// <summary>
	/// Maps an ability name to its value; AddAbility stores -1 when no value is given.
	/// </summary>
	private Dictionary<string, int> _abilityValues = new Dictionary<string, int>();
	
	public string code {get {return _code;} set {_code = value;}}
	public string cardName {get {return _cardName;} set {_cardName = value;}}
	public string cardDisplayName {get {return _cardDisplayName;} set {_cardDisplayName = value;}}
	public string tacticTextSmall {get {return _tacticTextSmall;} set {_tacticTextSmall = value;}}
	public string tacticTextBig {get {return _tacticTextBig;} set {_tacticTextBig = value;}}
	public int cost {get {return _cost;} set {_cost = value;}}
	public int metaCost {get {return _metaCost;} set {_metaCost = value;}}
	public int attackPoints {get {return _attackPoints;} set {_attackPoints = value;}}
	public int healthPoints {get {return _healthPoints;} set {_healthPoints = value;}}
	public int maxHealthPoints {get {return _maxHealthPoints;} set {_maxHealthPoints = value;}}
	public CardRole role {get {return _role;} set {_role = value;}}
	public Troop.Type troopType {get {return _troopType;} set {_troopType = value;}}
	public int troopSize {get {return _troopSize;} set {_troopSize = value;}}
	public CardRarity rarity {get {return _rarity;} set {_rarity = value;}}
	public string owner {get {return _owner;} set {_owner = value;}}
	public AI.HandPriority handPriority {get {return _handPriority;} set {_handPriority = value;}}
	public List<Dictionary<AI.LanePriority, string>> lanePriorities {get {return _lanePriorities;} set {_lanePriorities = value;}}
	public TacticTargetType tacticTargetType {get {return _tacticTargetType;} set {_tacticTargetType = value;}}
	public Dictionary<string, int> abilityValues {get {return _abilityValues;} set {_abilityValues = value;}}
	
	/// <summary>
	/// True only when owner exactly equals one of five fixed owner strings; the comparison is
	/// case-sensitive and a null owner gives false.
	/// </summary>
	public bool isDlc {get {return _owner == "TRAXX DLC" || _owner == "A.JR. DLC" || _owner == "XZONE DLC" || _owner == "C.D. DLC" || _owner == "ARMOR DLC";}}

	public Card Duplicate() {
		Card c = new Card();
		// A new dictionary is filled entry by entry, so abilities on the copy can change without
		// touching this card's table.
		c.abilityValues = new Dictionary<string, int>();
		foreach (KeyValuePair<string, int> kvp in _abilityValues) {
			c.abilityValues[kvp.Key] = kvp.Value;
		}
		c.attackPoints = _attackPoints;
		c.code = _code;
		c.cardName = _cardName;
		c.cardDisplayName = _cardDisplayName;
		c.cost = _cost;
		c.healthPoints = _healthPoints;
		c.maxHealthPoints = _maxHealthPoints;
		c.metaCost = _metaCost;
		c.owner = _owner;
		c.rarity = _rarity;
		c.role = _role;
		c.tacticTargetType = _tacticTargetType;
		c.tacticTextBig = _tacticTextBig;
		c.tacticTextSmall = _tacticTextSmall;
		c.troopSize = _troopSize;
		c.troopType = _troopType;
		c.handPriority = _handPriority;
		// This is a reference assignment, so both cards share one list and edits to its entries
		// show on both.
		c.lanePriorities = _lanePriorities;
		return c;
	}
	
	/// <summary>
	/// Overwrites any existing value for the name; called without a value it stores -1.
	/// </summary>
	public void AddAbility(string abilityName, int abilityValue = -1) {
		_abilityValues[abilityName] = abilityValue;
	}
	/// <summary>
	/// Adds to an existing value or starts at the given one. A stored 2 stacked with 3 becomes 5,
	/// and an ability added with the default -1 then stacked with 3 becomes 2.
	/// </summary>
	public void StackAbility(string abilityName, int abilityValue) {
		if (_abilityValues.ContainsKey(abilityName)) {
			_abilityValues[abilityName] += abilityValue;
		} else {
			_abilityValues[abilityName] = abilityValue;
		}
	}

	public bool HasAbility(string abilityName) {
		return _abilityValues.ContainsKey(abilityName);
	}
	
	/// <summary>
	/// Walks the table in enumeration order and returns the key at that position. A negative index,
	/// or one not below the count, returns an empty string.
	/// </summary>
	public string GetAbilityNameAtIndex(int index) {
		int count = 0;
		foreach (KeyValuePair<string, int> kvp in _abilityValues) {
			if (index == count) {
				return kvp.Key;
			}
			count++;
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Removing a name that is not present does nothing.
	/// </summary>
	public void RemoveAbility(string abilityName) {
		_abilityValues.Remove(abilityName);
	}
}
