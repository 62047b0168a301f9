/// <summary>
/// Enums naming a card's location, why it moved, its kind, what triggers an ability, and the
/// expansions and packages a game can hold; GetAcquireReasonFromDest maps where an acquired card
/// goes to the reason recorded for that move.
/// </summary>
public enum CardLoc
{
    /// <summary>
    /// First member, so it is the default value of a CardLoc field.
    /// </summary>
    Null,
    MainDeck,
    CenterRow,
    ExplorerRow,
    Deck,
    Hand,
    Played,
    Discard,
    Base,
    Missions,
    /// <summary>
    /// GamePlayer.GetCards returns null for this and every other location that is not one of a
    /// player's own piles.
    /// </summary>
    OtherPlayerHand,
    OtherPlayerDiscard
}

public enum CardMovedReason
{
    CreateCard,
    SetupMission,
    RevealMission,
    Draw,
    Shuffle,
    Discard,
    Destroy,
    Scrap,
    CrisisEvent,
    PlayShip,
    PlayBase,
    ReturnToHand,
    ReturnToTopDeck,
    FillCenterRow,
    RotateCenterRow,
    Acquire,
    AcquireToHand,
    AcquireToTopDeck,
    AcquireToBase
}

public enum CardType
{
    Ship,
    Base,
    Hero,
    Gambit,
    Mission,
    SrEvent
}

public enum CardAbilityTrigger
{
    Play,
    Ally,
    Scrap,
    Action,
    Mission,
    PreOpponentAttack,
    TriggerShipPlayed,
    TriggerStarEmpireShipPlayed,
    TriggerViperPlayed
}

/// <summary>
/// CardDefs and SelectedExpansions parse these names from text, so card data must spell them
/// exactly.
/// </summary>
public enum StarRealmsExpansion
{
    Core,
    GambitsShipsOnly,
    GambitCardsOnly,
    CrisisBasesAndShips,
    CrisisEvents,
    CrisisFleets,
    CrisisHeroes,
    ColonyWars,
    CosmicShipsOnly,
    CosmicGambitsOnly,
    UnitedAssault,
    UnitedCommand,
    UnitedHeroes,
    UnitedMissions
}

public enum PackageNames
{
    None,
    MainPackage,
    GambitsExpansion,
    CrisisBasesAndShips,
    CrisisEvents,
    CrisisHeroes,
    CrisisFleets,
    ColonyWars,
    CosmicExpansion,
    UnitedCommand,
    UnitedHeroes,
    UnitedAssault
}

public static class CardLocExtensions
{
    /// <summary>
    /// Hand, Deck and Base each have their own reason; any other destination, Discard included,
    /// gives plain Acquire.
    /// </summary>
    public static CardMovedReason GetAcquireReasonFromDest(this CardLoc dest)
    {
        switch (dest)
        {
            case CardLoc.Hand:
                return CardMovedReason.AcquireToHand;
            case CardLoc.Deck:
                return CardMovedReason.AcquireToTopDeck;
            case CardLoc.Base:
                return CardMovedReason.AcquireToBase;
            default:
                return CardMovedReason.Acquire;
        }
    }
}
