using UnityEngine;

/// <summary>
/// Pause state lives only in pauseButton.enabled. Start clears it, so a scene begins unpaused.
/// </summary>
public class Pauser : MonoBehaviour
{

    public GuiButton pauseButton; // gets left on when everything else gets turned off for our pause screen.

    // Use this for initialization
    public void Start()
    {
        pauseButton.enabled = false;

    }

    /// <summary>
    /// Note:  Doesn't actually do anything managed by Unity.  You'll need to check IsPaused to see if you're off pause
    /// </summary>
    public void StartPause()
    {
        pauseButton.enabled = true;
    }

    /// <summary>
    /// Note:  Doesn't actually do anything managed by Unity.  You'll need to check IsPaused to see if you're off pause
    /// </summary>
    public void EndPause()
    {
        pauseButton.enabled = false;
    }

    public bool IsPaused
    {
        get 
        {
            return pauseButton.enabled;
        }
    }
}
