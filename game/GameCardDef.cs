using System.Collections.Generic;
using System.Linq;
using qualenia.Functional;

/// <summary>
/// One card definition from cards.xml. Its ability holders are templates: each GameCard plays
/// with copies of its own.
/// </summary>
public class GameCardDef
{
    public string name;
    public CardType cardType;
    public StarRealmsExpansion expansion;
    public StarRealmsFaction[] factions = new StarRealmsFaction[0];
    public int cost;
    public int health;
    public bool outpost;
    /// <summary>Copies of this card in the trade deck of its expansion.</summary>
    public int qty;
    public bool excludeWhileDealing;
    public bool scrapOnDestroy;
    public StarRealmsFaction[] acquireToHandAlly = new StarRealmsFaction[0];
    public List<CardAbilityHolder> Abilities = new List<CardAbilityHolder>();
    public Option<CardAbility> beforePlayAbility = Option<CardAbility>.None;

    public bool IsBase
    {
        get { return cardType == CardType.Base; }
    }

    public bool IsShip
    {
        get { return cardType == CardType.Ship; }
    }

    public bool IsGambit
    {
        get { return cardType == CardType.Gambit; }
    }

    public bool IsLandscape
    {
        get { return IsBase; }
    }

    public bool IsFaction(StarRealmsFaction f)
    {
        return factions.Contains(f);
    }

    public GameCardDef Clone()
    {
        return (GameCardDef)MemberwiseClone();
    }
}
