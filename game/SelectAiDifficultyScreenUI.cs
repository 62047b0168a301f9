/*
 * Difficulty selection for the newer UI screen. Each of three button managers shows a selected or
 * deselected sprite and text colour. The click handlers make exactly one button active and store
 * the choice in a preference-backed value. Start restores the stored choice, and StartGame maps
 * that stored string, not button state, to the AI player info before launching a game.
 */
using com.belvaro;
using UnityEngine;

public class AiDifficultyButtonManager : MonoBehaviour
{
	public UnityEngine.UI.Image   image;
	public UnityEngine.Sprite     selectedMode;
	public UnityEngine.Sprite     deselectedMode;
	public TMPro.TextMeshProUGUI  label;
	public UnityEngine.UI.Button  button;

	private Color _selectedTextColor;

	/// <summary>
	/// Captures the label's designed colour once, so it can be restored after being greyed out.
	/// </summary>
	private void Awake()
	{
		_selectedTextColor = label.color;
	}

	public void SetStatus( bool isActive )
	{
		if ( isActive )
		{
			image.sprite = selectedMode;
			label.color  = _selectedTextColor;
		}
		else
		{
			image.sprite = deselectedMode;
			label.color  = Color.gray;
		}
		// The active button is made non-interactable, so clicking the current choice again does
		// nothing.
		button.interactable = !isActive;
	}
}

public class SelectAiDifficultyScreenUI : ScreenHelper
{
	public AiDifficultyButtonManager easyBtn;
	public AiDifficultyButtonManager medBtn;
	public AiDifficultyButtonManager hardBtn;

	public SelectedExpansionsScriptUI expansions;

	InitGamePlayerInfo easyAi = new InitGamePlayerInfo( "Easy AI", "Viper", "Easy"  );
	InitGamePlayerInfo medAi  = new InitGamePlayerInfo( "Medium AI", "Corvette", "Medium"  );
	InitGamePlayerInfo hardAi = new InitGamePlayerInfo( "Hard AI", "Brain World", "Hard"  );

	private PrefBackedVar mDifficulty = new PrefBackedVar( "ai.difficulty", "easy" );

	public void EasyClick()
	{
		easyBtn.SetStatus( true );
		medBtn.SetStatus( false );
		hardBtn.SetStatus( false );
		mDifficulty.Value = "easy";
	}

	public void MedClick()
	{
		easyBtn.SetStatus( false );
		medBtn.SetStatus( true );
		hardBtn.SetStatus( false );
		mDifficulty.Value = "med";
	}

	public void HardClick()
	{
		easyBtn.SetStatus( false );
		medBtn.SetStatus( false );
		hardBtn.SetStatus( true );
		mDifficulty.Value = "hard";
	}

	public void Start()
	{
		base.Start();
		string difficulty = mDifficulty.Value;
		switch ( difficulty )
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
		var difficulty = easyAi;
		// Any stored value other than "med" or "hard" starts the easy AI.
		string diff = mDifficulty.Value;
		if ( diff == "med" )
			difficulty = medAi;
		else if ( diff == "hard" )
			difficulty = hardAi;
		if ( Input.GetKey( KeyCode.V ) )
			AppUi.StartAiVsAi( difficulty.aiType, expansions.GetSelectedExpansions() );
		else
			AppUi.StartNewVsAi( difficulty, expansions.GetSelectedExpansions() );
		LoadGameboard();
	}
}
