/*
 * Checks match setup from H.Game: hand sizes, starting decks, the explorer and trade rows, and
 * that the same arguments give the same deal. It also checks which expansion options deal gambits
 * and missions, and that SelectedExpansions survives a round trip through its string form.
 */
using System.Linq;
using Xunit;

public class MatchTests
{
    [Fact]
    public void StartGameDealsAStandardMatch()
    {
        var g = H.Game();
        // The first player starts with 3 cards and the second with 5.
        Assert.Equal(new[] { 3, 5 }, g.players.Select(p => p.hand.Count));
        foreach (var p in g.players)
        {
            var cards = p.hand.Concat(p.deck).ToList();
            Assert.Equal(8, cards.Count(c => c.def.name == "Scout"));
            Assert.Equal(2, cards.Count(c => c.def.name == "Viper"));
        }
        Assert.Equal(new[] { "Explorer", "Explorer" }, H.Names(g.ExplorerRow));
        Assert.Equal(5, g.CenterRowCardList.Count);
        // The test expects a 26-card trade deck, less the five cards dealt to the center row.
        Assert.Equal(26 - 5, g.mainDeck.Count);
        Assert.Same(g.players[0], g.currentPlayer);
        Assert.Empty(g.players[0].mPermanents);
        // A second game with the same arguments must deal identical rows and hands.
        Assert.Equal(H.Names(g.CenterRowCardList), H.Names(H.Game().CenterRowCardList));
        Assert.Equal(H.Names(g.players[1].hand), H.Names(H.Game().players[1].hand));
    }

    [Fact]
    public void GambitsAndMissionsAreDealtWhenChosen()
    {
        var g = H.Game("GambitCardsOnly", "CosmicGambitsOnly", "UnitedMissions");
        foreach (var p in g.players)
        {
            Assert.Equal(new[] { StarRealmsExpansion.GambitCardsOnly, StarRealmsExpansion.CosmicGambitsOnly }, p.mPermanents.Select(c => c.def.expansion));
            Assert.Equal(3, p.mMissions.Count);
        }
        var one = H.Game("GambitCardsOnly");
        Assert.All(one.players, p => Assert.Equal(2, p.mPermanents.Count(c => c.def.IsGambit)));
        Assert.Empty(one.players[0].mMissions);
    }

    [Fact]
    public void ExpansionsRoundTripAndFillTheTradeDeck()
    {
        var exp = new SelectedExpansions { CrisisHeroes = true, CrisisEvents = true };
        // The ';' split undoes ToString's joining. Core is still present even though the object
        // was built with only the two Crisis flags.
        var copy = new SelectedExpansions(exp.ToString().Split(';'));
        Assert.True(copy.HasExpansion(StarRealmsExpansion.Core) && copy.CrisisHeroes && copy.CrisisEvents && !copy.ColonyWars);
        var g = H.Game("CrisisHeroes");
        Assert.Contains("Fleet Admiral", H.Names(g.mainDeck.Concat(g.CenterRowCardList)));
    }
}
