using System.Collections.Generic;
using System.Linq;
using qualenia.Functional;

/// <summary>
/// One card in a game. It holds its own copies of its definition's ability holders, made again
/// whenever its definition changes, so use and ally state belong to this card alone.
/// </summary>
public class GameCard
{
    public GameState game;
    public GamePlayer owner;
    public CardLoc loc;
    public GameCardDef origDef;
    public bool scrapOnDiscard;
    public List<CardAbilityHolder> Abilities;

    GameCardDef mDef;
    CardAbilityHolder mBeforePlay;

    public GameCard(GameState game, int cardId, GamePlayer owner, GameCardDef def)
    {
        this.game = game;
        CardId = cardId;
        this.owner = owner;
        this.def = def;
    }

    public int CardId { get; private set; }

    public GameCardDef def
    {
        get { return mDef; }
        set
        {
            mDef = value;
            Abilities = value.Abilities.Select(h => h.Copy()).ToList();
            mBeforePlay = null;
            value.beforePlayAbility.MatchAction(a => mBeforePlay = new CardAbilityHolder { effect = a, trigger = CardAbilityTrigger.Play });
        }
    }

    /// <summary>
    /// The before-play ability while the definition has one, else the play ability, else null.
    /// </summary>
    public CardAbilityHolder PlayAbilityHolder
    {
        get
        {
            CardAbilityHolder before = null;
            def.beforePlayAbility.MatchAction(a => before = mBeforePlay);
            return before ?? Abilities.FirstOrDefault(h => h.trigger == CardAbilityTrigger.Play);
        }
    }

    public Option<CardAbilityHolder> PlayAbilityHolderSafe
    {
        get
        {
            var h = PlayAbilityHolder;
            return h == null ? Option<CardAbilityHolder>.None : Option.Some(h);
        }
    }

    public IEnumerable<StarRealmsFaction> AllAllyFactions
    {
        get { return def.factions; }
    }

    public bool HasFaction(StarRealmsFaction f)
    {
        return def.IsFaction(f);
    }

    /// <summary>
    /// Undoes a copy and starts the card's ability state afresh.
    /// </summary>
    public void ResetForPlay()
    {
        def = origDef ?? def;
        origDef = null;
    }

    public void EndTurn()
    {
        foreach (var h in Abilities)
        {
            h.EndTurn();
        }
    }

    /// <summary>
    /// Takes the card out of whatever holds it for its location; the location itself is left to
    /// the caller. A mission stays in its owner's missions.
    /// </summary>
    public void NullLoc()
    {
        switch (loc)
        {
            case CardLoc.CenterRow:
                var idx = System.Array.IndexOf(game.centerRow, this);
                if (idx >= 0)
                {
                    game.centerRow[idx] = null;
                }
                break;
            case CardLoc.ExplorerRow:
                game.explorerRow.Remove(this);
                break;
            case CardLoc.MainDeck:
                game.mainDeck.Remove(this);
                break;
            case CardLoc.Missions:
                break;
            default:
                var list = owner == null ? null : owner.GetCards(loc);
                if (list != null)
                {
                    list.Remove(this);
                }
                break;
        }
    }

    /// <summary>
    /// With two missions done, the last one's reward becomes the play ability of the card that the
    /// owner's altMissionReward names; "default" keeps the mission's own reward.
    /// </summary>
    public void SetFinalMissionReward()
    {
        if (owner.altMissionReward == "default")
        {
            return;
        }
        Abilities[0].effect = CardDefs.Instance.GetDef(owner.altMissionReward).Abilities[0].effect;
    }
}
