/// <summary>
/// One action the board may offer for a card.
/// </summary>
public class GameCardAction
{
    public GameCardActionType actionType;
    public string Description;
    public CardAbilityHolder AbilityHolder;
}
