/// <summary>
/// One ability slot of a card: when it fires, what it does, and whether it has been used this
/// turn. A mission's slot also carries the Lua condition that lets it be completed.
/// </summary>
public class CardAbilityHolder
{
    public CardAbilityTrigger trigger;
    public CardAbility effect;
    /// <summary>For a scrap ability, the card that takes this card's place afterwards.</summary>
    public string replace;
    public StarRealmsFaction[] allies = new StarRealmsFaction[0];
    public string lua;

    bool mUsed;
    bool mAllyTriggered;
    bool mLuaMet;
    MoonSharp.Interpreter.Script mScript;

    public bool IsUsed
    {
        get { return mUsed; }
    }

    public bool IsAllyTriggered
    {
        get { return mAllyTriggered; }
    }

    public CardAbilityHolder Copy()
    {
        return (CardAbilityHolder)MemberwiseClone();
    }

    /// <summary>
    /// An ally ability needs its ally first, a mission its condition and no other mission done this
    /// turn.
    /// </summary>
    public bool IsUsable(GameState game)
    {
        if (mUsed)
        {
            return false;
        }
        if (trigger == CardAbilityTrigger.Ally)
        {
            return mAllyTriggered;
        }
        if (trigger == CardAbilityTrigger.Mission)
        {
            return mLuaMet && !game.missionActivatedThisTurn;
        }
        return true;
    }

    public void Use()
    {
        mUsed = true;
    }

    public void TriggerAlly()
    {
        mAllyTriggered = true;
    }

    /// <summary>
    /// Turn state clears; a used mission stays used.
    /// </summary>
    public void EndTurn()
    {
        mAllyTriggered = false;
        mLuaMet = false;
        if (trigger != CardAbilityTrigger.Mission)
        {
            mUsed = false;
        }
    }

    public void luaTriggerInit(GameState game, CardAbilityHolder h)
    {
        h.mScript = LuaScripting.CreateScript();
        h.mScript.Globals["game"] = game;
    }

    public void CheckLuaUseAbility(GameState game, CardAbilityHolder used)
    {
        CheckLua(null);
    }

    public void CheckLuaPlayCard(GameCard played)
    {
        CheckLua(played);
    }

    /// <summary>
    /// Runs the mission's condition with `card` set to the card just played (nil after an ability);
    /// once it holds, the mission can be completed this turn.
    /// </summary>
    void CheckLua(GameCard card)
    {
        if (mScript == null || lua == null || mUsed)
        {
            return;
        }
        mScript.Globals["card"] = card;
        if (mScript.DoString(lua).Boolean)
        {
            mLuaMet = true;
        }
    }
}
