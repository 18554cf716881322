using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>The.One.battleMgr.cardPileMgr: each team's draw pile (card names, shuffled) and
/// discard pile (the used card objects, parked under the discard objects).</summary>
public class CardPileMgr : MonoBehaviour
{
	public Dictionary<Team, List<GameObject>> discardPiles = new Dictionary<Team, List<GameObject>>() {
		{ Team.BlueTeam, new List<GameObject>() },
		{ Team.YellowTeam, new List<GameObject>() }
	};
	public GameObject discardPileBlueGO;
	public GameObject discardPileYellowGO;
	/// <summary>The card being played: the computer's while the player looks at it, the
	/// player's while a lane is chosen.</summary>
	public GameObject selectedCardGO;

	private Dictionary<Team, List<string>> _drawPiles = new Dictionary<Team, List<string>>() {
		{ Team.BlueTeam, new List<string>() },
		{ Team.YellowTeam, new List<string>() }
	};

	/// <summary>
	/// The next card of the team's pile, as a card object from the team's pool. An empty pile
	/// first takes back the team's discards and shuffles them; null when there is no card at all.
	/// </summary>
	public GameObject Draw(Team team)
	{
		List<string> drawPile = _drawPiles[team];
		if (drawPile.Count == 0)
		{
			ReshuffleDiscards(team);
		}
		if (drawPile.Count == 0)
		{
			return null;
		}

		string cardName = drawPile[drawPile.Count - 1];
		drawPile.RemoveAt(drawPile.Count - 1);
		return NewCardGO(team, cardName);
	}

	/// <summary>
	/// Discards still parked under the team's discard object go back into the draw pile, which is
	/// shuffled. Entries whose object has meanwhile gone back to a pool (trap and gimmick cards)
	/// are dropped, and an object listed twice counts once.
	/// </summary>
	private void ReshuffleDiscards(Team team)
	{
		_drawPiles[team].AddRange(DiscardNames(team));
		ClearDiscards(team);
		Shuffle(_drawPiles[team]);
	}

	public IEnumerator LoadCSVDeck(string deckName, Team team)
	{
		while (!The.One.csvMgr.isReady)
		{
			yield return null;
		}
		NewPiles(team, The.One.csvMgr.GetDeck(deckName));
	}

	public void LoadPlayerPrefDeck(string deckName, Team team)
	{
		List<string> cardNames = new List<string>();
		foreach (KeyValuePair<Card, int> kvp in The.One.deckMgr.LoadDeckAsCardDict(deckName))
		{
			for (int i = 0; i < kvp.Value; i++)
			{
				cardNames.Add(kvp.Key.cardName);
			}
		}
		NewPiles(team, cardNames);
	}

	/// <summary>
	/// A new battle's piles: the deck shuffled, the discards of the last battle back in the pool.
	/// </summary>
	private void NewPiles(Team team, List<string> cardNames)
	{
		ClearDiscards(team);
		_drawPiles[team] = new List<string>(cardNames);
		Shuffle(_drawPiles[team]);
	}

	private void ClearDiscards(Team team)
	{
		foreach (GameObject cardGO in ParkedDiscards(team))
		{
			Recycle(team, cardGO);
		}
		discardPiles[team].Clear();
	}

	/// <summary>
	/// The team's discards still parked under its discard object, each once.
	/// </summary>
	private List<GameObject> ParkedDiscards(Team team)
	{
		Transform discardTransform = DiscardGO(team).transform;
		List<GameObject> parked = new List<GameObject>();
		foreach (GameObject cardGO in discardPiles[team])
		{
			if (cardGO != null && cardGO.transform.parent == discardTransform && !parked.Contains(cardGO))
			{
				parked.Add(cardGO);
			}
		}
		return parked;
	}

	private GameObject DiscardGO(Team team)
	{
		return team == Team.BlueTeam ? discardPileBlueGO : discardPileYellowGO;
	}

	private static GameObject NewCardGO(Team team, string cardName)
	{
		if (team == Team.BlueTeam)
		{
			GameObject cardGO = The.One.combatCardPool.Pop();
			cardGO.GetComponent<CombatCard>().Configure(cardName, false);
			return cardGO;
		}
		GameObject yellowCardGO = The.One.combatCardYellowPool.Pop();
		yellowCardGO.GetComponent<CombatCardYellow>().Configure(cardName);
		return yellowCardGO;
	}

	private static string CardName(Team team, GameObject cardGO)
	{
		return team == Team.BlueTeam ? cardGO.GetComponent<CombatCard>().card.cardName : cardGO.GetComponent<CombatCardYellow>().card.cardName;
	}

	private static void Recycle(Team team, GameObject cardGO)
	{
		if (team == Team.BlueTeam)
		{
			cardGO.GetComponent<CombatCard>().Recycle();
		}
		else
		{
			cardGO.GetComponent<CombatCardYellow>().Recycle();
		}
	}

	private static void Shuffle(List<string> pile)
	{
		for (int i = pile.Count - 1; i > 0; i--)
		{
			int j = Random.Range(0, i + 1);
			string swap = pile[i];
			pile[i] = pile[j];
			pile[j] = swap;
		}
	}

	#region ES2 Serialization

	/// <summary>
	/// Both teams' piles as card names: the draw piles in drawing order, then the discards.
	/// </summary>
	public void SaveState(ES2Writer writer)
	{
		writer.Write(_drawPiles[Team.BlueTeam], "cp-drwb");
		writer.Write(_drawPiles[Team.YellowTeam], "cp-drwy");
		writer.Write(DiscardNames(Team.BlueTeam), "cp-dscb");
		writer.Write(DiscardNames(Team.YellowTeam), "cp-dscy");
	}

	public void RestoreState(ES2Reader reader)
	{
		_drawPiles[Team.BlueTeam] = reader.ReadList<string>("cp-drwb");
		_drawPiles[Team.YellowTeam] = reader.ReadList<string>("cp-drwy");
		RestoreDiscards(Team.BlueTeam, reader.ReadList<string>("cp-dscb"));
		RestoreDiscards(Team.YellowTeam, reader.ReadList<string>("cp-dscy"));
	}

	private List<string> DiscardNames(Team team)
	{
		return ParkedDiscards(team).ConvertAll(cardGO => CardName(team, cardGO));
	}

	private void RestoreDiscards(Team team, List<string> cardNames)
	{
		ClearDiscards(team);
		foreach (string cardName in cardNames)
		{
			GameObject cardGO = NewCardGO(team, cardName);
			cardGO.transform.parent = DiscardGO(team).transform;
			cardGO.transform.localPosition = new Vector3(0f, 0f, cardGO.transform.localPosition.z);
			discardPiles[team].Add(cardGO);
		}
	}

	#endregion ES2 Serialization
}
