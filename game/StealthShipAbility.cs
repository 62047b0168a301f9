using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Played before the card's own play ability: the card becomes a copy of another ship its player
/// has in play.
/// </summary>
public class StealthShipAbility : TargetedCardAbility
{
    public override CardSelection GetSelection(GameContext ctx)
    {
        var ships = ctx.game.currentPlayer.played.Where(c => c != ctx.card && c.def.IsShip).ToList();
        return new CardSelection { ValidTargets = ships, MinCount = 1, MaxCount = 1 };
    }

    protected override void ProcessTargets(GameContext ctx, List<GameCard> targets)
    {
        foreach (var copy in targets)
        {
            ctx.game.CopyCard_StealthNeedle(ctx.card, copy, ctx);
        }
    }

    public override string GetDescription()
    {
        return "Copy another ship you have in play";
    }
}
