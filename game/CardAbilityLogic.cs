using System.Collections.Generic;
using System.Linq;

public static class CardAbilityLogic
{
    /// <summary>
    /// The abilities a player may activate on a card in play: scrap and mission abilities, and
    /// ally or action abilities that need the player's input.
    /// </summary>
    public static IEnumerable<CardAbilityHolder> GetAbilityActions(GameState game, GameCard gc)
    {
        return gc.Abilities.Where(h => h.IsUsable(game) && (h.trigger == CardAbilityTrigger.Scrap || h.trigger == CardAbilityTrigger.Mission
            || ((h.trigger == CardAbilityTrigger.Ally || h.trigger == CardAbilityTrigger.Action) && !h.effect.IsAuto())));
    }

    public static bool RequiresInput(CardAbility ab, GameContext ctx)
    {
        if (ab is ChoiceAbility)
        {
            return true;
        }
        if (ab is SeqAbility)
        {
            return ((SeqAbility)ab).Abilities.Any(a => RequiresInput(a, ctx));
        }
        var t = ab as TargetedCardAbility;
        return t != null && t.GetSelection(ctx).ValidTargets.Count > 0;
    }
}
