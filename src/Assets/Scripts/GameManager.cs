/*
 * Applies app-wide settings once per run: frame rate cap, no screen sleep, single touch, running
 * in background and high background loading priority.
 */
using UnityEngine;

public class GameManager : Singleton<GameManager>
{
    /// <summary>
    /// variable Contains FrameRate For the Game
    /// </summary>
    [SerializeField]
    int frameRate = 30;
    /// <summary>
    /// Static, so the Awake of any later GameManager, such as after a scene reload, skips
    /// reapplying the settings.
    /// </summary>
    static bool applied;
    private void Awake()
    {
        if (!applied)
        {
            applied = true;
            ApplicationSettings();
        }
    }

    private void ApplicationSettings()
    {
        SetFrameRate();

        SetNeverSleep();
        DisableMultipleTouch();

        SetRunInBackground();
        SetBackGroundThreadPriority(ThreadPriority.High);
    }

    private void SetFrameRate() => Application.targetFrameRate = frameRate;

    private void DisableMultipleTouch() => Input.multiTouchEnabled = false;

    private void SetNeverSleep() => Screen.sleepTimeout = SleepTimeout.NeverSleep;

    private void SetRunInBackground() => Application.runInBackground = true;

    private void SetBackGroundThreadPriority(ThreadPriority priority) => Application.backgroundLoadingPriority = priority;
}
