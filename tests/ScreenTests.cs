/*
 * Drives menu screens built from bare GameObjects whose component fields are set by hand. Awake
 * and Start are sent through SendMessage once the fields are in place. The difficulty facts cover
 * the saved preference, button states, starting a game and holding V for AI against AI. The
 * chapter facts cover paging, lock icons, and opening an intro or the store. Board builds an AppUi
 * after a scene change so the started game can be inspected.
 */
using System.Linq;
using com.belvaro;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ScreenTests
{
    static T Add<T>() where T : Component
    {
        return new GameObject().AddComponent<T>();
    }

    static AiDifficultyButtonManager Button()
    {
        // The image, label and button are attached before Awake so that Awake can find them.
        var b = Add<AiDifficultyButtonManager>();
        b.image = b.gameObject.AddComponent<UnityEngine.UI.Image>();
        b.label = b.gameObject.AddComponent<TextMeshProUGUI>();
        b.button = b.gameObject.AddComponent<UnityEngine.UI.Button>();
        b.gameObject.SendMessage("Awake");
        return b;
    }

    static SelectAiDifficultyScreenUI DifficultyScreen(string saved)
    {
        // The saved difficulty is written before Start, which reads it to choose the initial
        // button.
        new PrefBackedVar("ai.difficulty", "easy").Value = saved;
        var s = Add<SelectAiDifficultyScreenUI>();
        s.easyBtn = Button();
        s.medBtn = Button();
        s.hardBtn = Button();
        s.expansions = s.gameObject.AddComponent<SelectedExpansionsScriptUI>();
        s.expansions.expansions = new[] { "CrisisHeroes" };
        s.gameObject.SendMessage("Start");
        return s;
    }

    static AppUi Board()
    {
        var board = Add<AppUi>();
        board.gameObject.SendMessage("Awake");
        return board;
    }

    [Fact]
    public void DifficultyScreenStartsAGameAgainstTheChosenAi()
    {
        var s = DifficultyScreen("hard");
        // The saved choice's button is disabled, and the other buttons stay clickable with gray
        // labels.
        Assert.False(s.hardBtn.button.interactable);
        Assert.True(s.easyBtn.button.interactable);
        Assert.Equal(Color.gray, s.easyBtn.label.color);
        s.MedClick();
        Assert.Equal("med", new PrefBackedVar("ai.difficulty", "easy").Value);
        s.StartGame();
        Assert.Equal("Gameboard", SceneManager.GetActiveScene().name);
        var board = Board();
        Assert.IsType<VsAiEventHandler>(board.mEventHandler);
        Assert.Equal(new[] { "Player", "Medium AI" }, board.mGame.players.Select(p => p.name));
        // The chosen difficulty names both the AI player and the level string, and the screen's
        // expansions carry through to the game.
        Assert.Equal("VsAi-Medium", board.mGame.LevelStr);
        Assert.True(board.mGame.StartExpansions.CrisisHeroes);
        Assert.Equal(GameInputState.PlayerInput, board.mGame.OnInput());
    }

    [Fact]
    public void DifficultyScreenFallsBackToEasyAndHoldsVForAiVersusAi()
    {
        // An unknown saved value falls back to easy and overwrites the stored preference.
        var s = DifficultyScreen("impossible");
        Assert.False(s.easyBtn.button.interactable);
        Assert.Equal("easy", new PrefBackedVar("ai.difficulty", "x").Value);
        // V is held only during StartGame so that later tests are not affected. Both players
        // become Easy AIs.
        Input.SetKey(KeyCode.V, true);
        s.StartGame();
        Input.SetKey(KeyCode.V, false);
        var board = Board();
        Assert.IsType<AiVsAiEventHandler>(board.mEventHandler);
        Assert.All(board.mGame.players, p => Assert.Equal("Easy", p.aiType));
    }

    [Fact]
    public void ToggleDifficultyScreenReadsItsToggles()
    {
        new PrefBackedVar("ai.difficulty", "easy").Value = "hard";
        var s = Add<SelectAiDifficultyScreen>();
        s.easyBtn = Add<GuiToggleButton>();
        s.medBtn = Add<GuiToggleButton>();
        s.hardBtn = Add<GuiToggleButton>();
        s.expansions = Add<SelectedExpansionsScript2>();
        s.gameObject.SendMessage("Start");
        Assert.True(s.hardBtn.Toggled && !s.easyBtn.Toggled);
        s.EasyClick();
        // The preference is reset to hard after clicking, yet the game uses Easy, so StartGame
        // reads the screen's own selection.
        new PrefBackedVar("ai.difficulty", "easy").Value = "hard";
        s.StartGame();
        Assert.Equal("Easy AI", Board().mGame.players[1].name);
    }

    static SelectChapterScreenUI ChapterScreen()
    {
        var s = Add<SelectChapterScreenUI>();
        s.prevBtn = new GameObject();
        s.nextBtn = new GameObject();
        s.syncButtonLabel = s.gameObject.AddComponent<TextMeshProUGUI>();
        s.rows = Enumerable.Range(0, 4).Select(i =>
        {
            var row = Add<ChapterManager>();
            row.label = row.gameObject.AddComponent<TextMeshProUGUI>();
            row.lockIcon = new GameObject();
            row.screen = s;
            return row;
        }).ToArray();
        s.gameObject.SendMessage("Start");
        return s;
    }

    [Fact]
    public void ChapterScreenPagesThroughTheChapters()
    {
        // Each fact fixes the stored scroll index so that paging starts from the first chapter.
        PlayerPrefs.SetInt("campaign_scrollidx", 0);
        PlayerPrefs.SetInt("campaign_synced", 1);
        var s = ChapterScreen();
        Assert.Equal("Sync", s.syncButtonLabel.text);
        // Only the first row starts unlocked.
        Assert.Equal(new[] { false, true, true, true }, s.rows.Select(r => r.lockIcon.activeSelf));
        Assert.StartsWith("Chapter One:", s.rows[0].label.text);
        Assert.False(s.prevBtn.activeSelf);
        // Three pages reach the end: the next button hides, the fourth row hides, and a Click
        // sound plays.
        s.ScrollNext();
        s.ScrollNext();
        s.ScrollNext();
        Assert.Equal("Click", SoundEffectsController.Instance.source.clip.name);
        Assert.True(SoundEffectsController.Instance.source.isPlaying);
        Assert.False(s.nextBtn.activeSelf);
        Assert.True(s.prevBtn.activeSelf);
        Assert.False(s.rows[3].gameObject.activeSelf);
        Assert.StartsWith("Chapter Fifteen:", s.rows[2].label.text);
        // A new screen opens at the last page, which shows that the scroll position was saved.
        Assert.StartsWith("Chapter Thirteen:", ChapterScreen().rows[0].label.text);
        s.ScrollPrev();
        Assert.True(s.nextBtn.activeSelf);
    }

    [Fact]
    public void ChapterRowsOpenTheIntroOrTheStore()
    {
        PlayerPrefs.SetInt("campaign_scrollidx", 0);
        var s = ChapterScreen();
        // Row 2 is locked, so clicking it opens the store on the Gambits package.
        s.rows[2].OnClick();
        Assert.Equal("BuyExpansionScreen", SceneManager.GetActiveScene().name);
        Assert.Equal(PackageNames.GambitsExpansion, BuyExpansionScript.InitPackage);
        s.rows[0].OnClick();
        Assert.Equal("MissionIntroScreenUI", SceneManager.GetActiveScene().name);
        Assert.Equal("chapterone", MissionIntroScreenUI.ChapterName);
        // Once the main package is marked as purchased, row 1 sets chaptertwo on
        // MissionIntroScreen2 instead.
        Registration.Instance.MarkPurchasedForTest(PackageNames.MainPackage);
        ChapterScreen().rows[1].OnClick();
        Assert.Equal("chaptertwo", MissionIntroScreen2.ChapterName);
    }
}
