/*
 * Holds the yellow team's hand as nine slot GameObjects in a three-by-three grid, where a card
 * belongs to a slot when its GameObject is parented under that slot. Cards come in from the team's
 * draw pile, from the card pool by name, or from saved state, and every route ends in DealCard,
 * which parents the card and records it in a bucket keyed by its hand priority. Discard undoes
 * both steps, so the slot children and the buckets stay in step. Reset must run before any card is
 * dealt, because it creates the buckets that DealCard indexes. The effect coroutines remove chosen
 * cards one at a time, waiting for each card's reverse animation before discarding it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class CardHandYellow : MonoBehaviour
{
    public Team team;
    /// <summary>
    /// Seconds to wait between dealing one card and the next in DealNextCard and ReconAdvance.
    /// </summary>
    private readonly float _dealSpeed = .1f;
    /// <summary>
    /// Built in Awake with one entry per real slot. An empty slot is one whose transform has no
    /// children, and every method here uses that test.
    /// </summary>
    private Dictionary<CardSlot, GameObject> _cardSlotGOs = new Dictionary<CardSlot, GameObject>();
    /// <summary>
    /// Cards in hand grouped by their card's hand priority. DealCard adds to the bucket and Discard
    /// removes from it. Reset replaces the whole dictionary, and the property setter can replace it
    /// too.
    /// </summary>
    private Dictionary<AI.HandPriority, List<CombatCardYellow>> _cardHandBuckets = new Dictionary<AI.HandPriority, List<CombatCardYellow>>();
    public Dictionary<AI.HandPriority, List<CombatCardYellow>> cardHandBuckets { get { return _cardHandBuckets; } set { _cardHandBuckets = value; } }

    public enum CardSlot
    {
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        BottomLeft,
        BottomCenter,
        BottomRight,
        /// <summary>
        /// Length is not a slot. It equals the slot count (9) and bounds the loops, and
        /// InsertTrapCard also uses it as a "no slot found yet" marker. Casting an index of 9 or
        /// more gives a key that _cardSlotGOs does not contain.
        /// </summary>
        Length
    }

    public void Awake()
    {
        // Runs for indices 0 through 8. Row is index / 3 and column is index % 3, and each step is
        // -14 local units. For example, BottomCenter (7) is row 2, column 1, which gives (-14,
        // -28, 0).
        for (int i = 0; i <= (int) (CardSlot.Length - 1); i++)
        {
            var cardSlot = (CardSlot) i;
            _cardSlotGOs.Add(cardSlot, new GameObject("Card Slot " + cardSlot));
            _cardSlotGOs[cardSlot].transform.parent = transform;
            if (i < 3)
            {
                _cardSlotGOs[cardSlot].transform.localPosition = new Vector3(i * -14, 0, 0);    
            }
            else if (i < 6)
            {
                _cardSlotGOs[cardSlot].transform.localPosition = new Vector3((i - 3) * -14, -14, 0);
            }
            else
            {
                _cardSlotGOs[cardSlot].transform.localPosition = new Vector3((i - 6) * -14, -28, 0);
            }
        }
    }

    public void Reset()
    {
        // Returns any card in a slot to its pool. The old bucket lists are not cleared one by one;
        // the dictionary is simply rebuilt below.
        foreach (var kvp in _cardSlotGOs)
        {
            var cardSlotGO = kvp.Value;
            if (cardSlotGO.transform.childCount > 0) // Has a card
            {
                var combatCard = cardSlotGO.GetComponentInChildren<CombatCardYellow>();
                if (combatCard != null)
                {
                    combatCard.Recycle();
                }
            }
        }

        _cardHandBuckets = new Dictionary<AI.HandPriority, List<CombatCardYellow>>();
        // Creates a bucket for each priority value cast from 0 through 10. A card whose
        // handPriority falls outside that range would fail the bucket lookup in DealCard.
        for (int i = 0; i < 11; i++)
        {
            _cardHandBuckets[(AI.HandPriority)i] = new List<CombatCardYellow>();
        }
    }

    public void SaveState(ES2Writer writer)
    {
        // Maps every slot index 0 to 8 to the card code in that slot, or to an empty string for an
        // empty slot. All nine keys are always written, which is what RestoreState expects.
        var cardSlotToCardCodeDict = new Dictionary<int, string>();
        for (var i = 0; i < (int)CardSlot.Length; i++)
        {
            if (_cardSlotGOs[(CardSlot)i].transform.childCount > 0) // Has a card
            {
                cardSlotToCardCodeDict[i] = _cardSlotGOs[(CardSlot) i].GetComponentInChildren<CombatCardYellow>().card.code;
            }
            else
            {
                cardSlotToCardCodeDict[i] = string.Empty;
            }
        }

        writer.Write(cardSlotToCardCodeDict, "hy-cnms");
    }

    public void RestoreState(ES2Reader reader)
    {
        // Reads back the dictionary written under the same key by SaveState. For each slot index
        // that holds a non-empty code, a pooled card is configured with that code and dealt into
        // that slot. The two named cards are dealt with the trapped (skull) animation, matching
        // how InsertTrapCard deals them.
        var cardSlotToCardNameDict = reader.ReadDictionary<int, string>("hy-cnms");

        for (var i = 0; i < (int)CardSlot.Length; i++)
        {
            if (cardSlotToCardNameDict.ContainsKey(i))
            {
                if (cardSlotToCardNameDict[i] != null && !cardSlotToCardNameDict[i].Equals(string.Empty))
                {
                    var newCardGO = The.One.combatCardYellowPool.Pop();
                    var combatCardYellow = newCardGO.GetComponent<CombatCardYellow>();
                    combatCardYellow.Configure(cardSlotToCardNameDict[i]);
                    DealCard(newCardGO, (CardSlot)i, combatCardYellow.card.cardName == "MUTATE INTRUDER!" || combatCardYellow.card.cardName == "SPACE GARBAGE");
                }
            }
            else
            {
                // A missing index is only logged, and restoring goes on with the next slot.
                Debug.LogWarning("invalid ch state: missing key: " + i);
            }
        }
    }

    public IEnumerator DealNextCard()
    {
        // Only the first handSize slots are filled from the draw pile. handSize must be at most 9,
        // otherwise the cast reaches CardSlot.Length, which has no entry.
        for (var i = 0; i < The.One.battleMgr.AI.commanderInfo.handSize; i++)
        {
            if (_cardSlotGOs[(CardSlot) i].transform.childCount == 0)
            {
                if (!The.One.persistenceMgr.isTurboMode)
                {
                    // The wait depends only on the index, so a card dealt into a later empty slot
                    // still waits even when no card was dealt before it in this pass. For example,
                    // if slots 0 and 1 are full, the card for slot 2 still waits 0.1s. Turbo mode
                    // skips every wait.
                    if (i > 0) // we already dealt one above, so wait before dealing the next one
                    {
                        yield return new WaitForSeconds(_dealSpeed);
                    }    
                }
                DealCard((CardSlot)i);
            }
        }
    }

    public IEnumerator InsertTrapCard(string cardName)
    {
        // Starts at the Length marker, which means no empty slot has been found yet. The scan
        // stops at the first empty slot it reaches. Cards that are not one of the two named ones
        // are collected as discardables, but that list is only used when no slot is empty.
        var emptyCardSlot = CardSlot.Length;
        var discardables = new List<CardSlot>();
        foreach (var kvp in _cardSlotGOs)
        {
            var cardSlotGO = kvp.Value;
            if (cardSlotGO.transform.childCount == 0)
            {
                emptyCardSlot = kvp.Key;
                break;
            }

            var existingCardInSlot = cardSlotGO.GetComponentInChildren<CombatCardYellow>();
            if (existingCardInSlot.card.cardName != "MUTATE INTRUDER!" && existingCardInSlot.card.cardName != "SPACE GARBAGE")
            {
                discardables.Add(kvp.Key);
            }
        }

        // Hand is full: a random non-named card is replaced. If every card is a named one, any
        // slot is picked at random (Range's upper bound is exclusive).
        if (emptyCardSlot == CardSlot.Length)
        {
            if (discardables.Count > 0)
            {
                emptyCardSlot = discardables[Random.Range(0, discardables.Count)];
            }
            else
            {
                emptyCardSlot = (CardSlot)Random.Range(0, (int)CardSlot.Length);
            }
            var oldCard = _cardSlotGOs[emptyCardSlot].GetComponentInChildren<CombatCardYellow>().gameObject;
            Discard(oldCard);
        }

        // The new card comes from the pool, not the draw pile. It is always dealt trapped, so it
        // shows the skull animation. All the work happens before the single yield at the end.
        var cardGO = The.One.combatCardYellowPool.Pop();
        var combatCard = cardGO.GetComponent<CombatCardYellow>();
        combatCard.Configure(cardName);
        DealCard(cardGO, emptyCardSlot, true);
        yield return null;
    }

    public void DealCard(CardSlot cardSlot)
    {
        // The draw pile for this hand's team supplies the card. If Draw returns null, the overload
        // below only logs a warning and the slot stays empty.
        var cardGO = The.One.battleMgr.cardPileMgr.Draw(team);
        DealCard(cardGO, cardSlot);
    }

    /// <summary>
    /// Does not check whether the slot is empty; callers choose the slot. The bucket entry is added
    /// before the card is parented, and Discard expects to find it there.
    /// </summary>
    public void DealCard(GameObject cardGO, CardSlot cardSlot, bool trapped = false)
    {
        if (cardGO != null)
        {
            var combatCard = cardGO.GetComponent<CombatCardYellow>();
            _cardHandBuckets[combatCard.card.handPriority].Add(combatCard);
            cardGO.transform.parent = _cardSlotGOs[cardSlot].transform;
            // Centres the card in the slot but keeps its own z, so depth ordering is unchanged.
            cardGO.transform.localPosition = new Vector3(0, 0, cardGO.transform.localPosition.z);
            if (trapped)
            {
                combatCard.cardBackSprite.PlayAnim("generate skull");
                if (The.One.persistenceMgr.isTurboMode)
                {
                    // In turbo mode the skull animation jumps straight to its last frame instead
                    // of playing out.
                    combatCard.cardBackSprite.SetCurFrame(combatCard.cardBackSprite.GetCurAnim().GetFrameCount() -
                                                          1);
                }
            }
            else
            {
                combatCard.cardBackSprite.PlayAnim("generate");
            }
        }
        else
        {
            Debug.LogWarning("DealCard Error: Tried to deal a null card to card slot " + cardSlot);
        }
    }

    /// <summary>
    /// Scans all nine slots, not just handSize, and fills the lowest empty one with a pooled card
    /// configured by name. It returns null when every slot is full. Callers in Deal check for null
    /// before changing the card.
    /// </summary>
    public CombatCardYellow DealCard(string cardName, bool isGimmick = false)
    {
        for (var i = 0; i < _cardSlotGOs.Count; i++)
        {
            if (_cardSlotGOs[(CardSlot) i].transform.childCount == 0)
            {
                GameObject cardGO = The.One.combatCardYellowPool.Pop();
                CombatCardYellow combatCard = cardGO.GetComponent<CombatCardYellow>();
                combatCard.Configure(cardName);
                if (isGimmick)
                {
                    combatCard.isGimmick = true;
                }
                DealCard(cardGO, (CardSlot) i);
                return combatCard;
            }
        }
        
        return null;
    }

    public IEnumerator Deal()
    {
        // Adds the opposing commander's special cards first, so they take the lowest empty slots.
        // DealNextCard then fills whatever is still empty up to handSize. If the first handSize
        // slots are already full, a special card goes into a slot beyond handSize.
        switch (The.One.gameMgr.opposingCommander)
        {
            case EnemyCommander.CplKrak:
                // Matching is by cardName, and only cardDisplayName is changed afterwards. So a
                // renamed copy still counts as "SECTION EIGHTER", and a second copy is not added.
                if (HowManyOfThisCardInHand("SECTION EIGHTER") < 1)
                {
                    var tempCard = The.One.battleMgr.cardHandYellow.DealCard("SECTION EIGHTER", true);
                    if (tempCard != null)
                    {
                        tempCard.card.cardDisplayName = "KRAK'S KRAZIES";
                        tempCard.card.AddAbility("SQUAD", 2);
                    }
                }
                break;
            case EnemyCommander.Cytosinor:
                if (HowManyOfThisCardInHand("SPORE BURST") < 1)
                {
                    The.One.battleMgr.cardHandYellow.DealCard("SPORE BURST");
                }
                break;
            case EnemyCommander.Cosblast:
                // The integer overload of Random.Range excludes its upper bound, so this yields 1,
                // 2 or 3, each equally likely. Exactly one of the three cards is dealt.
                switch (Random.Range(1, 4))
                {
                    case 1:
                        The.One.battleMgr.cardHandYellow.DealCard("BRAIN BLAST!", true);
                        break;
                    case 2:
                        The.One.battleMgr.cardHandYellow.DealCard("BLOK'S SHOUT!", true);
                        break;
                    case 3:
                        The.One.battleMgr.cardHandYellow.DealCard("AIRLOCK MISHAP", true);
                        break;
                }
                break;
            case EnemyCommander.Uracillon:
                if (HowManyOfThisCardInHand("TRANSPORT SEAL") < 1)
                {
                    The.One.battleMgr.cardHandYellow.DealCard("TRANSPORT SEAL", true);
                    if (!The.One.persistenceMgr.isTurboMode)
                    {
                        yield return new WaitForSeconds(0.1f);
                    }
                }
                // This card, and the one in the HateBit case, are added on every Deal with no
                // count check. They are skipped only when the hand has no empty slot.
                var tempCard2 = The.One.battleMgr.cardHandYellow.DealCard("ZERO CLONE", true);
                if (tempCard2 != null)
                {
                    tempCard2.card.AddAbility("SQUAD", 2);
                    tempCard2.card.cardDisplayName = "ZERO CLONES";
                }
                break;
            case EnemyCommander.HateBit:
                var tempCard3 = The.One.battleMgr.cardHandYellow.DealCard("COSMO WRECKER", true);
                if (tempCard3 != null)
                {
                    tempCard3.card.AddAbility("PHALANX", -1);
                    tempCard3.card.cardDisplayName = "HATE WRECKERS";
                }
                break;
        }
        yield return StartCoroutine(DealNextCard());
    }

    public void Discard(GameObject cardGO)
    {
        var cardToDiscard = cardGO.GetComponent<CombatCardYellow>();
        var isCardRemoved = false;
        // Searches every bucket, not just the one for the card's current priority, and stops at
        // the first match. A card that is in no bucket is still discarded below.
        foreach (var kvp in _cardHandBuckets)
        {
            for (var i = kvp.Value.Count - 1; i >= 0; i--)
            {
                if (kvp.Value[i] == cardToDiscard)
                {
                    kvp.Value.Remove(cardToDiscard);
                    isCardRemoved = true;
                    break;
                }
            }

            if (isCardRemoved)
            {
                break;
            }
        }

        // The two named cards go back to the pool instead of onto a discard pile.
        if (cardToDiscard.card.cardName == "MUTATE INTRUDER!" || cardToDiscard.card.cardName == "SPACE GARBAGE")
        {
            cardToDiscard.Recycle();
        }
        else
        {
            // Reparenting under the team's discard pile object takes the card out of its slot's
            // children. That is what makes the slot read as empty again.
            The.One.battleMgr.cardPileMgr.discardPiles[team].Add(cardGO);
            if (team == Team.BlueTeam)
            {
                cardGO.transform.parent = The.One.battleMgr.cardPileMgr.discardPileBlueGO.transform;
            }
            else
            {
                cardGO.transform.parent = The.One.battleMgr.cardPileMgr.discardPileYellowGO.transform;
            }
            cardGO.transform.localPosition = new Vector3(0, 0, cardGO.transform.localPosition.z);
        }
    }

    public void DiscardAll()
    {
        foreach (var kvp in _cardSlotGOs)
        {
            var cardSlotGO = kvp.Value;
            if (cardSlotGO.transform.childCount > 0) // Has a card
            {
                // Takes the slot's first child, because each slot holds at most one card when
                // cards are placed only through DealCard.
                var cardGO = cardSlotGO.transform.GetChild(0).gameObject;
                Discard(cardGO);
            }
        }
    }

    /// <summary>
    /// Returns the hand's cards whose cardName equals the argument, in slot enumeration order. The
    /// list is empty when none match.
    /// </summary>
    public List<CombatCardYellow> InstancesOfCard(string cardName)
    {
        var combatCards = new List<CombatCardYellow>();
        foreach (var kvp in _cardSlotGOs)
        {
            var cardSlotGO = kvp.Value;
            if (cardSlotGO.transform.childCount > 0) // Has a card
            {
                var combatCard = cardSlotGO.GetComponentInChildren<CombatCardYellow>();
                if (combatCard != null)
                {
                    if (combatCard.card.cardName == cardName)
                    {
                        combatCards.Add(combatCard);
                    }
                }
            }
        }

        return combatCards;
    }

    /// <summary>
    /// Same matching as InstancesOfCard, but it only counts. Deal uses it to avoid giving a
    /// commander's card twice.
    /// </summary>
    public int HowManyOfThisCardInHand(string cardName)
    {
        var count = 0;
        foreach (var kvp in _cardSlotGOs)
        {
            var cardSlotGO = kvp.Value;
            if (cardSlotGO.transform.childCount > 0) // Has a card
            {
                var combatCard = cardSlotGO.GetComponentInChildren<CombatCardYellow>();
                if (combatCard != null)
                {
                    if (combatCard.card.cardName == cardName)
                    {
                        count++;
                    }
                }
            }
        }

        return count;
    }

    public List<CombatCard> CardsWithAbility(string abilityName)
    {
        var combatCards = new List<CombatCard>();
        foreach (var kvp in _cardSlotGOs)
        {
            var cardSlotGO = kvp.Value;
            if (cardSlotGO.transform.childCount > 0) // Has a card
            {
                // Looks up the CombatCard component instead of CombatCardYellow, and returns every
                // card whose card reports the named ability.
                var combatCard = cardSlotGO.GetComponentInChildren<CombatCard>();
                if (combatCard != null)
                {
                    if (combatCard.card.HasAbility(abilityName))
                    {
                        combatCards.Add(combatCard);
                    }
                }
            }
        }

        return combatCards;
    }
    
    //Resupply
    public IEnumerator Resupply()
    {
        // Deals exactly one card from the draw pile, into the lowest empty slot below handSize.
        // Nothing is dealt when those slots are full.
        for (var i = 0; i < The.One.battleMgr.AI.commanderInfo.handSize; i++) // find 1st space in hand, deal new card there
        {
            if (_cardSlotGOs[(CardSlot) i].transform.childCount == 0)
            {
                DealCard((CardSlot) i);
                break;
            }
        }
        yield return null;
    }

    //Brain Jab
    public IEnumerator BrainJab()
    {
        The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
        // Candidates are cards with a non-null card that are not one of the two named cards. One
        // candidate is picked uniformly at random. When there are no candidates, only the fail
        // sound plays.
        var cardsToChooseFrom = new List<CombatCardYellow>();

        foreach (var kvp in _cardSlotGOs) // loop thru all cards in hand
        {
            var cardSlotGO = kvp.Value;
            if (cardSlotGO.transform.childCount > 0) // Has a card
            {
                var combatCard = cardSlotGO.GetComponentInChildren<CombatCardYellow>();
                if (combatCard != null) // Dealt Card
                {
                    if (combatCard.card != null)
                    {
                        if (combatCard.card.cardName != "SPACE GARBAGE" &&
                            combatCard.card.cardName != "MUTATE INTRUDER!")
                        {
                            cardsToChooseFrom.Add(combatCard); // put dealt card in choose from bag
                        }
                    }
                }
            }
        }

        if (cardsToChooseFrom.Count > 0) // any valid cards?
        {
            var rand = Random.Range(0, cardsToChooseFrom.Count); // random pick valid card
            var combatCard = cardsToChooseFrom[rand];
            // Plays the card's deploy animation in reverse and waits frame by frame until it
            // finishes before discarding it, so the card leaves the slot only after the animation
            // ends.
            combatCard.cardBackSprite.PlayAnimInReverse("deploy " + combatCard.card.role);
            while (combatCard.cardBackSprite.IsAnimating())
            {
                yield return null;
            }

            Discard(combatCard.gameObject);
        }
    }

    //Airlock Mishap
    public IEnumerator AirlockMishap()
    {
        The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
        var count = 0;
        // Discards up to three Push-role cards in slot order, each after its reverse deploy
        // animation. Unlike BrainJab and BrainBlast, the two named cards are not excluded here.
        // Discarding only reparents cards, so the slot dictionary being looped over is not
        // modified.
        foreach (var kvp in _cardSlotGOs) // loop thru all cards in hand
        {
            var cardSlotGO = kvp.Value;
            if (cardSlotGO.transform.childCount > 0) // Has a card
            {
                var combatCard = cardSlotGO.GetComponentInChildren<CombatCardYellow>();
                if (combatCard != null) // Dealt Card
                {
                    if (combatCard.card.role == CardRole.Push)
                    {
                        combatCard.cardBackSprite.PlayAnimInReverse("deploy " + combatCard.card.role);
                        while (combatCard.cardBackSprite.IsAnimating())
                        {
                            yield return null;
                        }

                        Discard(combatCard.gameObject);
                        count++;
                        if (count == 3)
                        {
                            break;
                        }
                    }
                }
            }
        }
    }

    //Bloks Shout
    public IEnumerator BloksShout()
    {
        The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
        var count = 0;
        // Same pattern as AirlockMishap for Offensive-role cards: at most three are removed, one
        // after another, each once its animation completes.
        foreach (var kvp in _cardSlotGOs) // loop thru all cards in hand
        {
            var cardSlotGO = kvp.Value;
            if (cardSlotGO.transform.childCount > 0) // Has a card
            {
                var combatCard = cardSlotGO.GetComponentInChildren<CombatCardYellow>();
                if (combatCard != null) // Dealt Card
                {
                    if (combatCard.card.role == CardRole.Offensive)
                    {
                        combatCard.cardBackSprite.PlayAnimInReverse("deploy " + combatCard.card.role);
                        while (combatCard.cardBackSprite.IsAnimating())
                        {
                            yield return null;
                        }

                        Discard(combatCard.gameObject);
                        count++;
                        if (count == 3)
                        {
                            break;
                        }
                    }
                }
            }
        }
    }

    //Brain Blast
    public IEnumerator BrainBlast()
    {
        The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
        var count = 0;
        // Removes at most three Tactic-role cards, but never the two named cards. So with four
        // Tactic cards in hand, the one furthest along in slot order stays.
        foreach (var kvp in _cardSlotGOs) // loop thru all cards in hand
        {
            var cardSlotGO = kvp.Value;
            if (cardSlotGO.transform.childCount > 0) // Has a card
            {
                var combatCard = cardSlotGO.GetComponentInChildren<CombatCardYellow>();
                if (combatCard != null) // Dealt Card
                {
                    if (combatCard.card.role == CardRole.Tactic && combatCard.card.cardName != "SPACE GARBAGE" &&
                        combatCard.card.cardName != "MUTATE INTRUDER!")
                    {
                        combatCard.cardBackSprite.PlayAnimInReverse("deploy " + combatCard.card.role);
                        while (combatCard.cardBackSprite.IsAnimating())
                        {
                            yield return null;
                        }

                        Discard(combatCard.gameObject);
                        count++;
                        if (count == 3)
                        {
                            break;
                        }
                    }
                }
            }
        }
    }
    
    //Recon Advance
    public IEnumerator ReconAdvance()
    {
        // After DiscardAll every slot is empty. The coroutine then waits one frame before dealing.
        DiscardAll(); // discard current hand
        // in hand is now empty, fill up with 4 cards
        yield return null;

        // Fills only slots 0 to 3 from the draw pile, regardless of handSize. It waits _dealSpeed
        // before each card after the first, even in turbo mode, so the four deals take about 0.3s.
        // Slots 4 to 8 stay empty.
        for (var i = 0; i < 4; i++)
        {
            if (_cardSlotGOs[(CardSlot) i].transform.childCount == 0)
            {
                if (i > 0) // we already dealt one above, so wait before dealing the next one
                {
                    yield return new WaitForSeconds(_dealSpeed);
                }
                DealCard((CardSlot) i);
            }
        }
    }
}
