using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The.One.deckMgr: the player's card library and decks, kept in PlayerPrefs. Each is one string
/// of names with their counts, "SMC GRUNT:3|COMMANDO:2" (numerals: "7:2|9:1"), under the keys
/// "player1_library", "player1_library_numerals", and for a deck its own name ("player1_deck1" ..
/// "player1_deck3") with "_numerals" added for its numerals. A first run starts every deck and the
/// library as OptionsMenu.NukeLibraryOkTapped does, with the starter numerals in each deck too.
/// </summary>
public class DeckMgr : MonoBehaviour
{
	/// <summary>Card name to copies in the library, as last loaded or saved.</summary>
	public Dictionary<string, int> libraryDict;
	/// <summary>Numeral to copies in the library, as last loaded or saved.</summary>
	public Dictionary<int, int> libraryNumeralIntDict;

	const string LibraryKey = "player1_library";
	const string LibraryNumeralsKey = "player1_library_numerals";

	public void Awake()
	{
		if (!PlayerPrefs.HasKey(LibraryKey))
		{
			StartWithStarterDecks();
		}
		LoadLibrary();
	}

	void StartWithStarterDecks()
	{
		List<string> starterDeck = The.One.csvMgr.GetDeck("STARTER DECK");
		List<string> starterNumerals = The.One.csvMgr.GetDeck("STARTER NUMERALS");
		for (int i = 1; i <= 3; i++)
		{
			SaveDeck(starterDeck, "player1_deck" + i, 3);
			SaveDeck(starterNumerals, "player1_deck" + i + "_numerals", 3);
		}
		SaveLibrary(starterDeck);
		SaveLibraryNumerals(starterNumerals);
	}

	#region Library

	/// <summary>
	/// Reads the library into libraryDict and libraryNumeralIntDict and returns its card names,
	/// one entry per copy.
	/// </summary>
	public List<string> LoadLibrary()
	{
		libraryDict = Decode(PlayerPrefs.GetString(LibraryKey, string.Empty));
		libraryNumeralIntDict = DecodeNumerals(PlayerPrefs.GetString(LibraryNumeralsKey, string.Empty));
		return Expand(libraryDict);
	}

	/// <summary>A copy of the library's card counts.</summary>
	public Dictionary<string, int> LoadLibraryDict()
	{
		LoadLibrary();
		return new Dictionary<string, int>(libraryDict);
	}

	/// <summary>The library's cards as new Cards with their counts; unknown names are left out.</summary>
	public Dictionary<Card, int> LoadLibraryCardDict()
	{
		LoadLibrary();
		return ToCardDict(libraryDict);
	}

	public void SaveLibrary(List<string> cardNames)
	{
		libraryDict = Count(cardNames, int.MaxValue);
		PlayerPrefs.SetString(LibraryKey, Encode(libraryDict));
		PlayerPrefs.Save();
	}

	public void SaveLibraryNumerals(List<string> numerals)
	{
		libraryNumeralIntDict = new Dictionary<int, int>();
		foreach (string numeral in numerals)
		{
			AddNumeral(numeral);
		}
		SaveLibraryNumerals();
	}

	public void AddCardToLibrary(string cardName)
	{
		LoadLibrary();
		libraryDict[cardName] = (libraryDict.ContainsKey(cardName) ? libraryDict[cardName] : 0) + 1;
		PlayerPrefs.SetString(LibraryKey, Encode(libraryDict));
		PlayerPrefs.Save();
	}

	public void AddCardToNumeralLibrary(string numeral)
	{
		LoadLibrary();
		AddNumeral(numeral);
		SaveLibraryNumerals();
	}

	void AddNumeral(string numeral)
	{
		int value = int.Parse(numeral);
		libraryNumeralIntDict[value] = (libraryNumeralIntDict.ContainsKey(value) ? libraryNumeralIntDict[value] : 0) + 1;
	}

	void SaveLibraryNumerals()
	{
		Dictionary<string, int> counts = new Dictionary<string, int>();
		foreach (KeyValuePair<int, int> kvp in libraryNumeralIntDict)
		{
			counts[kvp.Key.ToString()] = kvp.Value;
		}
		PlayerPrefs.SetString(LibraryNumeralsKey, Encode(counts));
		PlayerPrefs.Save();
	}

	#endregion

	#region Decks

	/// <summary>
	/// Saves the names (cards, or numerals as text) under the deck's key, keeping at most
	/// maxCopies copies of each; extra copies are left out with a warning.
	/// </summary>
	public void SaveDeck(List<string> cardNames, string deckName, int maxCopies)
	{
		PlayerPrefs.SetString(deckName, Encode(Count(cardNames, maxCopies)));
		PlayerPrefs.Save();
	}

	/// <summary>The deck's cards as new Cards with their counts; unknown names are left out.</summary>
	public Dictionary<Card, int> LoadDeckAsCardDict(string deckName)
	{
		return ToCardDict(Decode(PlayerPrefs.GetString(deckName, string.Empty)));
	}

	/// <summary>A numeral deck (a deck name plus "_numerals") as numeral to copies.</summary>
	public Dictionary<int, int> LoadDeckAsIntDict(string deckName)
	{
		return DecodeNumerals(PlayerPrefs.GetString(deckName, string.Empty));
	}

	#endregion

	#region Encoding

	static Dictionary<string, int> Count(List<string> names, int maxCopies)
	{
		Dictionary<string, int> counts = new Dictionary<string, int>();
		foreach (string name in names)
		{
			int count = counts.ContainsKey(name) ? counts[name] : 0;
			if (count >= maxCopies)
			{
				Debug.LogWarning("more than " + maxCopies + " copies of " + name + ": extra copy left out");
				continue;
			}
			counts[name] = count + 1;
		}
		return counts;
	}

	static List<string> Expand(Dictionary<string, int> counts)
	{
		List<string> names = new List<string>();
		foreach (KeyValuePair<string, int> kvp in counts)
		{
			for (int i = 0; i < kvp.Value; i++)
			{
				names.Add(kvp.Key);
			}
		}
		return names;
	}

	static string Encode(Dictionary<string, int> counts)
	{
		StringBuilder text = new StringBuilder();
		foreach (KeyValuePair<string, int> kvp in counts)
		{
			if (text.Length > 0)
			{
				text.Append('|');
			}
			text.Append(kvp.Key).Append(':').Append(kvp.Value);
		}
		return text.ToString();
	}

	static Dictionary<string, int> Decode(string text)
	{
		Dictionary<string, int> counts = new Dictionary<string, int>();
		foreach (string entry in text.Split(new char[] {'|'}, StringSplitOptions.RemoveEmptyEntries))
		{
			int colon = entry.LastIndexOf(':');
			int count;
			if (colon > 0 && int.TryParse(entry.Substring(colon + 1), out count) && count > 0)
			{
				counts[entry.Substring(0, colon)] = count;
			}
		}
		return counts;
	}

	static Dictionary<int, int> DecodeNumerals(string text)
	{
		Dictionary<int, int> numerals = new Dictionary<int, int>();
		foreach (KeyValuePair<string, int> kvp in Decode(text))
		{
			int value;
			if (int.TryParse(kvp.Key, out value))
			{
				numerals[value] = kvp.Value;
			}
		}
		return numerals;
	}

	static Dictionary<Card, int> ToCardDict(Dictionary<string, int> counts)
	{
		Dictionary<Card, int> cardDict = new Dictionary<Card, int>();
		foreach (KeyValuePair<string, int> kvp in counts)
		{
			Card card = The.One.csvMgr.GetCard(kvp.Key);
			if (card != null)
			{
				cardDict[card] = kvp.Value;
			}
		}
		return cardDict;
	}

	#endregion
}
