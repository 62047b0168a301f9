/*
 * Shared helpers: Game starts a two-player match against an Easy AI with the chosen expansions,
 * Give creates a named card straight into a zone, and Names maps cards to their names for
 * comparison. The assembly's tests run one at a time because they share a level file, player prefs
 * and the active scene.
 */
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class H
{
    public static GameState Game(params string[] exps)
    {
        var g = new GameState();
        var players = new[] { new InitGamePlayerInfo("Player", null, null), new InitGamePlayerInfo("AI", null, "Easy") };
        // The fixed 7 makes repeated calls deal the same cards, which MatchTests relies on.
        g.StartGame(GameMode.SinglePlayer, players, new SelectedExpansions(exps), 7);
        g.StartGameEvents();
        return g;
    }

    public static GameCard Give(GameState g, string name, CardLoc loc = CardLoc.Hand, GamePlayer pl = null)
    {
        // With no player given, the card goes to the current player.
        pl = pl ?? g.currentPlayer;
        return g.CreateCard(pl, -1, pl.GetCards(loc), name, loc);
    }

    public static string[] Names(System.Collections.Generic.IEnumerable<GameCard> cards)
    {
        return cards.Select(c => c.def.name).ToArray();
    }
}
