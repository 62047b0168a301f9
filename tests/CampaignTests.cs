/*
 * Tests single-player campaign levels by writing a level XML into the build's Resources/levels
 * folder, loading it through StartSinglePlayerLevel and then checking the level's setting class,
 * players, decks and Lua hooks as play goes on. Start must run before any game call, because the
 * level is read from that file when it is loaded. Every fact writes the same testlevel.xml, so
 * these facts depend on the assembly running its tests one at a time. The last fact skips the file
 * and goes through the chapter scenes to reach a campaign game board.
 */
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// The level's setting attribute names this class, and the first fact casts g.Campaign to it. The
/// flag records that OnGameCreated was called on that instance.
/// </summary>
public class TestSetting : CampaignSetter
{
    public bool created;

    public override void OnGameCreated(GameState game)
    {
        created = true;
    }
}

public class CampaignTests
{
    /// <summary>
    /// Both decks have shuffle='false' so that their order can be predicted: with draw='4', Hero's
    /// hand is Viper and then three Scouts. Each Lua snippet sets an observable value, such as
    /// combat, name, StartChapter or avatar, so the facts can see when its hook ran.
    /// </summary>
    const string Level = @"<level setting='TestSetting' startplayer='ai'>
  <tradedeck shuffle='false'><card name='Cargo Skiff' qty='6'/><card name='Blob Nest' qty='2'/></tradedeck>
  <player name='Hero' draw='4' authority='40' altMissionReward='Rally Point'>
    <deck shuffle='false'><card name='Viper' qty='1'/><card name='Scout' qty='5'/></deck>
    <missions><card name='Arms Race' qty='1'/><card name='Trade Route' qty='1'/><card name='Diplomacy' qty='1'/></missions>
  </player>
  <player name='Foe' ai='Easy'><bases><card name='Blob Nest' qty='1'/></bases></player>
  <luaStartGame>game:AddTradeGainedHook(function(t) game.CurrentPlayer.combat = game.CurrentPlayer.combat + t end)
    game:AddAllyAbilityHook(function(f) game.CurrentPlayer.name = f end)
    game:AddCombatGainedHook(function(c) game.StartChapter = 'combat' .. c end)
    game:AddEndTurnHook(function() game.CurrentPlayer.avatar = 'ended' end)</luaStartGame>
  <luaStartTurn>game.CurrentPlayer.authority = game.CurrentPlayer.authority + 1</luaStartTurn>
  <luaPlayCard>if card.def.name == 'Viper' then game.CurrentPlayer.trade = 7 end</luaPlayCard>
  <luaIsPreventAllyAbility>return faction.mFaction == 'Blob'</luaIsPreventAllyAbility>
  <luaBaseIsOutpost>return true</luaBaseIsOutpost>
  <luaAcquireDiscount>return 1.9</luaAcquireDiscount>
  <luaIsAcquireToTopDeck>return card.def.name == 'Blob Nest'</luaIsAcquireToTopDeck>
  <luaIsAcquireToHand>return card.def.name == 'Explorer' and not game.Campaign.AcquireToHandUsedThisTurn</luaIsAcquireToHand>
</level>";

    /// <summary>
    /// The load path "levels/testlevel" has no extension and is relative to Resources, which
    /// matches where the file is written. StartGameEvents is called after loading, as H.Game also
    /// does.
    /// </summary>
    static GameState Start(string xml)
    {
        File.WriteAllText(Path.Combine(System.AppContext.BaseDirectory, "Resources", "levels", "testlevel.xml"), xml);
        var g = new GameState();
        g.StartSinglePlayerLevel("levels/testlevel", null, 3, "test");
        g.StartGameEvents();
        return g;
    }

    /// <summary>
    /// Single throws unless the mission offers exactly one action, so the call also checks that the
    /// mission can be completed at that moment.
    /// </summary>
    static void Complete(GameState g, GameCard mission)
    {
        g.PlayCard2(H.Give(g, "Scout"), CardAbilityInputMap.Empty);
        g.UseAbilityHolder(mission, g.GetCardActions(mission).Single().AbilityHolder, CardAbilityInputMap.Empty);
    }

    [Fact]
    public void ALevelSetsUpItsSettingPlayersAndDecks()
    {
        var g = Start(Level);
        Assert.True(((TestSetting)g.Campaign).created);
        Assert.Equal(new[] { "Foe", "Hero" }, g.players.Select(p => p.name));
        // Because of startplayer='ai', Foe takes the first turn and is listed first.
        Assert.Equal("Foe", g.currentPlayer.name);
        var hero = g.players[1];
        Assert.Equal(new[] { "Viper", "Scout", "Scout", "Scout" }, H.Names(hero.hand));
        Assert.Equal(3, g.players[0].hand.Count);
        Assert.Equal(40, hero.authority);
        // Foe has no authority attribute. Its 51 is the standard 50 plus the luaStartTurn
        // increment from its first turn.
        Assert.Equal(51, g.players[0].authority);
        Assert.Equal(Enumerable.Repeat("Cargo Skiff", 5), H.Names(g.CenterRowCardList));
        Assert.Equal(new[] { "Cargo Skiff", "Blob Nest" }, H.Names(g.mainDeck));
        // With no expansions selected, no missions are dealt. With UnitedMissions, each player
        // gets three.
        g.StartMissions(new SelectedExpansions());
        Assert.Empty(g.players[0].mMissions);
        g.StartMissions(new SelectedExpansions(new[] { "UnitedMissions" }));
        Assert.Equal(new[] { 3, 3 }, g.players.Select(p => p.mMissions.Count));
    }

    [Fact]
    public void LevelHooksRunAtTheirPoints()
    {
        var g = Start(Level);
        var foe = g.currentPlayer;
        var hero = g.NextPlayer;
        Assert.Equal(2, foe.combat);
        g.PlayCard2(H.Give(g, "Cargo Skiff"), CardAbilityInputMap.Empty);
        // The trade-gained hook adds the Cargo Skiff's trade to combat, so playing it raises
        // combat as well as trade.
        Assert.Equal(2 + 2 + 1, foe.combat);
        g.PlayCard2(H.Give(g, "Raider Drone"), CardAbilityInputMap.Empty);
        Assert.Equal(5 + 3, foe.combat);
        g.PlayCard2(H.Give(g, "Cargo Skiff"), CardAbilityInputMap.Empty);
        // The second skiff sets off an ally ability, and the ally hook writes the faction it
        // receives into the player's name.
        Assert.Equal("Trade_Federation", foe.name);
        Assert.Equal(0, g.GetAcquireCost(g.centerRow[0]));
        foe.trade = 3;
        // The Blob Nest at the end of the trade deck is moved by hand into center-row slot 0.
        // luaIsAcquireToTopDeck then sends it to the end of Foe's deck rather than to the discard
        // pile.
        var nest = g.mainDeck.Last();
        nest.NullLoc();
        nest.loc = CardLoc.CenterRow;
        g.centerRow[0] = nest;
        g.AcquireCard(nest);
        Assert.Same(nest, foe.deck.Last());
        Assert.Equal("combat3", g.StartChapter);
        foe.trade = 9;
        // luaIsAcquireToHand allows only one Explorer per turn to go to hand, because it checks
        // AcquireToHandUsedThisTurn. The second Explorer goes to the discard pile.
        g.AcquireCard(g.ExplorerRow[0]);
        g.AcquireCard(g.ExplorerRow[0]);
        Assert.Single(foe.hand, c => c.def.name == "Explorer");
        Assert.Equal("Explorer", foe.discard.Last().def.name);
        g.EndTurn();
        Assert.Equal("ended", foe.avatar);
        // Hero's 40 becomes 41 when his turn begins.
        Assert.Equal(41, hero.authority);
        hero.combat = 20;
        // luaBaseIsOutpost returns true, so Foe's Blob Nest base keeps Foe from being attacked
        // even with 20 combat.
        Assert.False(g.IsPlayerAttackable(foe));
        g.PlayCard2(hero.hand[0], CardAbilityInputMap.Empty);
        // hero.hand[0] is the Viper, and luaPlayCard sets trade to 7 for that card.
        Assert.Equal(7, hero.trade);
    }

    [Fact]
    public void MissionsCompleteOncePerTurnAndThreeWin()
    {
        var g = Start(Level);
        g.EndTurn();
        var hero = g.currentPlayer;
        var m = hero.mMissions;
        // Arms Race offers no action before the hero's combat is raised.
        Assert.Empty(g.GetCardActions(m[0]));
        hero.combat = 8;
        Complete(g, m[0]);
        Assert.Equal(44, hero.authority);
        hero.trade = 8;
        // One mission is already done this turn, so m[1] stays unavailable despite 8 trade and
        // another Scout played.
        g.PlayCard2(H.Give(g, "Scout"), CardAbilityInputMap.Empty);
        Assert.Empty(g.GetCardActions(m[1]));
        // Two EndTurn calls pass through Foe's turn and return control to Hero.
        g.EndTurn();
        g.EndTurn();
        hero.trade = 8;
        Complete(g, m[1]);
        Assert.Equal(4, ((AddAuthorityAbility)m[2].Abilities[0].effect).Value);
        g.EndTurn();
        g.EndTurn();
        // The third completion wins the game, and its reward is still applied: 60 becomes 64.
        hero.authority = 60;
        Complete(g, m[2]);
        Assert.Same(hero, g.Winner);
        Assert.Equal(64, hero.authority);
    }

    [Fact]
    public void DealtMissionsCanComplete()
    {
        var g = H.Game("UnitedMissions");
        var me = g.currentPlayer;
        // These plays create conditions that every dealt mission can meet: a base, three Blob
        // ships, 8 trade and combat, and 60 authority.
        g.PlayCard2(H.Give(g, "Blob Nest"), CardAbilityInputMap.Empty);
        g.PlayAll2(new[] { H.Give(g, "Raider Drone"), H.Give(g, "Raider Drone") });
        me.trade = me.combat = 8;
        me.authority = 60;
        g.PlayCard2(H.Give(g, "Raider Drone"), CardAbilityInputMap.Empty);
        Assert.All(me.mMissions, m => Assert.Single(g.GetCardActions(m)));
    }

    [Fact]
    public void ChapterOneStartsFromItsIntroScreen()
    {
        // The fact moves through the chapter select, intro and Gameboard scenes in order. Awake is
        // sent by hand so that AppUi builds its game here.
        var screen = new UnityEngine.GameObject().AddComponent<SelectChapterScreen>();
        screen.LoadChapter("chapterone");
        Assert.Equal("MissionIntroScreen", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        new UnityEngine.GameObject().AddComponent<MissionIntroScreen2>().StartGame();
        Assert.Equal("Gameboard", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        var board = new UnityEngine.GameObject().AddComponent<AppUi>();
        board.gameObject.SendMessage("Awake");
        var g = board.mGame;
        Assert.IsType<CampaignEventHandler>(board.mEventHandler);
        Assert.Equal("levels/chapterone", g.LevelStr);
        Assert.Equal(new[] { "Player", "Raider Captain" }, g.players.Select(p => p.name));
        Assert.Equal(3, g.players[0].mMissions.Count);
        Assert.Equal(new[] { "Blob Nest" }, H.Names(g.players[1].mPermanents));
        Assert.Contains(g.RetrieveViewActions(), a => a.Name == "ShowMessage");
    }
}
