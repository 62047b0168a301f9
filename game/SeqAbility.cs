/*
 * Runs its steps in order, giving every step the same inputs; the description joins the steps'
 * descriptions with commas.
 */
using System.Linq;

/// <summary>
/// Steps that run in order.
/// </summary>
public class SeqAbility : CardAbility
{
    public CardAbility[] Abilities;

    public SeqAbility()
    {
    }

    public SeqAbility(CardAbility[] abilities)
    {
        Abilities = abilities;
    }

    public override void Process(GameContext ctx, CardAbilityInput[] inputs)
    {
        foreach (var ab in Abilities)
        {
            ab.Process(ctx, inputs);
        }
    }

    public override string GetDescription()
    {
        return string.Join(", ", Abilities.Select(a => a.GetDescription()));
    }

    public override bool IsAuto()
    {
        // Automatic only when every step is; an empty sequence counts as automatic and does
        // nothing.
        return Abilities.All(a => a.IsAuto());
    }
}
