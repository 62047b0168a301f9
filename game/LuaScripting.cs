using MoonSharp.Interpreter;

public static class LuaScripting
{
    static LuaScripting()
    {
        UserData.RegisterType<GameState>();
        UserData.RegisterType<GamePlayer>();
        UserData.RegisterType<GameCard>();
        UserData.RegisterType<GameCardDef>();
        UserData.RegisterType<GameTracker>();
        UserData.RegisterType<CampaignSetter>();
        UserData.RegisterType<StarRealmsFaction>();
        UserData.RegisterType<CardAbilityHolder>();
    }

    /// <summary>
    /// A script that can read the game's objects and call their methods.
    /// </summary>
    public static Script CreateScript()
    {
        return new Script();
    }
}
