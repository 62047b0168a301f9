/// <summary>
/// One answer of the player: the index of a choice, or a chosen card.
/// </summary>
public class CardAbilityInput
{
    public CardAbilityInput(int selectedIndex)
    {
        SelectedIndex = selectedIndex;
    }

    public CardAbilityInput(GameCard target)
    {
        Target = target;
    }

    public int SelectedIndex { get; private set; }

    public GameCard Target { get; private set; }
}
