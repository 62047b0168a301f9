/*
 * Lets the player pick one of three AI difficulties with toggle buttons and then starts a game
 * against that AI. Each click handler turns on exactly one toggle and writes a difficulty string
 * to a preference-backed value. Start replays the stored string through the matching handler, so
 * the screen reopens on the last choice. StartGame reads the toggles, not the stored string, to
 * pick the player info.
 */
using UnityEngine;

public class SelectAiDifficultyScreen : StartMenuScreen
{
    public GuiToggleButton easyBtn;
    public GuiToggleButton medBtn;
    public GuiToggleButton hardBtn;

    public SelectedExpansionsScript2 expansions;

    InitGamePlayerInfo easyAi = new InitGamePlayerInfo( "Easy AI", "Viper", "Easy"  );
    InitGamePlayerInfo medAi  = new InitGamePlayerInfo( "Medium AI", "Corvette", "Medium"  );
    InitGamePlayerInfo hardAi = new InitGamePlayerInfo( "Hard AI", "Brain World", "Hard"  );

    public PrefBackedVar mDifficulty = new PrefBackedVar("ai.difficulty", "easy");

    public void EasyClick()
    {
        easyBtn.Toggled = true;
        medBtn.Toggled = false;
        hardBtn.Toggled = false;
        mDifficulty.Value = "easy";
    }

    public void MedClick()
    {
        easyBtn.Toggled = false;
        medBtn.Toggled = true;
        hardBtn.Toggled = false;
        mDifficulty.Value = "med";
    }

    public void HardClick()
    {
        easyBtn.Toggled = false;
        medBtn.Toggled = false;
        hardBtn.Toggled = true;
        mDifficulty.Value = "hard";
    }

    public void Start()
    {
        base.Start();
        string diff = mDifficulty.Value;
        // Only "med" and "hard" are matched here; any other stored value, including "easy", falls
        // back to easy.
        switch (diff)
        {
            case "med":
                MedClick();
                break;

            case "hard":
                HardClick();
                break;

            default:
                EasyClick();
                break;
        }
    }

    public void StartGame()
    {
        // Easy is the default, so the easy AI is used unless the medium or hard toggle is on.
        InitGamePlayerInfo difficulty = easyAi;
        if (medBtn.Toggled)
            difficulty = medAi;
        else if (hardBtn.Toggled)
            difficulty = hardAi;

        // Holding V while starting runs an AI-versus-AI match, which takes only the chosen AI
        // type.
        if( Input.GetKey( KeyCode.V ) )
        {
            AppUi.StartAiVsAi( difficulty.aiType, expansions.GetSelectedExpansions() );
        }
        else
        {
            AppUi.StartNewVsAi( difficulty, expansions.GetSelectedExpansions() );
        }
        LoadGameboard();
    }
}
