using System.Collections.Generic;
using System.Linq;

public static class AllyLogic
{
    /// <summary>
    /// For each card, its ally abilities not yet triggered this turn whose ally is there: another
    /// of the cards has the faction, or the faction is a global ally. The level may prevent a
    /// faction's ally abilities.
    /// </summary>
    public static IEnumerable<IEnumerable<CardAbilityHolder>> FindAllyTriggers(List<GameCard> cards, HashSet<StarRealmsFaction> globalAllies, GameState game)
    {
        return cards.Select(c => c.Abilities.Where(h => h.trigger == CardAbilityTrigger.Ally && !h.IsAllyTriggered
            && h.allies.Any(f => !game.Campaign.IsPreventAllyAbility(f)
                && (globalAllies.Contains(f) || cards.Any(o => o != c && o.HasFaction(f))))).ToList());
    }
}
