using System.Collections.Generic;
using System.Linq;

public static class AttackCardLogic
{
    /// <summary>
    /// The defender's bases that this much combat can destroy; while any outpost stands, only
    /// outposts. playerAttackable: the defender has no outpost, there is combat, and the level
    /// allows attacking the player.
    /// </summary>
    public static IEnumerable<GameCard> GetAttackables(GameState game, GamePlayer defender, int combat, out bool playerAttackable)
    {
        var bases = defender.mPermanents.Where(c => c.def.IsBase).ToList();
        var outposts = bases.Where(c => c.def.outpost || game.Campaign.BaseIsOutpost(c)).ToList();
        playerAttackable = outposts.Count == 0 && combat > 0 && game.Campaign.IsPlayerAttackable();
        return (outposts.Count > 0 ? outposts : bases).Where(c => c.def.health <= combat);
    }
}
