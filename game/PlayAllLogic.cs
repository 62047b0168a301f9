using System.Collections.Generic;
using System.Linq;

public class PlayAllResult
{
    public string error;
    public IEnumerable<GameCard> cards;
}

public static class PlayAllLogic
{
    /// <summary>
    /// The hand cards that play without the player's input; an error while effects are pending.
    /// </summary>
    public static PlayAllResult GetPlayAllCards(GameState game)
    {
        var pl = game.currentPlayer;
        if (pl.abilityEffects.Count > 0)
        {
            return new PlayAllResult { error = "Resolve the pending effects first" };
        }
        var cards = pl.hand.Where(c => c.PlayAbilityHolder == null || c.PlayAbilityHolder.effect.IsAuto()).ToList();
        return new PlayAllResult { cards = cards };
    }
}
