/// <summary>
/// When an ability applies: always, or while a Lua expression over `game` holds.
/// </summary>
public class AbilityCondition
{
    readonly string mLua;

    public AbilityCondition(string lua)
    {
        mLua = lua;
    }

    public bool IsMet(GameState game)
    {
        if (mLua == null)
        {
            return true;
        }
        var script = LuaScripting.CreateScript();
        script.Globals["game"] = game;
        return script.DoString("return " + mLua).Boolean;
    }
}
