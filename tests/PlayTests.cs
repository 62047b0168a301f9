/*
 * Exercises card play on H.Game matches: where played ships and bases go, ally triggers, scrap
 * abilities, discard effects waiting in the effect queue, gain hooks and the tracker, copy effects
 * and conditional abilities. Each fact uses H.Give to create exact cards in place instead of
 * drawing them, so the results do not depend on the shuffle.
 */
using System;
using System.Linq;
using Xunit;

public class PlayTests
{
    [Fact]
    public void PlayCardMovesShipsAndBasesAndRunsTheirAbilities()
    {
        var g = H.Game();
        var me = g.currentPlayer;
        var nest = H.Give(g, "Blob Nest");
        g.PlayCard2(nest, CardAbilityInputMap.Empty);
        Assert.Contains(nest, me.mPermanents);
        Assert.Equal(2, me.combat);
        var drone = H.Give(g, "Raider Drone");
        g.PlayCard2(drone, CardAbilityInputMap.Empty);
        Assert.Contains(drone, me.played);
        Assert.Equal(2 + 3 + 1 + 2, me.combat); // ship, the nest's ship-played trigger, the ally
        // The drone has already left the hand, so playing it again throws.
        Assert.Throws<InvalidOperationException>(() => g.PlayCard2(drone, CardAbilityInputMap.Empty));
    }

    [Fact]
    public void PlayAllPlaysTheHandButLeavesChoices()
    {
        var g = H.Game();
        var me = g.currentPlayer;
        var choice = H.Give(g, "Repair Drone");
        // PlayAll leaves the Repair Drone in hand because its play ability needs a choice.
        g.PlayAll();
        Assert.Equal(new[] { "Repair Drone" }, H.Names(me.hand));
        Assert.Equal(3, me.played.Count);
        Assert.Equal(me.played.Count(c => c.def.name == "Scout"), me.trade);
        // Input 1 selects the option that adds 2 combat.
        g.PlayCard2(choice, CardAbilityInputMap.Empty.AddInput(choice.PlayAbilityHolder.effect, new CardAbilityInput(1)));
        Assert.Equal(me.played.Count(c => c.def.name == "Viper") + 2, me.combat);
    }

    [Fact]
    public void AllyFiresOncePerTurnAndForGlobalAllies()
    {
        var g = H.Game();
        var me = g.currentPlayer;
        var a = H.Give(g, "Cargo Skiff");
        g.PlayCard2(a, CardAbilityInputMap.Empty);
        // A lone skiff has no ally, so authority stays at the starting 50.
        Assert.Equal(50, me.authority);
        g.PlayCard2(H.Give(g, "Cargo Skiff"), CardAbilityInputMap.Empty);
        g.PlayCard2(H.Give(g, "Cargo Skiff"), CardAbilityInputMap.Empty);
        // The second skiff fires the ally ability for itself and for the first skiff. The third
        // fires only its own, giving 3 abilities × 4 = 12 and a total of 62.
        Assert.Equal(62, me.authority);
        Assert.Equal(3, g.Tracker.AllyAbilitiesInThisTurn);
        var hooked = 0;
        g.AllyActions.Add(f => hooked++);
        // A global Blob ally lets a single Raider Drone fire its ally ability: 3 + 2 = 5 combat,
        // and the hook is called once.
        g.AddGlobalAlly(StarRealmsFaction.Blob);
        g.PlayCard2(H.Give(g, "Raider Drone"), CardAbilityInputMap.Empty);
        Assert.Equal(5, me.combat);
        Assert.Equal(1, hooked);
    }

    [Fact]
    public void ScrapAbilitiesScrapFirstOrReplaceAfter()
    {
        var g = H.Game();
        var me = g.currentPlayer;
        var ex = H.Give(g, "Explorer", CardLoc.Played);
        var scrap = g.GetCardActions(ex).Single();
        g.UseAbilityHolder(ex, scrap.AbilityHolder, CardAbilityInputMap.Empty);
        // Scrapping the Explorer takes it out of every zone and gives 2 combat.
        Assert.Equal(CardLoc.Null, ex.loc);
        Assert.DoesNotContain(ex, me.played);
        Assert.Equal(2, me.combat);
        var barge = H.Give(g, "Salvage Barge", CardLoc.Played);
        g.UseAbilityHolder(barge, barge.Abilities.Single(h => h.trigger == CardAbilityTrigger.Scrap), CardAbilityInputMap.Empty);
        Assert.Equal(3, me.trade);
        // The Salvage Barge's scrap gives 3 trade and puts a Scout into play, and the barge can
        // still be found by name.
        Assert.Equal("Scout", me.played.Last().def.name);
        Assert.Same(barge, g.FindNamedCard("Salvage Barge"));
    }

    [Fact]
    public void DiscardEffectsWaitInTheQueue()
    {
        var g = H.Game();
        var me = g.currentPlayer;
        var opp = g.NextPlayer;
        var cutter = H.Give(g, "Patrol Cutter");
        g.PlayAll2(new[] { cutter, H.Give(g, "Patrol Cutter") });
        // Two Patrol Cutters set up two discards for the opponent's next turn.
        Assert.Equal(2, opp.discardAtStart);
        var cruiser = H.Give(g, "Heavy Cruiser", CardLoc.Played);
        var hand = me.hand.ToList();
        g.UseAbilityHolder(cruiser, cruiser.Abilities.Single(h => h.trigger == CardAbilityTrigger.Scrap), CardAbilityInputMap.Empty);
        Assert.Equal(GameInputState.PlayerResolveEffect, g.OnInput());
        var eff = g.TopEffectSafe;
        CardAbility top = null;
        eff.MatchAction(e => top = e.Effect);
        Assert.IsType<SelfDiscardAbility>(top);
        // Of the three inputs, only hand[0] is discarded. The played cutter and the extra hand[1]
        // stay where they were.
        g.ResolveEffect(CardAbilityInputMap.Empty.AddInput(top, new CardAbilityInput(cutter), new CardAbilityInput(hand[0]), new CardAbilityInput(hand[1])));
        Assert.Contains(cutter, me.played);
        Assert.Contains(hand[1], me.hand);
        Assert.Contains(hand[0], me.discard);
        Assert.Equal(GameInputState.PlayerInput, g.OnInput());

        // Ending the turn leaves the opponent's five cards untouched until the AI's effects are
        // resolved, which discards two.
        g.EndTurn();
        Assert.Equal(5, opp.hand.Count);
        Assert.Equal(GameInputState.AiInput, g.OnInput());
        g.AutoResolveEffects();
        Assert.Equal(3, opp.hand.Count);
        Assert.Equal(2, opp.discard.Count);
    }

    [Fact]
    public void TargetedDiscardWithTooFewCardsTakesThemAll()
    {
        var g = H.Game();
        var me = g.currentPlayer;
        g.PlayAll();
        var last = H.Give(g, "Scout");
        // Two discards are asked for, but only one card is in hand, so that card is taken and the
        // queue empties.
        g.DiscardAtStart(me, 2, null);
        g.ProcessAfterAction();
        g.AutoResolveTargetedEffect();
        Assert.Empty(me.hand);
        Assert.Contains(last, me.discard);
        Assert.Empty(me.abilityEffects);
    }

    [Fact]
    public void GainHooksRunWithTheAmount()
    {
        var g = H.Game();
        var seen = new System.Collections.Generic.List<string>();
        g.TradeGainedActions.Add(v => seen.Add("trade" + v));
        g.CombatGainedActions.Add(v => seen.Add("combat" + v));
        g.AuthGainedActions.Add(v => seen.Add("auth" + v));
        var skiffs = new[] { H.Give(g, "Cargo Skiff"), H.Give(g, "Cargo Skiff") };
        g.PlayCard2(skiffs[0], CardAbilityInputMap.Empty);
        g.PlayCard2(H.Give(g, "Viper"), CardAbilityInputMap.Empty);
        g.PlayCard2(skiffs[1], CardAbilityInputMap.Empty);
        // The first skiff adds trade only. The second adds trade and fires both skiffs' allies,
        // which gives two "auth4" entries and 8 authority credited to Cargo Skiff.
        Assert.Equal(new[] { "trade2", "combat1", "trade2", "auth4", "auth4" }, seen);
        Assert.Equal(4, g.Tracker.TradeGainedInThisTurn);
        Assert.Equal(8, g.Tracker.AuthFromCards["Cargo Skiff"]);
    }

    [Fact]
    public void StealthShipCopiesAShipInPlayUntilDiscarded()
    {
        var g = H.Game();
        var me = g.currentPlayer;
        var cruiser = H.Give(g, "Heavy Cruiser");
        g.PlayCard2(cruiser, CardAbilityInputMap.Empty);
        var mimic = H.Give(g, "Mimic Ship");
        // The Mimic Ship needs a target, so play-all leaves it out.
        Assert.DoesNotContain(mimic, PlayAllLogic.GetPlayAllCards(g).cards);
        g.PlayCard2(mimic, CardAbilityInputMap.Empty.AddInput(mimic.PlayAbilityHolder.effect, new CardAbilityInput(cruiser)));
        Assert.Equal("Heavy Cruiser", mimic.def.name);
        Assert.Equal(10, me.combat);
        // Discarding turns the copy back into the Mimic Ship.
        g.DiscardCard(mimic);
        Assert.Equal("Mimic Ship", mimic.def.name);
    }

    [Fact]
    public void AFailedConditionSkipsTheAbility()
    {
        var g = H.Game();
        var me = g.currentPlayer;
        g.PlayCard2(H.Give(g, "Heavy Cruiser"), CardAbilityInputMap.Empty);
        g.PlayCard2(H.Give(g, "Patrol Cutter"), CardAbilityInputMap.Empty);
        Assert.Equal(7, me.combat);
        // Lowering authority to 20 lets a condition pass that failed at the start. After two
        // EndTurn calls, the same pair gives 10 combat instead of 7.
        me.authority = 20;
        g.EndTurn();
        g.EndTurn();
        g.PlayCard2(H.Give(g, "Heavy Cruiser"), CardAbilityInputMap.Empty);
        g.PlayCard2(H.Give(g, "Patrol Cutter"), CardAbilityInputMap.Empty);
        Assert.Equal(10, me.combat);
    }
}
