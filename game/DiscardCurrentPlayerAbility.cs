/// <summary>
/// Counterpart of the opponent discard ability that targets the current player instead, passing
/// Value to DiscardAtStart and ignoring inputs.
/// </summary>
public class DiscardCurrentPlayerAbility : CardAbility {
    /// <summary>
    /// Number of cards the current player discards.
    /// </summary>
    [Qualenia.Xml.FromXml(IsRequired=true)]
    public int Value;

    public DiscardCurrentPlayerAbility()
    {
    }

    public DiscardCurrentPlayerAbility(int v) {
        Value = v;
    }

    public int value { get { return Value; } }

    public override void Process(GameContext ctx, CardAbilityInput[] inputs) {
        GameState game = ctx.game;
        // Reads the lower-case currentPlayer member, unlike the CurrentPlayer used by the
        // authority ability.
        game.DiscardAtStart(game.currentPlayer, Value, ctx);
    }

    public override string GetDescription() {
        return "Discard " + Value + " Cards";
    }
}
