/// <summary>
/// One option of the choice offered when several acquire effects apply: moves the acquired card to
/// that effect's destination and uses the effect up.
/// </summary>
public class MoveCardAbility : CardAbility
{
    GameCard mCard;
    CardLoc mDest;
    AcquireEffect mEffect;

    public MoveCardAbility(GameCard gc, CardLoc dest, AcquireEffect effect)
    {
        mCard = gc;
        mDest = dest;
        mEffect = effect;
    }

    public override void Process(GameContext ctx, CardAbilityInput[] inputs)
    {
        ctx.game.acquireEffects.Remove(mEffect);
        ctx.game.MoveCard(mCard, mDest, mDest.GetAcquireReasonFromDest());
    }

    public override string GetDescription()
    {
        return AcquireEffectLogic.GetDescription(mEffect);
    }
}
