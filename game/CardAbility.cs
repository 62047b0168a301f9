/// <summary>
/// One effect a card can have. Public fields marked [FromXml] are read from cards.xml.
/// </summary>
public abstract class CardAbility
{
    public int AbilityInstanceId { get; set; }

    public AbilityCondition condition = new AbilityCondition(null);

    public abstract void Process(GameContext ctx, CardAbilityInput[] inputs);

    public abstract string GetDescription();

    /// <summary>
    /// True when the ability resolves without the player's input.
    /// </summary>
    public virtual bool IsAuto()
    {
        return true;
    }
}
