/// <summary>
/// Which acquired cards an acquire effect applies to: of a card type, of a faction, or any.
/// </summary>
public struct AcquireFilter
{
    public CardType? cardType;
    public StarRealmsFaction faction;
}

/// <summary>
/// The next acquired card that matches Filter goes to Destination.
/// </summary>
public class AcquireEffect
{
    public AcquireEffect(AcquireFilter filter, CardLoc destination)
    {
        Filter = filter;
        Destination = destination;
    }

    public AcquireFilter Filter { get; private set; }

    public CardLoc Destination { get; private set; }

    public override bool Equals(object obj)
    {
        var o = obj as AcquireEffect;
        return o != null && o.Filter.Equals(Filter) && o.Destination == Destination;
    }

    public override int GetHashCode()
    {
        return Filter.GetHashCode() ^ Destination.GetHashCode();
    }
}

public static class AcquireEffectLogic
{
    public static bool IsApplicable(AcquireFilter filter, GameCard gc)
    {
        return (filter.cardType == null || gc.def.cardType == filter.cardType)
            && (filter.faction == null || gc.HasFaction(filter.faction));
    }

    public static string GetDescription(AcquireEffect e)
    {
        return "Acquire to " + e.Destination;
    }
}
