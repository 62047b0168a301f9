/*
 * One player's counters and card piles; GetCards picks a pile by location so GameState can move
 * cards between them. StartGame builds the starter deck through the game, shuffles it with the
 * game's Random and draws the opening hand.
 */
using System.Collections.Generic;
using System.Linq;

public class GamePlayer
{
    public GameState game;
    public int PlayerId { get; set; }
    public string name;
    public string avatar;
    public string aiType;
    public bool stealth;
    public bool showMissions;
    public bool disableMissionWin;
    public string altMissionReward = "default";
    /// <summary>
    /// Every player starts on 50 authority.
    /// </summary>
    public int authority = 50;
    public int trade;
    public int combat;
    public int discardAtStart;
    public int returnToDeck;

    /// <summary>The end of the list is the top of the deck.</summary>
    public List<GameCard> deck = new List<GameCard>();
    public List<GameCard> hand = new List<GameCard>();
    public List<GameCard> played = new List<GameCard>();
    public List<GameCard> discard = new List<GameCard>();
    public List<GameCard> mPermanents = new List<GameCard>();
    public List<GameCard> mMissions = new List<GameCard>();
    /// <summary>Index 0 is the next effect to resolve.</summary>
    public List<AbilityEffect> abilityEffects = new List<AbilityEffect>();

    public bool IsAi
    {
        // Any non-null aiType, even an empty string, makes the player an AI.
        get { return aiType != null; }
    }

    public IEnumerable<GameCard> Permanents
    {
        get { return mPermanents; }
    }

    /// <summary>
    /// Built lazily, played cards then bases, so it reflects the piles as they are when enumerated.
    /// </summary>
    public IEnumerable<GameCard> AllCardsInPlay
    {
        get { return played.Concat(mPermanents); }
    }

    public IEnumerable<GameCard> AllCards
    {
        // Lazy too: deck, hand, discard, cards in play, then missions; moving a card between these
        // lists while enumerating throws.
        get { return deck.Concat(hand).Concat(discard).Concat(AllCardsInPlay).Concat(mMissions); }
    }

    public List<GameCard> GetCards(CardLoc loc)
    {
        switch (loc)
        {
            case CardLoc.Deck:
                return deck;
            case CardLoc.Hand:
                return hand;
            case CardLoc.Played:
                return played;
            case CardLoc.Discard:
                return discard;
            case CardLoc.Base:
                return mPermanents;
            case CardLoc.Missions:
                return mMissions;
            // Shared rows, the main deck, other players' piles and Null have no list here.
            default:
                return null;
        }
    }

    /// <summary>
    /// Builds the standard starting deck of 8 Scouts and 2 Vipers, shuffles it and draws.
    /// </summary>
    public void StartGame(int draw)
    {
        // All ten cards are created before the shuffle, and the shuffle uses game.Random, so the
        // same seed gives the same deck order.
        game.CreateCards(this, deck, 8, "Scout", CardLoc.Deck);
        game.CreateCards(this, deck, 2, "Viper", CardLoc.Deck);
        deck.Shuffle(game.Random);
        StartGameDraw(draw);
    }

    public void StartGameDraw(int draw)
    {
        // The deck's end is its top, so the draw takes cards from the end of the shuffled list.
        game.DrawCards(this, draw);
    }
}
