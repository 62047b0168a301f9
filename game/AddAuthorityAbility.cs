/// <summary>
/// Raises the current player's authority by Value, records the gain with the tracker both for this
/// card and for the turn's total, then hands the amount to each authority-gain callback.
/// </summary>
public class AddAuthorityAbility : CardAbility {
    [Qualenia.Xml.FromXml]
    public int Value;

    public AddAuthorityAbility() {
    }

    public AddAuthorityAbility(int v) {
        Value = v;
    }

    public override void Process(GameContext ctx,
                                 CardAbilityInput[] inputs) {
        GameState game = ctx.game;
        game.SetAuthority(game.CurrentPlayer,
                          game.CurrentPlayer.authority + Value,
                          ctx);
        ctx.game.Tracker.TrackAuthFromBase(ctx.card, Value);
        ctx.game.Tracker.AuthorityGainedInThisTurn += Value;
        // Loops over an array snapshot, so callbacks may change the list without disturbing this
        // loop.
        foreach (var a in game.AuthGainedActions.ToArray()) a(Value);
    }

    public override string GetDescription() {
        return "Add " + Value + " Authority";
    }
}
