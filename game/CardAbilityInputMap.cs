using System.Collections.Generic;

/// <summary>
/// The player's answers, by ability. AddInput returns a new map, so Empty is never changed.
/// </summary>
public class CardAbilityInputMap
{
    public static readonly CardAbilityInputMap Empty = new CardAbilityInputMap();

    Dictionary<CardAbility, CardAbilityInput[]> mInputs = new Dictionary<CardAbility, CardAbilityInput[]>();

    public CardAbilityInputMap AddInput(CardAbility ab, params CardAbilityInput[] inputs)
    {
        var map = new CardAbilityInputMap();
        map.mInputs = new Dictionary<CardAbility, CardAbilityInput[]>(mInputs);
        map.mInputs[ab] = inputs;
        return map;
    }

    public CardAbilityInput[] GetInput(CardAbility ab, GameState game)
    {
        CardAbilityInput[] inputs;
        return mInputs.TryGetValue(ab, out inputs) ? inputs : new CardAbilityInput[0];
    }
}
