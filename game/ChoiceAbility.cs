/*
 * Holds alternatives and runs the one the player picked, passing it all the inputs unchanged; the
 * description lists the options joined by "or", e.g. "Add 2 Trade or Add 3 Combat".
 */
using System.Linq;

/// <summary>
/// The player picks one of the choices by its index.
/// </summary>
public class ChoiceAbility : CardAbility
{
    public ChoiceItem[] Choices;

    public ChoiceAbility()
    {
    }

    public ChoiceAbility(ChoiceItem[] choices)
    {
        Choices = choices;
    }

    public override void Process(GameContext ctx, CardAbilityInput[] inputs)
    {
        // The first input must exist and its SelectedIndex lie within Choices, or indexing throws;
        // index 1 of the example above runs the combat option.
        Choices[inputs[0].SelectedIndex].Ability.Process(ctx, inputs);
    }

    public override string GetDescription()
    {
        return string.Join(" or ", Choices.Select(c => c.Description));
    }

    public override bool IsAuto()
    {
        // Always waits for a player's pick.
        return false;
    }
}

public class ChoiceItem
{
    public ChoiceItem(string description, CardAbility ability)
    {
        Description = description;
        Ability = ability;
    }

    public string Description { get; private set; }

    public CardAbility Ability { get; private set; }
}
