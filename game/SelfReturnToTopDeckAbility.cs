using System.Collections.Generic;

/// <summary>
/// The current player puts cards of their choice from hand on top of their deck.
/// </summary>
public class SelfReturnToTopDeckAbility : TargetedCardAbility
{
    public int Value;

    public SelfReturnToTopDeckAbility(int count)
    {
        Value = count;
    }

    public override CardSelection GetSelection(GameContext ctx)
    {
        return FromHand(ctx, Value);
    }

    protected override void ProcessTargets(GameContext ctx, List<GameCard> targets)
    {
        foreach (var gc in targets)
        {
            ctx.game.ToTopDeck(gc);
        }
    }

    public override string GetDescription()
    {
        return "Put " + Value + " Cards on top of your deck";
    }
}
