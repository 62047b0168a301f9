using UnityEngine;

/// <summary>
/// Reports time spent on the game board to analytics, when disabled and when the app pauses.
/// </summary>
public class GameboardTimeTracker : MonoBehaviour
{

    [System.NonSerialized]
    float mStartTime;

    /// <summary>
    /// <para>Minimum amount of time between analytics events.  If an event has been created in the past minTime seconds, no event will be registered.</para>
    /// </summary>
    public float minTime = 5.0f;

    // Use this for initialization
    void Start()
    {

        mStartTime = Time.time;
    }

    void OnEnable()
    {
        mStartTime = Time.time;
    }

    public void SendTime()
    {
        float elapsed = Time.time - mStartTime;
        // Spans of minTime or less are neither sent nor reset, so they carry into the next report.
        if (elapsed > minTime)
        {
            AppUi appUi = FindObjectOfType<AppUi>();
            SrAnalytics.Track("GameboardTime", new object[]
            {
                "GameMode", appUi.mEventHandler.GetType().Name,
                "GameBoardTime", elapsed
            });
            // The clock restarts so the same span is not reported twice.
            mStartTime = Time.time;
        }

    }

    void OnDisable()
    {
        try
        {
            SendTime();
        }
        catch (System.Exception)
        {
            // Exiting to start menu is causing weird errors.
        }
    }

    void OnApplicationPause(bool ispaused)
    {
        if (ispaused)
        {
            SendTime();
        }
        else
        {
            // On resume the clock restarts, so time spent paused is not counted.
            mStartTime = Time.time;
        }
    }
}
