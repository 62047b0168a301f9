/// <summary>
/// Card ability that makes the next player discard Value cards by passing it to DiscardAtStart; the
/// inputs argument is not used.
/// </summary>
public class DiscardCardAbility : CardAbility {
    /// <summary>
    /// Number of cards the target player discards.
    /// </summary>
    [Qualenia.Xml.FromXml]
    public int Value;

    public DiscardCardAbility() {
    }

    public DiscardCardAbility(int v) {
        Value = v;
    }

    /// <summary>
    /// Lower-case read-only alias of Value.
    /// </summary>
    public int value { get { return Value; } }

    public override void Process(GameContext ctx, CardAbilityInput[] inputs) {
        GameState game = ctx.game;
        game.DiscardAtStart(game.NextPlayer, Value, ctx);
    }

    public override string GetDescription() {
        return "Opponent Discards " + Value + " Cards";
    }
}
