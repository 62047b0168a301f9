/// <summary>
/// A pending effect in a player's queue and the card it came from (null when the game queued it).
/// </summary>
public class AbilityEffect
{
    public AbilityEffect(CardAbility effect, GameCard source)
    {
        Effect = effect;
        Source = source;
    }

    public CardAbility Effect { get; private set; }

    public GameCard Source { get; private set; }
}
