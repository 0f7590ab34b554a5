using UnityEngine;
using Utils;

/// <summary>
/// The match HUD. It names the virtual axes the human controllers read, shows the tutorial that the
/// player taps away to start the match and the King of the Hill panel in that mode, and passes
/// pause, retry and back on to the scene.
/// </summary>
public class GameUI : MonoBehaviour
{
    // The same names as the input axes, so that the on-screen buttons and a pad or keyboard both
    // drive the cars.
    public static string P1HorizontalVirtualAxisName = "HorizontalP1";
    public static string P1VerticalVirtualAxisName = "VerticalP1";
    public static string P2HorizontalVirtualAxisName = "HorizontalP2";
    public static string P2VerticalVirtualAxisName = "VerticalP2";

    // Inspector
    public GameObject tutorial;
    public HudUI hudUI;
    /// <summary>The King of the Hill score panel, shown only in that mode.</summary>
    public GameObject kothModeUI;

    private BaseScene _sceneScript;
    private bool _gameStarted;
    private bool _paused;

    private void Start()
    {
        _sceneScript = GameObject.Find(Loader.SCENE_MANAGER_NAME).GetComponent<BaseScene>();

        // Online matches are started by the host's countdown, not by the player.
        _gameStarted = GameManager.Instance.matchSettings.gameMode == GameMode.Multiplayer;
        tutorial.SetActive(!_gameStarted);
        kothModeUI.SetActive(GameManager.Instance.matchSettings.gameMode == GameMode.Koth);
    }

    /// <summary>
    /// Closes the tutorial; the first time, this starts the match, which the scene holds paused
    /// until then.
    /// </summary>
    public void OnTutorialButtonClick()
    {
        tutorial.SetActive(false);

        if (!_gameStarted)
        {
            _gameStarted = true;
            _sceneScript.StartGame();
        }
    }

    /// <summary>Pauses the match, or resumes it when paused. Does nothing before the match starts.</summary>
    public void OnClickPause()
    {
        if (!_gameStarted)
            return;

        if (_paused)
        {
            _paused = false;
            _sceneScript.Unpause();
            hudUI.HidePauseText();
        }
        else
        {
            _paused = true;
            _sceneScript.Pause();
            hudUI.ShowPauseText();
        }
    }

    /// <summary>Plays the match again from the start; the scene also lifts a pause.</summary>
    public void OnClickRetry()
    {
        if (_paused)
        {
            _paused = false;
            hudUI.HidePauseText();
        }

        _sceneScript.Retry();
    }

    public void OnClickBack()
    {
        _sceneScript.Back();
    }
}
