/// <summary>
/// The intro of a campaign chapter; its start button starts the chapter's level.
/// </summary>
public class MissionIntroScreen2 : StartMenuScreen
{
    public static string ChapterName;

    public void StartGame()
    {
        AppUi.StartSinglePlayerLevel("levels/" + ChapterName, ChapterName);
        LoadGameboard();
    }
}

public class MissionIntroScreenUI : MissionIntroScreen2
{
}
