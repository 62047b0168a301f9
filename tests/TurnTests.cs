/*
 * Tests for a turn's core rules: buying cards from the trade and explorer rows, routing bought
 * cards by queued acquire effects, attacking bases and players, scrapping and refilling the center
 * row, ending a turn and conceding. Each test builds a fresh game with H.Game, sometimes with a
 * named set, places cards with H.Give, sets trade, combat or authority by hand, and then checks
 * the resulting zones, counters, tracker values and queued view actions.
 */
using System;
using System.Linq;
using Xunit;

public class TurnTests
{
    [Fact]
    public void AcquireBuysForSaleCardsAndRefillsTheRow()
    {
        var g = H.Game();
        var me = g.currentPlayer;
        var card = g.centerRow[2];
        // One below the cost gives no card actions, and buying anyway throws.
        me.trade = card.def.cost - 1;
        Assert.Empty(g.GetCardActions(card));
        Assert.Throws<InvalidOperationException>(() => g.AcquireCard(card));
        // One above the cost leaves exactly 1 trade after the purchase, and slot 2 is refilled
        // from the end of the main deck.
        me.trade = card.def.cost + 1;
        var next = g.mainDeck.Last();
        g.AcquireCard(card);
        Assert.Equal(1, me.trade);
        Assert.Contains(card, me.discard);
        Assert.Same(me, card.owner);
        Assert.Same(next, g.centerRow[2]);
        me.trade = 2;
        var ex = g.ExplorerRow[0];
        g.AcquireCard(ex);
        // After one explorer is bought the row holds two cards, and the bought one is not among
        // them.
        Assert.Equal(2, g.ExplorerRow.Count);
        Assert.DoesNotContain(ex, g.ExplorerRow);
    }

    [Fact]
    public void AcquireEffectsRouteTheCardOrOfferAChoice()
    {
        var g = H.Game();
        var me = g.currentPlayer;
        me.trade = 10;
        var anyShip = new AcquireFilter { cardType = CardType.Ship };
        // Two identical effects are queued, but one purchase uses only one of them, so a single
        // effect is left afterwards.
        g.AddAcquireEffect(new AcquireEffect(anyShip, CardLoc.Hand));
        g.AddAcquireEffect(new AcquireEffect(anyShip, CardLoc.Hand));
        g.AcquireCard(g.ExplorerRow[0]);
        Assert.Equal("Explorer", me.hand.Last().def.name);
        Assert.Single(g.acquireEffects);
        // Now a Hand effect and a Deck effect both match. The card waits in the discard pile and
        // the game asks for a choice.
        g.AddAcquireEffect(new AcquireEffect(anyShip, CardLoc.Deck));
        var ex = g.ExplorerRow[0];
        g.AcquireCard(ex);
        Assert.Contains(ex, me.discard);
        Assert.Equal(GameInputState.PlayerResolveEffect, g.OnInput());
        CardAbility choice = null;
        g.TopEffectSafe.MatchAction(e => choice = e.Effect);
        // Input 1 picks the deck route: the card goes on top of the deck, and the unused Hand
        // effect stays queued.
        g.ResolveEffect(CardAbilityInputMap.Empty.AddInput(choice, new CardAbilityInput(1)));
        Assert.Same(ex, me.deck.Last());
        Assert.Equal(CardLoc.Hand, g.acquireEffects.Single().Destination);
    }

    [Fact]
    public void HeroesGoToBasesAndPlayAtOnce()
    {
        var g = H.Game("CrisisHeroes");
        var me = g.currentPlayer;
        var hero = H.Give(g, "Fleet Admiral", CardLoc.Null, null);
        // The owner is cleared and the location set to the center row so the hero can be bought
        // like a row card.
        hero.owner = null;
        hero.loc = CardLoc.CenterRow;
        me.trade = 3;
        g.AcquireCard(hero);
        Assert.Contains(hero, me.mPermanents);
        // Buying the hero puts it among the permanents and plays it at once, so its 2 combat
        // applies right away and one card action is left on it.
        Assert.Equal(2, me.combat);
        Assert.Single(g.GetCardActions(hero));
    }

    [Fact]
    public void OutpostsFallFirstAndAuthorityDecidesTheGame()
    {
        var g = H.Game();
        var me = g.currentPlayer;
        var opp = g.NextPlayer;
        var nest = H.Give(g, "Blob Nest", CardLoc.Base, opp);
        var outpost = H.Give(g, "Trade Outpost", CardLoc.Base, opp);
        me.combat = 9;
        // With an outpost in play, only the outpost can be attacked. The player and the other base
        // are blocked until it falls.
        Assert.Equal(new[] { outpost }, g.GetAttackableCards(opp, me.combat));
        Assert.False(g.IsPlayerAttackable(opp));
        Assert.Throws<InvalidOperationException>(() => g.AttackCard(nest));
        g.AttackCard(outpost);
        Assert.Contains(outpost, opp.discard);
        // 9 combat minus 5 left means the outpost took 4. The nest then takes the remaining 5,
        // leaving 0.
        Assert.Equal(5, me.combat);
        Assert.Equal(GameCardActionType.Attack, g.GetCardActions(nest).Single().actionType);
        g.AttackCard(nest);
        Assert.Equal(0, me.combat);
        Assert.Equal(2, g.Tracker.BasesDestroyedInThisTurn);
        me.combat = 50;
        // A null target attacks the opponent directly. All 50 combat is recorded as the last hit
        // even though authority stops at 0.
        g.AttackCard(null);
        Assert.Equal(0, opp.authority);
        Assert.Same(me, g.Winner);
        Assert.True(g.IsEnded);
        Assert.Equal(GameInputState.GameEnded, g.OnInput());
        Assert.Equal(50, g.Tracker.LastHitDamage);
    }

    [Fact]
    public void ScrapsLeaveTheGameAndRefillTheRowOnce()
    {
        var g = H.Game("CrisisEvents");
        // The starting row holds no event cards.
        Assert.DoesNotContain(g.CenterRowCardList, c => c.def.cardType == CardType.SrEvent);
        var row = g.CenterRowCardList.Take(2).ToList();
        var deck = g.mainDeck.Count;
        // Scrapped row cards leave the game with location Null, and the row is refilled to five
        // cards.
        g.ScrapCards(row);
        Assert.All(row, c => Assert.Equal(CardLoc.Null, c.loc));
        Assert.Equal(5, g.CenterRowCardList.Count);
        Assert.Equal(2, g.Tracker.CardsScrappedInThisTurn["any"]);
        var me = g.currentPlayer;
        var evt = H.Give(g, "Relief Convoy", CardLoc.Null);
        evt.loc = CardLoc.MainDeck;
        // The event is appended to the end of the deck, which is where refills draw from.
        g.mainDeck.Add(evt);
        var auth = me.authority;
        g.ScrapCard(g.centerRow[0]);
        Assert.Equal(auth + 3, me.authority);
        Assert.DoesNotContain(evt, g.CenterRowCardList);
        // Deck count: two refills give -2, the added event +1, then the event and its replacement
        // -2, so -3 in total. The event resolves for +3 authority instead of staying in the row.
        Assert.Equal(deck - 3, g.mainDeck.Count);
        var row2 = g.centerRow.ToArray();
        g.mainDeck.Clear();
        g.centerRow[2] = null;
        // With an empty deck, rotating drops slot 0 and shifts the rest left. The hole that was at
        // slot 2 moves to slot 1, and the last slot stays null.
        g.RotateCenterRow(me);
        Assert.Equal(new[] { row2[1], null, row2[3], row2[4], null }, g.centerRow);
    }

    [Fact]
    public void EndTurnDiscardsDrawsAndPassesTheTurn()
    {
        var g = H.Game();
        var me = g.currentPlayer;
        var opp = g.NextPlayer;
        var outpost = H.Give(g, "Trade Outpost", CardLoc.Base);
        g.PlayAll();
        g.PlayCard2(H.Give(g, "Cargo Skiff"), CardAbilityInputMap.Empty);
        // The played cards add 5 authority this turn, which is also the turn's maximum checked
        // after EndTurn.
        Assert.Equal(55, me.authority);
        // This queues a discard effect for the opponent, which shows up once their turn starts.
        g.DiscardAtStart(opp, 1, null);
        // Pending view actions are drained now so the later retrieval sees only what EndTurn
        // produced.
        g.RetrieveViewActions();
        g.EndTurn();
        Assert.Equal(5, me.hand.Count);
        Assert.Empty(me.played);
        // EndTurn clears played cards, trade and combat, draws a five-card hand and resets the
        // per-turn authority gain but keeps the maximum.
        Assert.Equal(0, me.trade + me.combat);
        Assert.Equal(0, g.Tracker.AuthorityGainedInThisTurn);
        Assert.Equal(5, g.Tracker.MaxAuthorityGainedInOneTurn);
        Assert.Equal(2, g.Tracker.Turn);
        Assert.Same(opp, g.currentPlayer);
        Assert.Single(opp.abilityEffects);
        var actions = g.RetrieveViewActions();
        Assert.Contains(actions, a => a.Name == "PlayerTurnChanged" && a.Args[0] == opp);
        Assert.Contains(actions, a => a.Name == "CardsMoved" && (CardMovedReason)a.Args[1] == CardMovedReason.Draw);
        // Retrieving view actions empties the queue, so a second call returns nothing.
        Assert.Empty(g.RetrieveViewActions());
        g.AutoResolveEffects();
        g.EndTurn();
        // When the turn returns, authority rises by one and the outpost's first ability is marked
        // used.
        Assert.Equal(56, me.authority);
        Assert.True(outpost.Abilities[0].IsUsed);
    }

    [Fact]
    public void ConcedeEndsTheGame()
    {
        var g = H.Game();
        g.Concede(g.currentPlayer);
        // The player who concedes loses, and the game reports an authority win for the other
        // player.
        Assert.Same(g.players[1], g.Winner);
        Assert.Contains(g.RetrieveViewActions(), a => a.Name == "EndGame" && (EndGameReason)a.Args[1] == EndGameReason.AuthorityWin);
    }
}
