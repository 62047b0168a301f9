using System;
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
/// An ability whose input is a set of chosen cards. While there are fewer valid cards than it
/// needs, all of them will do.
/// </summary>
public abstract class TargetedCardAbility : CardAbility
{
    public abstract CardSelection GetSelection(GameContext ctx);

    protected abstract void ProcessTargets(GameContext ctx, List<GameCard> targets);

    public override void Process(GameContext ctx, CardAbilityInput[] inputs)
    {
        var sel = GetSelection(ctx);
        var targets = inputs.Select(i => i.Target).Distinct().ToList();
        if (targets.Any(t => !sel.ValidTargets.Contains(t)) || targets.Count > sel.MaxCount
            || targets.Count < Math.Min(sel.MinCount, sel.ValidTargets.Count))
        {
            throw new InvalidOperationException("Invalid targets for " + GetDescription());
        }
        ProcessTargets(ctx, targets);
    }

    public override bool IsAuto()
    {
        return false;
    }
}
