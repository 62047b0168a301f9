using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The cards an ability may target, and how many of them it needs.
/// </summary>
public class CardSelection
{
    public List<GameCard> ValidTargets;
    public int MinCount;
    public int MaxCount;
}

/// <summary>
/// An ability whose input is a set of chosen cards.
/// </summary>
public abstract class TargetedCardAbility : CardAbility
{
    public abstract CardSelection GetSelection(GameContext ctx);

    protected static CardSelection FromHand(GameContext ctx, int count)
    {
        return new CardSelection { ValidTargets = new List<GameCard>(ctx.game.currentPlayer.hand), MinCount = count, MaxCount = count };
    }

    protected abstract void ProcessTargets(GameContext ctx, List<GameCard> targets);

    /// <summary>
    /// Cards that are not valid targets are passed over, and no more than MaxCount are taken.
    /// </summary>
    public override void Process(GameContext ctx, CardAbilityInput[] inputs)
    {
        var sel = GetSelection(ctx);
        var targets = inputs.Select(i => i.Target).Where(sel.ValidTargets.Contains).Distinct().Take(sel.MaxCount).ToList();
        ProcessTargets(ctx, targets);
    }

    public override bool IsAuto()
    {
        return false;
    }
}
