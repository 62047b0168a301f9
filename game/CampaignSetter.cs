using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The standard rule set. A level's setting names a subclass; a level's Lua hooks replace the
/// hook fields, which default to doing nothing.
/// </summary>
public class CampaignSetter
{
    public Action<GameState> StartGameAction = gs => { };
    public Action<GameState> StartTurnAction = gs => { };
    public Action<GameCard> StartTurnCardAction = gc => { };
    public Action<GameState> EndTurnAction = gs => { };
    public Action<GameCard> PostPlayCardAction = gc => { };
    public Action<GameCard> PostScrapCardAction = gc => { };
    public Action<GameCard> PostDestroyBaseAction = gc => { };
    public Action<GameCard> PostSelfScrapCardAction = gc => { };
    public Action<GameState, GameCard> ScrapCardOverrideAction = (gs, gc) => { };
    public Action<GameCard> PostAcquireCardAction = gc => { };
    public Func<GameCard, bool> IsAcquireToTopDeck = gc => false;
    public Func<GameCard, bool> IsAcquireToHand = gc => false;
    public Func<StarRealmsFaction, bool> IsPreventAllyAbility = f => false;
    public Func<bool> IsPlayerAttackable = () => true;
    public Func<GameCard, bool> BaseIsOutpost = gc => false;
    public Func<GameCard, int> AcquireDiscount = gc => 0;

    public bool AcquireToHandUsedThisTurn { get; set; }

    public virtual bool IsChangeApplicable(GamePlayer pl, PlayerVar pv, ref int v)
    {
        return true;
    }

    public virtual void SetupCardDefs()
    {
    }

    /// <summary>
    /// Every copy of each card of the chosen expansions, less the excluded factions, shuffled.
    /// </summary>
    public virtual void CreateTradeDeck(GameState game, List<GameCard> mainDeck, SelectedExpansions exps, StarRealmsFaction[] excludeFactions = null)
    {
        var exclude = excludeFactions ?? new StarRealmsFaction[0];
        foreach (var def in CardDefs.Instance.cardDefs.Values)
        {
            if (def.qty > 0 && exps.HasExpansion(def.expansion) && !def.factions.Any(exclude.Contains))
            {
                game.CreateCards(null, mainDeck, def.qty, def.name, CardLoc.MainDeck);
            }
        }
        mainDeck.Shuffle(game.Random);
    }

    public virtual void OnGameCreated(GameState game)
    {
    }

    public virtual void OnCardDiscarded(GameState game, GameCard gc, CardLoc prevLoc)
    {
    }

    /// <summary>
    /// The current player's hand and played cards go to the discard pile, and 5 are drawn.
    /// </summary>
    public virtual void EndTurn(GameState game)
    {
        game.DiscardPlayerCards(game.currentPlayer, 5, CardMovedReason.Discard);
    }

    public virtual void StartTurn(GameState game)
    {
        AcquireToHandUsedThisTurn = false;
        StartTurnAction(game);
        foreach (var c in game.currentPlayer.mPermanents.ToList())
        {
            StartTurnCardAction(c);
        }
    }

    public virtual bool IsCombatApplicable(GameState game, int damage)
    {
        return true;
    }

    public virtual bool AcquireToHand(GameState game, GameCard gc)
    {
        return false;
    }

    public virtual void OnPostCardAcquired(GameState game, GameCard gc)
    {
        PostAcquireCardAction(gc);
    }

    public virtual int GetAcquireCost(GameCard gc)
    {
        return gc.def.cost - AcquireDiscount(gc);
    }

    /// <summary>
    /// Takes the card out of the game; its owner is kept.
    /// </summary>
    public virtual bool ScrapCard(GameState game, ref GameCard c)
    {
        game.MoveCard(c, CardLoc.Null, CardMovedReason.Scrap);
        return true;
    }
}
