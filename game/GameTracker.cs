/*
 * Counters, sets and lists that the game fills as turns pass; the Track methods add to them.
 * Counts go into dictionaries through Count, which starts a missing key at zero, and card kinds
 * are keyed by a type and faction pair so a card of two factions counts under each.
 */
using System.Collections.Generic;

/// <summary>
/// Statistics of a game, per turn and overall.
/// </summary>
public class GameTracker
{
    /// <summary>
    /// Uses the default struct equality over both fields as a dictionary key; factions, having no
    /// Equals override, match by reference, and null stands for no faction.
    /// </summary>
    public struct CardTypeFaction
    {
        public CardType type;
        public StarRealmsFaction faction;

        public CardTypeFaction(CardType type, StarRealmsFaction faction)
        {
            this.type = type;
            this.faction = faction;
        }
    }

    /// <summary>
    /// The game argument is not kept.
    /// </summary>
    public GameTracker(GameState game)
    {
    }

    public int Turn;
    public int LastHitDamage;
    public int BasesPlayedInThisTurn;
    public int AuthorityGainedInThisTurn;
    public int MaxAuthorityGainedInOneTurn;
    public int AddDrawnCardsThisTurn;
    public int AdditionalDrawnCards;
    public int BasesDestroyedInThisTurn;
    public int MaxBasesDestroyedInOneTurn;
    public int MaxBaseFactionsPlayedInOneTurn;
    public int MaxBaseFactionsInPlayInOneTurn;
    public int OppDiscardsInThisTurn;
    public int MaxOppDiscardsInOneTurn;
    public int AllyAbilitiesInThisTurn;
    public int MaxAllyAbilitiesInOneTurn;
    public int CombatDealtInThisTurn;
    public int MaxCombatDealtInOneTurn;
    public int CombatGainedInThisTurn;
    public int TradeGainedInThisTurn;
    public int TotalScrapHandDiscard;
    /// <summary>
    /// -1 means no gambit has been played yet.
    /// </summary>
    public int TurnThatPlayedGambit = -1;
    public int BasesScrappedInPlay;

    public HashSet<StarRealmsFaction> BaseFactionsPlayedThisTurn = new HashSet<StarRealmsFaction>();
    public HashSet<StarRealmsFaction> BaseFactionsInPlayThisTurn = new HashSet<StarRealmsFaction>();
    public HashSet<StarRealmsFaction> BaseFactionsPlayed = new HashSet<StarRealmsFaction>();
    public HashSet<StarRealmsFaction> FactionsAcquiredThisTurn = new HashSet<StarRealmsFaction>();
    public Dictionary<CardTypeFaction, int> CardsAcquiredInThisTurn = new Dictionary<CardTypeFaction, int>();
    public Dictionary<CardTypeFaction, int> TypeAndFactionPlayedInThisTurn = new Dictionary<CardTypeFaction, int>();
    public List<GameCard> ScrappedCards = new List<GameCard>();
    public Dictionary<string, int> CardsScrappedInThisTurn = new Dictionary<string, int>();
    public Dictionary<CardLoc, int> CardLocScrappedInThisTurn = new Dictionary<CardLoc, int>();
    /// <summary>Authority added by each card, by card name.</summary>
    public Dictionary<string, int> AuthFromCards = new Dictionary<string, int>();
    public List<GameCard> PurchasedCards = new List<GameCard>();

    /// <summary>
    /// A missing key reads as 0 through TryGetValue: on an empty dictionary, amount 3 sets the key
    /// to 3, and a second call makes it 6.
    /// </summary>
    static void Count<K>(Dictionary<K, int> counts, K key, int amount = 1)
    {
        int n;
        counts.TryGetValue(key, out n);
        counts[key] = n + amount;
    }

    /// <summary>Counts the card once for each of its factions, or once with none.</summary>
    static void CountTypeAndFactions(Dictionary<CardTypeFaction, int> counts, GameCard card)
    {
        // A Blob and Star_Empire ship adds 1 to (Ship, Blob) and 1 to (Ship, Star_Empire); a
        // factionless card adds 1 to (its type, null).
        if (card.def.factions.Length == 0)
        {
            Count(counts, new CardTypeFaction(card.def.cardType, null));
        }
        foreach (var f in card.def.factions)
        {
            Count(counts, new CardTypeFaction(card.def.cardType, f));
        }
    }

    public void TrackAuthFromBase(GameCard card, int amount)
    {
        // Keyed by card name, so all copies of one card add to a single total.
        Count(AuthFromCards, card.def.name, amount);
    }

    public void TrackAcquireCard(GameCard card)
    {
        CountTypeAndFactions(CardsAcquiredInThisTurn, card);
    }

    public void TrackPurchasedCard(GameCard card)
    {
        // Keeps every purchase in order, repeats included.
        PurchasedCards.Add(card);
    }

    public void TrackPlayedCard(GameCard card)
    {
        CountTypeAndFactions(TypeAndFactionPlayedInThisTurn, card);
    }
}
