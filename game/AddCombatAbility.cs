/// <summary>
/// Card effect that adds Value to the current player's combat through SetCombat, adds it to the
/// turn's combat-gained total and passes it to each combat-gained callback. The callbacks are
/// copied to an array first, so one may add or remove callbacks without breaking the loop; a
/// callback added meanwhile is not called this time.
/// </summary>
public class AddCombatAbility : CardAbility {
    /// <summary>
    /// Set by CardDefs.ParseAbility from the card XML attribute named Value.
    /// </summary>
    [Qualenia.Xml.FromXml]
    public int Value;

    public AddCombatAbility() {
    }

    public AddCombatAbility(int v) {
        Value = v;
    }

    public override void Process(GameContext ctx,
                                 CardAbilityInput[] inputs) {
        GameState game = ctx.game;
        game.SetCombat(game.CurrentPlayer,
                       game.CurrentPlayer.combat + Value,
                       ctx);
        game.Tracker.CombatGainedInThisTurn += Value;
        foreach (var a in game.CombatGainedActions.ToArray()) a(Value);
    }

    public override string GetDescription() {
        return "Add " + Value + " Combat";
    }
}
