using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// A menu screen: it opens other menus and the gameboard by scene name.
/// </summary>
public class StartMenuScreen : MonoBehaviour
{
    public const string GameboardScene = "Gameboard";

    public void Start()
    {
    }

    public void LoadMenu(string menu)
    {
        SceneManager.LoadScene(menu);
    }

    public void LoadGameboard()
    {
        LoadMenu(GameboardScene);
    }
}

public class ScreenHelper : StartMenuScreen
{
}
