// Does the engine's part for a short run: builds the objects a scene would hold, sends the
// engine's messages and clicks as a user would.
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Program
{
    /// <summary>
    /// Each call makes a new GameObject with the given name, so no two components built here share
    /// an object unless they are added to it afterwards, as the buttons and rows below are.
    /// </summary>
    static T Add<T>(string name) where T : Component
    {
        return new GameObject(name).AddComponent<T>();
    }

    static AiDifficultyButtonManager DifficultyButton(string name)
    {
        var b = Add<AiDifficultyButtonManager>(name);
        b.image = b.gameObject.AddComponent<Image>();
        b.label = b.gameObject.AddComponent<TextMeshProUGUI>();
        b.button = b.gameObject.AddComponent<Button>();
        // Awake is sent only after image, label and button are assigned, so it runs with all three
        // in place.
        b.gameObject.SendMessage("Awake");
        return b;
    }

    static string Cards(System.Collections.Generic.IEnumerable<GameCard> cards)
    {
        // An empty sequence gives an empty string, so an empty hand prints as "[]".
        return string.Join(", ", cards.Select(c => c.def.name));
    }

    static void PrintPlayers(GameState game)
    {
        foreach (var p in game.players)
        {
            Console.WriteLine("  {0} (authority {1}): hand [{2}], bases [{3}], missions {4}", p.name, p.authority, Cards(p.hand), Cards(p.mPermanents), p.mMissions.Count);
        }
    }

    static GameState BoardGame()
    {
        var board = Add<AppUi>("AppUi");
        // Awake is sent by hand; BoardGame returns the board's mGame only after that, and the name
        // printed is whatever scene is active at that moment.
        board.gameObject.SendMessage("Awake");
        Console.WriteLine("Scene loaded: {0} ({1})", SceneManager.GetActiveScene().name, board.mEventHandler.GetType().Name);
        return board.mGame;
    }

    static void Main()
    {
        Console.WriteLine("== AI difficulty screen");
        var screen = Add<SelectAiDifficultyScreenUI>("SelectAiDifficultyScreen");
        screen.easyBtn = DifficultyButton("Easy");
        screen.medBtn = DifficultyButton("Medium");
        screen.hardBtn = DifficultyButton("Hard");
        screen.expansions = screen.gameObject.AddComponent<SelectedExpansionsScriptUI>();
        // Start is sent only after the three buttons and the expansions component are set;
        // HardClick and StartGame then run against that state.
        screen.gameObject.SendMessage("Start");
        screen.HardClick();
        screen.StartGame();
        var game = BoardGame();
        PrintPlayers(game);
        Console.WriteLine("  Centre row: [{0}]", Cards(game.CenterRowCardList));

        Console.WriteLine("== One turn of {0}", game.currentPlayer.name);
        var me = game.currentPlayer;
        game.PlayAll();
        Console.WriteLine("  Played [{0}]: trade {1}, combat {2}", Cards(me.played), me.trade, me.combat);
        // Takes the costliest card that offers Acquire, from both rows. OrderByDescending is
        // stable, so on a tie the first in order wins, centre row before explorer row: with costs
        // 5, 5 and 3, the first 5 is chosen. FirstOrDefault gives null when nothing can be
        // acquired.
        var buy = game.CenterRowCardList.Concat(game.ExplorerRow)
            .Where(c => game.GetCardActions(c).Any(a => a.actionType == GameCardActionType.Acquire))
            .OrderByDescending(c => game.GetAcquireCost(c)).FirstOrDefault();
        if (buy != null)
        {
            game.AcquireCard(buy);
            Console.WriteLine("  Bought {0}: trade {1}", buy.def.name, me.trade);
        }
        if (game.IsPlayerAttackable(game.NextPlayer))
        {
            // Null is passed as the card, and only once IsPlayerAttackable has held for the next
            // player.
            game.AttackCard(null);
            Console.WriteLine("  Attacked {0}: authority {1}", game.NextPlayer.name, game.NextPlayer.authority);
        }
        game.EndTurn();
        Console.WriteLine("  Turn ended: {0} authority {1}, trade {2}, combat {3}, hand [{4}]", me.name, me.authority, me.trade, me.combat, Cards(me.hand));
        Console.WriteLine("  Now {0}: {1}", game.currentPlayer.name, game.OnInput());

        Console.WriteLine("== Chapter screen");
        var chapters = Add<SelectChapterScreenUI>("SelectChapterScreen");
        chapters.prevBtn = new GameObject("Prev");
        chapters.nextBtn = new GameObject("Next");
        chapters.syncButtonLabel = chapters.gameObject.AddComponent<TextMeshProUGUI>();
        // Each row gets its label and lock icon before Start runs, because the Chapter setter
        // writes to both whenever it is given a non-null chapter.
        chapters.rows = Enumerable.Range(0, 4).Select(i =>
        {
            var row = Add<ChapterManager>("Row" + i);
            row.label = row.gameObject.AddComponent<TextMeshProUGUI>();
            row.lockIcon = new GameObject("Lock" + i);
            row.screen = chapters;
            return row;
        }).ToArray();
        chapters.gameObject.SendMessage("Start");
        foreach (var row in chapters.rows)
        {
            // Newlines are replaced so each row prints on one line; activeSelf shows the isLocked
            // value the Chapter setter copied.
            Console.WriteLine("  {0} {1}", row.label.text.Replace("\n", " "), row.lockIcon.activeSelf ? "(locked)" : "(open)");
        }
        chapters.rows[0].OnClick();
        Console.WriteLine("Scene loaded: {0}", SceneManager.GetActiveScene().name);
        var intro = Add<MissionIntroScreenUI>("MissionIntroScreen");
        intro.gameObject.SendMessage("Start");
        // StartGame starts the level at "levels/" plus ChapterName and loads the "Gameboard"
        // scene, which BoardGame then builds the board for.
        intro.StartGame();
        var level = BoardGame();
        Console.WriteLine("  Level {0}:", level.LevelStr);
        PrintPlayers(level);
    }
}
