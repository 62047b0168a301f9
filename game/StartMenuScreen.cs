using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// A menu screen: it opens other menus and the gameboard by scene name.
/// </summary>
public class StartMenuScreen : MonoBehaviour
{
    public void Start()
    {
    }

    public void LoadMenu(string menu)
    {
        SceneManager.LoadScene(menu);
    }

    public void LoadGameboard()
    {
        LoadMenu("Gameboard");
    }
}

public class ScreenHelper : StartMenuScreen
{
}
