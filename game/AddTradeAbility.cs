/// <summary>
/// Card effect that adds Value to the current player's trade through SetTrade, adds it to the
/// turn's trade-gained total and calls each trade-gained callback with it. The callbacks run from a
/// copied array, so they may change the list while running.
/// </summary>
public class AddTradeAbility : CardAbility {
    /// <summary>
    /// Set by CardDefs.ParseAbility from the XML attribute named Value.
    /// </summary>
    [Qualenia.Xml.FromXml]
    public int Value;

    public AddTradeAbility() {
    }

    public AddTradeAbility(int v) {
        Value = v;
    }

    public override void Process(GameContext ctx,
                                 CardAbilityInput[] inputs) {
        GameState game = ctx.game;
        game.SetTrade(game.CurrentPlayer,
                      game.CurrentPlayer.trade + Value,
                      ctx);
        game.Tracker.TradeGainedInThisTurn += Value;
        foreach (var a in game.TradeGainedActions.ToArray()) a(Value);
    }

    public override string GetDescription() {
        return "Add " + Value + " Trade";
    }
}
