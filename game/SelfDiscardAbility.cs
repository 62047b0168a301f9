/*
 * Lets the current player choose cards from hand through the selection FromHand builds from Value,
 * then discards each chosen card through GameState.
 */
using System.Collections.Generic;

/// <summary>
/// The current player discards cards of their choice from hand.
/// </summary>
public class SelfDiscardAbility : TargetedCardAbility
{
    public int Value;

    public SelfDiscardAbility(int count)
    {
        Value = count;
    }

    public override CardSelection GetSelection(GameContext ctx)
    {
        return FromHand(ctx, Value);
    }

    protected override void ProcessTargets(GameContext ctx, List<GameCard> targets)
    {
        // Discards in the order the selection gives; an empty list discards nothing.
        foreach (var gc in targets)
        {
            ctx.game.DiscardCard(gc);
        }
    }

    public override string GetDescription()
    {
        return "Discard " + Value + " Cards";
    }
}
