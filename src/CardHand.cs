/*
 * Keeps one team's hand of up to six cards as children of six slot GameObjects, laid out in two
 * rows of three, so a slot counts as empty exactly when its GameObject has no child. Cards arrive
 * from the team's draw pile or from the combat card pool. They leave either through Recycle or by
 * being reparented onto the team's discard pile. Coroutines such as Deal, ReDraw, InsertTrapCard
 * and Resupply finish only once the cardHolograms list is empty, so whatever adds to that list
 * must also drain it. Slot lookups by key throw until Awake has created the slots, and
 * SaveState/RestoreState persist the turn counter plus one card code per slot.
 */
using System.Collections.Generic;
using UnityEngine;

public class CardHand : MonoBehaviour {
    /// <summary>
    /// Values 0–5 are the dictionary keys and the save-data indices; Length is a count, never a
    /// real slot, and InsertTrapCard also uses it to mean "no empty slot found".
    /// </summary>
    public enum CardSlot {
        TopLeft = 0,
        TopCenter = 1,
        TopRight = 2,
        BottomLeft = 3,
        BottomCenter = 4,
        BottomRight = 5,
        Length = 6
    }

    public Team team;
    /// <summary>
    /// Set back to 0 at the end of Deal; apart from that, only the property setter and RestoreState
    /// change it.
    /// </summary>
    private int _cardsUsedThisTurn;
    public int cardsUsedThisTurn {
        get { return _cardsUsedThisTurn; }
        set { _cardsUsedThisTurn = value; }
    }

    /// <summary>
    /// Filled once in Awake with one child GameObject per slot; every other method reads the hand's
    /// contents from these objects' children.
    /// </summary>
    Dictionary<CardSlot, GameObject> _cardSlotGOs = new Dictionary<CardSlot, GameObject>();
    
    /// <summary>
    /// Several coroutines poll this list's count until it reaches zero; nothing in CardHand itself
    /// adds to or removes from it.
    /// </summary>
    public List<PackedSprite> cardHolograms { get; set; }

    public void Awake() {
        for (int cardSlotInt = 0; cardSlotInt < (int)CardSlot.Length; cardSlotInt++) {
            CardSlot cardSlot = (CardSlot)cardSlotInt;
            _cardSlotGOs.Add(cardSlot, new GameObject("Card Slot " + cardSlot.ToString()));
            _cardSlotGOs[cardSlot].transform.parent = transform;
            // Slots 0–2 form the top row at y = 2 × cardHeight and slots 3–5 the bottom row at y =
            // cardHeight, with x stepping by cardWidth + 1; with cardWidth 30, BottomCenter (4)
            // sits at x = (4 − 3) × 31 = 31.
            if (cardSlotInt <= 2) {
                _cardSlotGOs[cardSlot].transform.localPosition = new Vector3(cardSlotInt * (The.One.mainCamera.cardWidth + 1f), The.One.mainCamera.cardHeight * 2f, 0f);
            }
            else {
                _cardSlotGOs[cardSlot].transform.localPosition = new Vector3((cardSlotInt - 3) * (The.One.mainCamera.cardWidth + 1f), The.One.mainCamera.cardHeight, 0f);
            }
        }

        cardHolograms = new List<PackedSprite>();
    }

    public void Reset() {
        foreach (KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs) {
            GameObject cardSlotGO = kvp.Value;
            // Only hands cards back through Recycle; the turn counter and the discard piles are
            // left untouched.
            if (cardSlotGO.transform.childCount > 0) {
                CombatCard combatCard = cardSlotGO.GetComponentInChildren<CombatCard>();
                if (combatCard != null) { 
                    combatCard.Recycle();
                }
            }
        }
    }

    public void SaveState(ES2Writer writer) {
        writer.Write(_cardsUsedThisTurn, "ch-cutt");

        // Every slot gets an entry, and an empty string marks an empty slot, so RestoreState can
        // tell an empty slot apart from a missing key.
        Dictionary<int, string> cardNamesFromSlot = new Dictionary<int, string>();

        for (int i = 0; i < (int)CardSlot.Length; i++) {
            if (_cardSlotGOs[(CardSlot)i].transform.childCount > 0) {
                // The card's code, not its cardName, is what gets stored; RestoreState passes it
                // back into Configure.
                cardNamesFromSlot[i] = _cardSlotGOs[(CardSlot)i].GetComponentInChildren<CombatCard>().card.code;
            }
            else {
                cardNamesFromSlot[i] = string.Empty;
            }
        }

        writer.Write(cardNamesFromSlot, "ch-cnms");
    }

    public void RestoreState(ES2Reader reader) {
        _cardsUsedThisTurn = reader.Read<int>("ch-cutt");

        Dictionary<int, string> cardNamesFromSlot = reader.ReadDictionary<int, string>("ch-cnms");
        for (int i = 0; i < (int)CardSlot.Length; i++) {
            if (cardNamesFromSlot.ContainsKey(i)) {
                // Null or empty entries leave the slot empty; a missing key only logs a warning
                // and also leaves the slot empty.
                if (cardNamesFromSlot[i] != null && !cardNamesFromSlot[i].Equals(string.Empty)) {
                    // Restored cards come from the pool, not the draw pile, so restoring consumes
                    // no draws; they are placed without animation.
                    GameObject newCard = The.One.combatCardPool.Pop();
                    CombatCard newCombatCard = newCard.GetComponent<CombatCard>();
                    newCombatCard.Configure(cardNamesFromSlot[i], false);
                    newCombatCard.tapEnabled = false;
                    newCombatCard.doubleTapEnabled = false;
                    DealCard(newCard, (CardSlot)i, false);
                }
            }
            else {
                Debug.LogWarning("invalid ch state: missing key: " + i);
            }
        }

        // DealCard leaves every card untappable, so input is switched back on for the whole hand
        // once all slots are rebuilt.
        EnableAllCards();
    }

    public System.Collections.IEnumerator DealNextCard() {
        // Only the first maxCardsInHand slots are refilled, in slot order, and the value must not
        // exceed 6 because slot keys only run 0–5.
        for (int slotNum = 0; slotNum < The.One.xpMgr.levelInfo.maxCardsInHand; slotNum++) {
            if (_cardSlotGOs[(CardSlot)slotNum].transform.childCount == 0) {
                if (!The.One.persistenceMgr.isTurboMode) {
                    // The pause is skipped only for slot 0, not for the first card dealt: with
                    // slots 2 and 4 empty, it waits 0.1 s before each of them unless turbo mode is
                    // on.
                    if (slotNum > 0) {
                        yield return new WaitForSeconds(0.1f);
                    }
                }
                DealCard((CardSlot)slotNum);
            }
        }
    }

    public System.Collections.IEnumerator InsertTrapCard(string cardName) {
        CardSlot emptyCardSlot = CardSlot.Length;
        List<CardSlot> discardables = new List<CardSlot>();
        // The scan stops at the first empty slot it finds; discardables is used only when no empty
        // slot turns up, and in that case every slot has been checked.
        foreach (KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs) {
            GameObject cardSlotGO = kvp.Value;
            if (cardSlotGO.transform.childCount == 0) {
                emptyCardSlot = kvp.Key;
                break;
            }

            CombatCard combatCard = cardSlotGO.GetComponentInChildren<CombatCard>();
            // Trap cards themselves are never candidates for being pushed out to make room.
            if (combatCard.card.cardName != "MUTATE INTRUDER!" && combatCard.card.cardName != "SPACE GARBAGE") {
                discardables.Add(kvp.Key);
            }
        }

        // With a full hand, a random non-trap card is discarded to free its slot. If every card is
        // a trap card, any slot is picked, and Discard then recycles that trap card.
        if (emptyCardSlot == CardSlot.Length) {
            if (discardables.Count > 0) {
                emptyCardSlot = discardables[Random.Range(0, discardables.Count)];
            }
            else {
                // Random.Range with int bounds excludes the upper bound, so this picks any slot.
                emptyCardSlot = (CardSlot)Random.Range(0, (int)CardSlot.Length);
            }

            GameObject cardToDiscard = _cardSlotGOs[emptyCardSlot].GetComponentInChildren<CombatCard>().gameObject;
            Discard(cardToDiscard);
        }

        GameObject cardGO2 = The.One.combatCardPool.Pop();
        CombatCard combatCard2 = cardGO2.GetComponent<CombatCard>();
        combatCard2.Configure(cardName, false);
        combatCard2.tapEnabled = false;
        combatCard2.doubleTapEnabled = false;
        // The trap card is placed untappable, like every dealt card.
        DealCard(cardGO2, emptyCardSlot, true);

        while (cardHolograms.Count > 0) {
            yield return null;
        }
    }

    public void DealCard(CardSlot cardSlot) {
        // Draw may return null; DealCard then only logs a warning, and the slot stays empty.
        GameObject cardGO = The.One.battleMgr.cardPileMgr.Draw(team);
        DealCard(cardGO, cardSlot);
    }

    public void DealCard(GameObject cardGO, CardSlot cardSlot, bool animate = true) {
        if (cardGO != null) {
            cardGO.transform.parent = _cardSlotGOs[cardSlot].transform;
            // Centres the card on its slot but keeps the card's own z.
            cardGO.transform.localPosition = new Vector3(0f, 0f, cardGO.transform.localPosition.z);
            // Dealt cards always arrive untappable; only RestoreState and ReDraw call
            // EnableAllCards afterwards.
            cardGO.GetComponent<CombatCard>().tapEnabled = false;
            cardGO.GetComponent<CombatCard>().doubleTapEnabled = false;
            if (animate && !The.One.persistenceMgr.isTurboMode) {
            }
        }
        else {
            Debug.LogWarning("DealCard Error: Tried to deal a null card to card slot " + cardSlot);
        }
    }

    public System.Collections.IEnumerator Deal() {
        // Outside the on-rails tutorial, each card still in hand first has its cost reset to
        // csvMgr's value for its name, undoing changes such as PsychicAssault's +13.
        if (!The.One.gameMgr.isOnRailsTutorial) {
            foreach (KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs) {
                GameObject go = kvp.Value;
                if (go.transform.childCount > 0) {
                    CombatCard c = go.GetComponentInChildren<CombatCard>();
                    if (c != null) {
                        Card redrawCard = The.One.csvMgr.GetCard(c.card.cardName);
                        c.card.cost = redrawCard.cost;
                        c.Redraw();
                    }
                }
            }
        }
        
        yield return StartCoroutine(DealNextCard());

        while (cardHolograms.Count > 0) {
            yield return null;
        }

        // The counter is cleared only after the refill and the hologram wait have both finished.
        _cardsUsedThisTurn = 0;
    }

    public void Discard(GameObject cardGO) {
        CombatCard combatCard = cardGO.GetComponent<CombatCard>();
        string cardName = combatCard.card.cardName;
        // Trap cards never reach a discard pile; they go back through Recycle.
        if (cardName == "MUTATE INTRUDER!" || cardName == "SPACE GARBAGE") {
            combatCard.Recycle();
        }
        else {
            // The cost is reset from csvMgr before the card enters the pile, so a discarded card
            // carries no bonus cost.
            Card redrawCard = The.One.csvMgr.GetCard(cardName);
            combatCard.card.cost = redrawCard.cost;
            combatCard.Redraw();

            // The card is both listed in discardPiles[team] and reparented under that team's pile
            // object; any team other than BlueTeam goes to the yellow pile.
            The.One.battleMgr.cardPileMgr.discardPiles[team].Add(cardGO);
            if(team == Team.BlueTeam) {
                cardGO.transform.parent = The.One.battleMgr.cardPileMgr.discardPileBlueGO.transform;
            }
            else {
                cardGO.transform.parent = The.One.battleMgr.cardPileMgr.discardPileYellowGO.transform;
            }
            cardGO.transform.localPosition = new Vector3(0f, 0f, cardGO.transform.localPosition.z);
        }
    }

    public void DiscardAll() {
        foreach (KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs) {
            GameObject cardSlotGO = kvp.Value;
            if (cardSlotGO.transform.childCount > 0) {
                // Takes child 0, so each slot is expected to hold at most one card.
                Discard(cardSlotGO.transform.GetChild(0).gameObject);
            }
        }
    }

    public System.Collections.IEnumerator ReDraw() {
        DiscardAll();
        yield return null;
        // Deal does not re-enable input, so ReDraw waits for the holograms again and then enables
        // the whole hand.
        yield return StartCoroutine(Deal());
        while (cardHolograms.Count > 0) {
            yield return null;
        }

        EnableAllCards();
    }

    public bool IsEmpty() {
        // Returns true when no slot has a child, including before Awake has created any slots.
        bool isEmpty = true;
        foreach (KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs) {
            GameObject cardSlotGO = kvp.Value;
            if (cardSlotGO.transform.childCount > 0) {
                isEmpty = false;
            }
        }
        return isEmpty;
    }

    public List<CombatCard> InstancesOfCard(string cardName) {
        List<CombatCard> instancesOfCard = new List<CombatCard>();
        foreach (KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs) {
            GameObject cardSlotGO = kvp.Value;
            if (cardSlotGO.transform.childCount > 0) {
                CombatCard combatCard = cardSlotGO.GetComponentInChildren<CombatCard>();
                if (combatCard != null && combatCard.card.cardName == cardName) {
                    instancesOfCard.Add(combatCard);
                }
            }
        }

        return instancesOfCard;
    }

    /// <summary>
    /// Uses the same name match as InstancesOfCard but counts the cards instead of collecting them.
    /// </summary>
    public int HowManyOfThisCardInHand(string cardName) {
        int instancesOfCard = 0;
        foreach (KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs) {
            GameObject cardSlotGO = kvp.Value;
            if (cardSlotGO.transform.childCount > 0) {
                CombatCard combatCard = cardSlotGO.GetComponentInChildren<CombatCard>();
                if (combatCard != null && combatCard.card.cardName == cardName) {
                    instancesOfCard++;
                }
            }
        }

        return instancesOfCard;
    }

    public List<CombatCard> CardsWithAbility(string abilityName) {
        List<CombatCard> cardsWithAbilityInHand = new List<CombatCard>();
        foreach (KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs) {
            GameObject cardSlotGO = kvp.Value;
            if (cardSlotGO.transform.childCount > 0) {
                CombatCard combatCard = cardSlotGO.GetComponentInChildren<CombatCard>();
                if (combatCard != null && combatCard.card.HasAbility(abilityName)) {
                    cardsWithAbilityInHand.Add(combatCard);
                }
            }
        }

        return cardsWithAbilityInHand;
    }

    public void DisableAllCards() {
        foreach (KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs) {
            GameObject cardSlotGO = kvp.Value;
            if (cardSlotGO.transform.childCount > 0) {
                CombatCard combatCard = cardSlotGO.GetComponentInChildren<CombatCard>();
                if (combatCard != null) {
                    combatCard.tapEnabled = false;
                    combatCard.doubleTapEnabled = false;
                }
            }
        }
    }

    public void EnableAllCards() {
        foreach (KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs) {
            GameObject cardSlotGO = kvp.Value;
            if (cardSlotGO.transform.childCount > 0) {
                CombatCard combatCard = cardSlotGO.GetComponentInChildren<CombatCard>();
                if (combatCard != null) {
                    combatCard.tapEnabled = true;
                    combatCard.doubleTapEnabled = true;
                }
            }
        }
    }

    public System.Collections.IEnumerator Resupply() {
        // Deals at most one card, into the lowest-numbered empty slot within maxCardsInHand; on a
        // full hand nothing is dealt, but it still waits for the holograms.
        for (int slotNum = 0; slotNum < The.One.xpMgr.levelInfo.maxCardsInHand; slotNum++) {
            if (_cardSlotGOs[(CardSlot)slotNum].transform.childCount == 0) {
                DealCard((CardSlot)slotNum);
                break;
            }
        }

        while (cardHolograms.Count > 0) {
            yield return null;
        }
    }

    public System.Collections.IEnumerator BrainJab() {
        The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);

        List<CombatCard> cardsToChooseFrom = new List<CombatCard>();
        foreach (KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs) {
            GameObject cardSlotGO = kvp.Value;
            if (cardSlotGO.transform.childCount > 0) {
                CombatCard combatCard = cardSlotGO.GetComponentInChildren<CombatCard>();
                if (combatCard != null && combatCard.card != null) {
                    if (combatCard.card.cardName != "SPACE GARBAGE" && combatCard.card.cardName != "MUTATE INTRUDER!") {
                        cardsToChooseFrom.Add(combatCard);
                    }
                }
            }
        }

        // When there are no cards, or only trap cards, nothing is discarded, no counter is bumped
        // and there is no wait.
        if (cardsToChooseFrom.Count > 0) {
            int rand = Random.Range(0, cardsToChooseFrom.Count);
            CombatCard combatCardToDiscard = cardsToChooseFrom[rand];
            Discard(combatCardToDiscard.gameObject);

            // Increments medalMgr's counter, not this hand's own cardsUsedThisTurn.
            The.One.medalMgr.cardsUsedThisTurn++;
            yield return new WaitForSeconds(0.25f);
        }
    }

    public System.Collections.IEnumerator AirlockMishap() {
        The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);

        // Discards up to three Push cards, with 0.25 s between them. No trap-name check is made
        // here; a trap card with this role would be recycled by Discard rather than piled.
        int numPushsDiscarded = 0;
        foreach (KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs) {
            GameObject cardSlotGO = kvp.Value;
            if (cardSlotGO.transform.childCount > 0) {
                CombatCard combatCard = cardSlotGO.GetComponentInChildren<CombatCard>();
                if (combatCard != null && combatCard.card.role == CardRole.Push) {
                    Discard(combatCard.gameObject);
                    The.One.medalMgr.cardsUsedThisTurn++;
                    numPushsDiscarded++;
                    // Breaking on the third discard skips the wait after it; with fewer than three
                    // matches, the last discard is still followed by a 0.25 s wait.
                    if (numPushsDiscarded == 3) {
                        break;
                    }
                    yield return new WaitForSeconds(0.25f);
                }
            }
        }
    }

    public System.Collections.IEnumerator BloksShout() {
        The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);

        // Follows the same pattern as AirlockMishap, but for Offensive cards: up to three, with
        // the same wait and break rules.
        int numOffensiveCardsDiscarded = 0;
        foreach (KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs) {
            GameObject cardSlotGO = kvp.Value;
            if (cardSlotGO.transform.childCount > 0) {
                CombatCard combatCard = cardSlotGO.GetComponentInChildren<CombatCard>();
                if (combatCard != null && combatCard.card.role == CardRole.Offensive) {
                    Discard(combatCard.gameObject);
                    The.One.medalMgr.cardsUsedThisTurn++;
                    numOffensiveCardsDiscarded++;
                    if (numOffensiveCardsDiscarded == 3) {
                        break;
                    }
                    yield return new WaitForSeconds(0.25f);
                }
            }
        }
    }

    public System.Collections.IEnumerator BrainBlast() {
        The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);

        int numTacticsDiscarded = 0;
        foreach (KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs) {
            GameObject cardSlotGO = kvp.Value;
            if (cardSlotGO.transform.childCount > 0) {
                CombatCard combatCard = cardSlotGO.GetComponentInChildren<CombatCard>();
                // Tactic cards are matched only when they are not trap cards, so traps stay in
                // hand here.
                if(combatCard != null && combatCard.card.role == CardRole.Tactic 
                    && combatCard.card.cardName != "SPACE GARBAGE" && combatCard.card.cardName != "MUTATE INTRUDER!") {
                    Discard(combatCard.gameObject);
                    The.One.medalMgr.cardsUsedThisTurn++;
                    numTacticsDiscarded++;
                    if (numTacticsDiscarded == 3) {
                        break;
                    }
                    yield return new WaitForSeconds(0.25f);
                }
            }
        }
    }

    /// <summary>
    /// RECON ADVANCE
    /// Discards whole hand and redraws 4 cards.
    /// </summary>
    public System.Collections.IEnumerator ReconAdvance() {
        DiscardAll();
        yield return null;

        // Refills slots 0–3 only, whatever maxCardsInHand is, and unlike DealNextCard it pauses
        // even in turbo mode.
        for (int i = 0; i < 4; i++) {
            if (_cardSlotGOs[(CardSlot)i].transform.childCount == 0) {
                if (i > 0) {
                    yield return new WaitForSeconds(0.1f);
                }
                DealCard((CardSlot)i);
            }
        }

        while (cardHolograms.Count > 0) {
            yield return null;
        }
    }
  
    /// <summary>
    /// Adds 13 Bonus Cost to all of the cards in the hand
    /// </summary>
    public void PsychicAssault() {
        foreach (KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs) {
            GameObject cardSlotGO = kvp.Value;
            if (cardSlotGO.transform.childCount > 0) {
                CombatCard combatCard = cardSlotGO.GetComponentInChildren<CombatCard>();
                if (combatCard != null) {
                    // The raised cost stays until Deal or Discard resets it from csvMgr.
                    combatCard.card.cost += 13;
                    combatCard.Redraw();
                }
            }
        }
    }
}
