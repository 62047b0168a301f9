/*
 * Builds and starts a GameState from a menu, then keeps it, with an event handler, in static
 * fields that each AppUi copies in Awake. A start call must therefore come before the board's
 * AppUi wakes, and every later start replaces the stored pair for the next AppUi to wake.
 */
using UnityEngine;

/// <summary>
/// Starts games from the menus and hands them to the gameboard's AppUi, with an event handler whose
/// class names the way the game was started.
/// </summary>
public class AppUi : MonoBehaviour
{
    /// <summary>
    /// Shared between the static start methods and the next AppUi to run Awake.
    /// </summary>
    static GameState sGame;
    static object sEventHandler;

    public GameState mGame;
    public object mEventHandler;

    void Awake()
    {
        mGame = sGame;
        mEventHandler = sEventHandler;
    }

    static int NewSeed()
    {
        // Next() gives a non-negative int, passed to the game as its seed.
        return new System.Random().Next();
    }

    static void StartGame(object handler, InitGamePlayerInfo[] players, SelectedExpansions exp)
    {
        var game = new GameState();
        // Events start only after StartGame has set the game up; StartSinglePlayerLevel below
        // keeps the same order.
        game.StartGame(GameMode.SinglePlayer, players, exp, NewSeed());
        game.StartGameEvents();
        sGame = game;
        sEventHandler = handler;
    }

    public static void StartNewVsAi(InitGamePlayerInfo ai, SelectedExpansions exp)
    {
        // The human sits first with a null aiType, so its IsAi is false, and the given AI is
        // second.
        StartGame(new VsAiEventHandler(), new[] { new InitGamePlayerInfo("Player", null, null), ai }, exp);
    }

    public static void StartAiVsAi(string aiType, SelectedExpansions exp)
    {
        // Both seats share the one aiType and differ only by number: aiType "X" gives "X AI 1" and
        // "X AI 2".
        var players = new[] { new InitGamePlayerInfo(aiType + " AI 1", null, aiType), new InitGamePlayerInfo(aiType + " AI 2", null, aiType) };
        StartGame(new AiVsAiEventHandler(), players, exp);
    }

    public static void StartSinglePlayerLevel(string level, string chapter)
    {
        var game = new GameState();
        game.StartSinglePlayerLevel(level, new SinglePlayerNewGameInfo(), NewSeed(), chapter);
        game.StartGameEvents();
        sGame = game;
        sEventHandler = new CampaignEventHandler();
    }
}

/// <summary>
/// This and the next two classes are empty; only the handler's type tells how the game was started.
/// </summary>
public class VsAiEventHandler
{
}

public class AiVsAiEventHandler
{
}

public class CampaignEventHandler
{
}
