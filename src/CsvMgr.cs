using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// The.One.csvMgr: the game data, read in Awake from the CSV files under Resources/ (cards,
/// abilities, tactics, numbers, decks, commanders, levels, scores, speech); isReady is set once
/// all are read. A line starting with '#' is a comment; the first other line names the columns.
/// Commanders go by their sprite names (commanders.csv lists them: SgtSlam "SGT SLAM", Fancybot
/// "FANCYBOT", Stardog "STARDOG", CplKrak "CPL KRAK", Cytosinor "CYTOSINOR", SgtBlok "SGT BLOK",
/// Cosblast "COSBLAST", Uracillon "URACILLON", HateBit "HATEBIT", ShadowNerd "SHADOW NERD"), which
/// also name their decks, their cards' owner and their speech.
/// </summary>
public class CsvMgr : MonoBehaviour
{
	public bool isReady;
	public List<CsvCard> cards;
	public List<CsvNumber> numbers;
	public Dictionary<string, Dictionary<string, string>> tacticDict;
	public Dictionary<string, float> scoreAmountDict;

	/// <summary>Owner of cards and numerals that never drop.</summary>
	const string NoOwner = "N/A";

	Dictionary<string, Card> _cardDict;
	Dictionary<string, Ability> _abilityDict;
	Dictionary<string, List<string>> _deckDict;
	Dictionary<EnemyCommander, CommanderInfo> _commanderDict;
	List<XPLevel> _levels;
	Dictionary<string, List<string>> _speechDict;

	public void Awake()
	{
		LoadTactics();
		LoadCards();
		LoadAbilities();
		LoadNumbers();
		LoadDecks();
		LoadCommanders();
		LoadLevels();
		LoadScores();
		LoadSpeech();
		isReady = true;
	}

	#region Loading

	/// <summary>
	/// Reads each row into a CsvCard for the dev tools and a Card that GetCard duplicates. Tactic
	/// texts must be read first.
	/// </summary>
	void LoadCards()
	{
		cards = new List<CsvCard>();
		_cardDict = new Dictionary<string, Card>();
		foreach (Dictionary<string, string> row in ReadRows("cards"))
		{
			CsvCard csvCard = new CsvCard();
			csvCard.name = row["name"];
			csvCard.role = row["role"];
			csvCard.owner = row["owner"];
			cards.Add(csvCard);

			Card card = new Card();
			card.code = csvCard.name;
			card.cardName = csvCard.name;
			card.cardDisplayName = csvCard.name;
			card.cost = ParseInt(row["cost"]);
			card.metaCost = ParseInt(row["meta_cost"]);
			card.attackPoints = ParseInt(row["ap"]);
			card.healthPoints = ParseInt(row["hp"]);
			card.maxHealthPoints = card.healthPoints;
			card.role = RoleFor(csvCard.role);
			card.troopType = (Troop.Type)Enum.Parse(typeof(Troop.Type), row["type"]);
			card.troopSize = ParseInt(row["size"]);
			card.rarity = (CardRarity)Enum.Parse(typeof(CardRarity), row["rarity"]);
			card.owner = csvCard.owner;
			card.handPriority = (AI.HandPriority)ParseInt(row["hand_priority"]);
			foreach (string entry in row["abilities"].Split(';'))
			{
				string ability = entry.Trim();
				if (ability == string.Empty)
				{
					continue;
				}
				// "SPLASH 1" carries a value; a bare name keeps AddAbility's -1.
				int space = ability.LastIndexOf(' ');
				int value;
				if (space > 0 && int.TryParse(ability.Substring(space + 1), out value))
				{
					card.AddAbility(ability.Substring(0, space), value);
				}
				else
				{
					card.AddAbility(ability);
				}
			}
			card.lanePriorities = ParseLanePriorities(row["lane_priorities"]);
			csvCard.lanePriorities = card.lanePriorities;
			Dictionary<string, string> texts;
			if (tacticDict.TryGetValue(csvCard.name, out texts))
			{
				card.tacticTextSmall = texts["small_card"];
			}
			_cardDict[csvCard.name] = card;
		}
	}

	/// <summary>The CSV letter: "O" offensive, "P" push, "T" tactic, "S" structure.</summary>
	static CardRole RoleFor(string letter)
	{
		switch (letter)
		{
			case "O": return CardRole.Offensive;
			case "P": return CardRole.Push;
			case "T": return CardRole.Tactic;
			case "S": return CardRole.Structure;
			default: return CardRole.None;
		}
	}

	/// <summary>
	/// "With enemies &amp; Most enemies; Fewest friendlies": rules separated by ';', each a set of
	/// AI.LanePriority names followed by a lane count, joined by '&amp;'.
	/// </summary>
	static List<Dictionary<AI.LanePriority, string>> ParseLanePriorities(string text)
	{
		List<Dictionary<AI.LanePriority, string>> lanePriorities = new List<Dictionary<AI.LanePriority, string>>();
		foreach (string ruleText in text.Split(';'))
		{
			if (ruleText.Trim() == string.Empty)
			{
				continue;
			}
			Dictionary<AI.LanePriority, string> rule = new Dictionary<AI.LanePriority, string>();
			foreach (string condition in ruleText.Split('&'))
			{
				string trimmed = condition.Trim();
				int space = trimmed.IndexOf(' ');
				rule[(AI.LanePriority)Enum.Parse(typeof(AI.LanePriority), trimmed.Substring(0, space))] = trimmed.Substring(space + 1).Trim();
			}
			lanePriorities.Add(rule);
		}
		return lanePriorities;
	}

	void LoadAbilities()
	{
		_abilityDict = new Dictionary<string, Ability>();
		foreach (Dictionary<string, string> row in ReadRows("abilities"))
		{
			Ability ability = new Ability();
			ability.name = row["name"];
			ability.description = row["description"];
			_abilityDict[ability.name] = ability;
		}
	}

	/// <summary>Each tactic's texts under "small_card" and "big_card".</summary>
	void LoadTactics()
	{
		tacticDict = new Dictionary<string, Dictionary<string, string>>();
		foreach (Dictionary<string, string> row in ReadRows("tactics"))
		{
			Dictionary<string, string> texts = new Dictionary<string, string>();
			texts["small_card"] = row["small_card"];
			texts["big_card"] = row["big_card"];
			tacticDict[row["name"]] = texts;
		}
	}

	void LoadNumbers()
	{
		numbers = new List<CsvNumber>();
		foreach (Dictionary<string, string> row in ReadRows("numbers"))
		{
			CsvNumber csvNumber = new CsvNumber();
			csvNumber.number = row["number"];
			csvNumber.owner = row["owner"];
			csvNumber.rarity = (CardRarity)Enum.Parse(typeof(CardRarity), row["rarity"]);
			numbers.Add(csvNumber);
		}
	}

	void LoadDecks()
	{
		_deckDict = new Dictionary<string, List<string>>();
		foreach (Dictionary<string, string> row in ReadRows("decks"))
		{
			if (!_deckDict.ContainsKey(row["deck"]))
			{
				_deckDict[row["deck"]] = new List<string>();
			}
			int count = ParseInt(row["count"]);
			for (int i = 0; i < count; i++)
			{
				_deckDict[row["deck"]].Add(row["card"]);
			}
		}
	}

	void LoadCommanders()
	{
		_commanderDict = new Dictionary<EnemyCommander, CommanderInfo>();
		foreach (Dictionary<string, string> row in ReadRows("commanders"))
		{
			CommanderInfo info = new CommanderInfo();
			info.enemyCommander = (EnemyCommander)Enum.Parse(typeof(EnemyCommander), row["commander"]);
			info.name = row["name"];
			info.versusName = row["versus_name"];
			info.cardOwnerName = row["card_owner"];
			info.level = ParseInt(row["level"]);
			info.hp = ParseInt(row["hp"]);
			info.handSize = ParseInt(row["hand_size"]);
			for (int turn = 0; turn < info.meta.Length; turn++)
			{
				info.meta[turn] = ParseInt(row["meta" + turn]);
			}
			_commanderDict[info.enemyCommander] = info;
		}
	}

	/// <summary>
	/// Reads the levels and fills each level's multiplier for every commander: 1 up to the
	/// commander's level, then 0.1 less for each player level above it, but never below 0.5.
	/// </summary>
	void LoadLevels()
	{
		_levels = new List<XPLevel>();
		foreach (Dictionary<string, string> row in ReadRows("levels"))
		{
			XPLevel xpLevel = new XPLevel();
			xpLevel.level = ParseInt(row["level"]);
			xpLevel.xp = ParseInt(row["xp"]);
			xpLevel.startingHealth = ParseInt(row["starting_health"]);
			xpLevel.maxCalcSize = ParseInt(row["max_calc_size"]);
			xpLevel.maxCalcSizeCalculord = ParseInt(row["max_calc_size_calculord"]);
			xpLevel.maxCardsInHand = ParseInt(row["max_cards_in_hand"]);
			xpLevel.levelUpFlavorText = row["flavor_text"];
			foreach (CommanderInfo info in _commanderDict.Values)
			{
				int levelsAbove = Math.Max(0, xpLevel.level - info.level);
				xpLevel.multiplier[info.enemyCommander] = Math.Max(5, 10 - levelsAbove) / 10f;
			}
			_levels.Add(xpLevel);
		}
		_levels.Sort((a, b) => a.xp.CompareTo(b.xp));
	}

	void LoadScores()
	{
		scoreAmountDict = new Dictionary<string, float>();
		foreach (Dictionary<string, string> row in ReadRows("scores"))
		{
			scoreAmountDict[row["key"]] = float.Parse(row["amount"], CultureInfo.InvariantCulture);
		}
	}

	void LoadSpeech()
	{
		_speechDict = new Dictionary<string, List<string>>();
		foreach (Dictionary<string, string> row in ReadRows("speech"))
		{
			string speechKey = row["key"] + "|" + row["commander"];
			if (!_speechDict.ContainsKey(speechKey))
			{
				_speechDict[speechKey] = new List<string>();
			}
			_speechDict[speechKey].Add(row["text"]);
		}
	}

	static int ParseInt(string text)
	{
		return int.Parse(text, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// The rows of Resources/&lt;fileName&gt;.csv, each keyed by the header's column names. Fields
	/// may be quoted to hold commas; a doubled quote inside quotes is one quote.
	/// </summary>
	static List<Dictionary<string, string>> ReadRows(string fileName)
	{
		List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();
		TextAsset textAsset = Resources.Load(fileName) as TextAsset;
		if (textAsset == null)
		{
			Debug.LogError("csv file not found: " + fileName);
			return rows;
		}
		List<string> header = null;
		foreach (string rawLine in textAsset.text.Split('\n'))
		{
			string line = rawLine.TrimEnd('\r');
			if (line.Trim() == string.Empty || line.StartsWith("#"))
			{
				continue;
			}
			List<string> fields = SplitLine(line);
			if (header == null)
			{
				header = fields;
				continue;
			}
			Dictionary<string, string> row = new Dictionary<string, string>();
			for (int i = 0; i < header.Count; i++)
			{
				row[header[i]] = i < fields.Count ? fields[i] : string.Empty;
			}
			rows.Add(row);
		}
		return rows;
	}

	static List<string> SplitLine(string line)
	{
		List<string> fields = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i < line.Length; i++)
		{
			char c = line[i];
			if (quoted)
			{
				if (c == '"' && i + 1 < line.Length && line[i + 1] == '"')
				{
					field.Append('"');
					i++;
				}
				else if (c == '"')
				{
					quoted = false;
				}
				else
				{
					field.Append(c);
				}
			}
			else if (c == '"')
			{
				quoted = true;
			}
			else if (c == ',')
			{
				fields.Add(field.ToString());
				field.Length = 0;
			}
			else
			{
				field.Append(c);
			}
		}
		fields.Add(field.ToString());
		return fields;
	}

	#endregion

	#region Lookups

	/// <summary>
	/// A new Card for each call, so callers may change its stats and abilities. The card's code is
	/// its name, which is what Configure and the saved hands pass back in. Null for an unknown name.
	/// </summary>
	public Card GetCard(string cardName)
	{
		Card card;
		if (cardName == null || !_cardDict.TryGetValue(cardName, out card))
		{
			Debug.LogWarning("card not found: " + cardName);
			return null;
		}
		return card.Duplicate();
	}

	/// <summary>Null for an unknown ability.</summary>
	public Ability GetAbility(string abilityName)
	{
		Ability ability;
		if (abilityName == null || !_abilityDict.TryGetValue(abilityName, out ability))
		{
			Debug.LogWarning("ability not found: " + abilityName);
			return null;
		}
		return ability;
	}

	/// <summary>Null for a commander without a row in commanders.csv.</summary>
	public CommanderInfo GetCommanderInfo(EnemyCommander commander)
	{
		CommanderInfo info;
		if (!_commanderDict.TryGetValue(commander, out info))
		{
			Debug.LogWarning("commander not found: " + commander);
			return null;
		}
		return info;
	}

	/// <summary>Null for a level that is not in levels.csv.</summary>
	public XPLevel GetLevel(int level)
	{
		foreach (XPLevel xpLevel in _levels)
		{
			if (xpLevel.level == level)
			{
				return xpLevel;
			}
		}
		Debug.LogWarning("level not found: " + level);
		return null;
	}

	/// <summary>
	/// The highest level whose XP threshold the given XP has reached (level 1 below every
	/// threshold); int.MaxValue gives the top level.
	/// </summary>
	public XPLevel GetLevelForXP(int xp)
	{
		XPLevel reached = _levels[0];
		foreach (XPLevel xpLevel in _levels)
		{
			if (xp >= xpLevel.xp)
			{
				reached = xpLevel;
			}
		}
		return reached;
	}

	/// <summary>A new list with one entry per copy; empty for an unknown deck.</summary>
	public List<string> GetDeck(string deckName)
	{
		List<string> deck;
		if (deckName == null || !_deckDict.TryGetValue(deckName, out deck))
		{
			Debug.LogWarning("deck not found: " + deckName);
			return new List<string>();
		}
		return new List<string>(deck);
	}

	/// <summary>A new list of the names of every card the owner has.</summary>
	public List<string> GetCardNamesByOwner(string owner)
	{
		List<string> names = new List<string>();
		foreach (CsvCard csvCard in cards)
		{
			if (csvCard.owner == owner)
			{
				names.Add(csvCard.name);
			}
		}
		return names;
	}

	/// <summary>Every card that can drop (any owner but N/A), or only the non-common ones.</summary>
	public List<string> GetAllEligibleCardNames(bool nonCommonOnly)
	{
		List<string> names = new List<string>();
		foreach (CsvCard csvCard in cards)
		{
			if (csvCard.owner != NoOwner && (!nonCommonOnly || _cardDict[csvCard.name].rarity != CardRarity.Common))
			{
				names.Add(csvCard.name);
			}
		}
		return names;
	}

	/// <summary>A random card of the owner with that rarity, or an empty string if there is none.</summary>
	public string GetRandomCardNameForOwnerAndRarity(string owner, CardRarity rarity)
	{
		List<string> names = new List<string>();
		foreach (CsvCard csvCard in cards)
		{
			if (csvCard.owner == owner && _cardDict[csvCard.name].rarity == rarity)
			{
				names.Add(csvCard.name);
			}
		}
		if (names.Count == 0)
		{
			return string.Empty;
		}
		return names[UnityEngine.Random.Range(0, names.Count)];
	}

	/// <summary>
	/// A random numeral of the owner with that rarity that is not in excludedNumbers, or an empty
	/// string if there is none.
	/// </summary>
	public string GetRandomNumberForOwnerAndRarity(string owner, CardRarity rarity, List<string> excludedNumbers)
	{
		List<string> candidates = new List<string>();
		foreach (CsvNumber csvNumber in numbers)
		{
			if (csvNumber.owner == owner && csvNumber.rarity == rarity
				&& (excludedNumbers == null || !excludedNumbers.Contains(csvNumber.number)))
			{
				candidates.Add(csvNumber.number);
			}
		}
		if (candidates.Count == 0)
		{
			return string.Empty;
		}
		return candidates[UnityEngine.Random.Range(0, candidates.Count)];
	}

	/// <summary>
	/// The lines the commander (by sprite name) has for a speech key; empty when it has none.
	/// </summary>
	public List<string> GetSpeech(string key, string commanderName)
	{
		List<string> lines;
		if (!_speechDict.TryGetValue(key + "|" + commanderName, out lines))
		{
			return new List<string>();
		}
		return new List<string>(lines);
	}

	#endregion
}
