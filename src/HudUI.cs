/*
 * Drives the in-game HUD timers and the pause label. BaseScene ticks feed SuddenDeathTimerTick,
 * which keeps the sudden-death label hidden until five seconds remain, then counts down with a
 * beep, shows the localized "sudden_death" text at -1 and shrinks the label away at -2.
 * MissionTimerTick takes over the same label for mission timers and blocks the sudden-death path
 * from then on. On a server, reaching five seconds also sends an RPC, and
 * StartSuddenDeathCountdown runs a local coroutine that replays the same ticks from unscaled time.
 * ShowPauseText must come before HidePauseText so that the label's earlier state can be restored.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;


public class HudUI : MonoBehaviour 
{
    // public instance variables
		public Text suddenDeathTimer;
    public Text mpCountdownTimer;

    public GameObject pauseText;

    // private instance variables
    private RectTransform suddenDeathTimerRt;
    private Vector3 suddenDeathTimerOriginalScale;

    /// <summary>
    /// Set by the first mission tick and cleared only in OnEnable. While it is true, sudden-death
    /// ticks return at once, so they do not write the label.
    /// </summary>
    private bool _timerUsedForMissions;
    /// <summary>
    /// Set when a round or game ends or when a mission timer goes negative, and cleared when a
    /// round or game starts. It stops the tick handlers from showing the label again.
    /// </summary>
    private bool _keepSuddenDeathTimerHidden;

    /// <summary>
    /// Non-null only while ScaleOut runs. ShowPauseText uses it to treat a shrinking label as
    /// already hidden.
    /// </summary>
    private Coroutine _scaleDownCoroutine = null;
    /// <summary>
    /// Snapshot taken by ShowPauseText and read back by HidePauseText.
    /// </summary>
    private bool _activeBeforePause;
    private string _textBeforePause;

    /// <summary>
    /// Kept so that a round or game end can stop the client-side countdown. It is not cleared
    /// afterwards.
    /// </summary>
    private Coroutine _suddenDeathCountdownRoutineClient;

	// MonoBehavior's methods (incl. events)
    private void Start()
    {
        suddenDeathTimerRt = suddenDeathTimer.GetComponent<RectTransform>();
        suddenDeathTimerOriginalScale = suddenDeathTimerRt.localScale;

        suddenDeathTimer.color = new Color32(0x00, 0xC6, 0x58, 0xFF);
    }

    private void OnEnable()
    {
        // Each enable starts back in sudden-death mode, but the hidden flag is not reset here.
        _timerUsedForMissions = false;
        BaseScene.SuddenDeathTimerTick += SuddenDeathTimerTick;
        BaseScene.MissionTimerTick += MissionTimerTick;
        BaseScene.GameStateChanged += GameStateChanged;
        MultiplayerScene.CountdownTick += CountdownTick;
        Multiplayer.StartSuddenDeathTimer += StartSuddenDeathCountdown;
    }

    private void OnDisable()
    {
        BaseScene.SuddenDeathTimerTick -= SuddenDeathTimerTick;
        BaseScene.MissionTimerTick -= MissionTimerTick;
        BaseScene.GameStateChanged -= GameStateChanged;
        MultiplayerScene.CountdownTick -= CountdownTick;
        Multiplayer.StartSuddenDeathTimer -= StartSuddenDeathCountdown;
    }

    // EventHandlers
    private void SuddenDeathTimerTick(int secondsLeft)
    {
        if (_timerUsedForMissions)
        {
            return;
        }

        int numOfSecondsWarning = 5;
        // Only the server starts the client countdowns, when the tick reaches exactly the warning
        // value.
        if ( NetworkServer.active )
        {
            if ( secondsLeft == numOfSecondsWarning )
            {
                SingletonBase<GameManager>.Instance.multiplayerSettings.player.RpcStartSuddenDeathCountdown(numOfSecondsWarning);
            }
        }

        // Ticks above five keep the label hidden, and ticks from five down to -2 show and drive
        // it. Lower values change nothing; the client coroutine emits them down to -4.
        if ( secondsLeft > numOfSecondsWarning )
        {
            if ( suddenDeathTimer.gameObject.activeSelf == true )
            {
                suddenDeathTimer.gameObject.SetActive(false);
            }
        }
        else if ( secondsLeft >= -2 )
        {
            if ( suddenDeathTimer.gameObject.activeSelf == false && !_keepSuddenDeathTimerHidden )
            {
                suddenDeathTimer.gameObject.SetActive(true);

                // An earlier ScaleOut may have left the label shrunk, so its scale is restored
                // each time it reappears.
                suddenDeathTimerRt.localScale = suddenDeathTimerOriginalScale;
                Debug.Log("Orig Scale: "+suddenDeathTimerRt.localScale);
            }

            if ( secondsLeft == -1 )
            {
                suddenDeathTimer.text = SingletonBase<LocalizationManager>.Instance.GetString("sudden_death");
            }
            else if ( secondsLeft == -2 )
            {
                // The -2 tick starts the shrink. The text still reads "sudden_death" from the -1
                // tick while it scales away.
                _scaleDownCoroutine = StartCoroutine(ScaleOut());
            }
            else if ( secondsLeft <= numOfSecondsWarning )
            {
                // Any value from 0 to 5 lands here, so 0 also shows "0" and beeps.
                suddenDeathTimer.text = secondsLeft.ToString();
                SingletonBase<AudioManager>.Instance.FXPlayOneShot("beep3", 0.3f, 1f, 0f, false);
            }
        }
    }

    private void CountdownTick(int secondsLeft)
    {
        // Negative values hide the pre-match label and 0 and up show it. For example, ticks 3, 2,
        // 1, 0 give four separate colors and the texts "3", "2", "1" and then the localized "go".
        if ( secondsLeft < 0 )
        {
            if ( mpCountdownTimer.gameObject.activeSelf == true )
            {
                mpCountdownTimer.gameObject.SetActive(false);
            }
        }

        if ( secondsLeft >= 0 )
        {
            if ( mpCountdownTimer.gameObject.activeSelf == false )
            {
                mpCountdownTimer.gameObject.SetActive(true);
            }

            if ( secondsLeft >= 3 )
            {
                mpCountdownTimer.color = new Color32(0xFF, 0x34, 0x34, 0xFF);
            }
            else if ( secondsLeft == 2 )
            {
                mpCountdownTimer.color = new Color32(0xFF, 0x98, 0x34, 0xFF);
            }
            else if ( secondsLeft == 1 )
            {
                mpCountdownTimer.color = new Color32(0xFF, 0xF8, 0x34, 0xFF);
            }
            else
            {
                // The 0 tick uses the same color that Start gives the sudden-death label.
                mpCountdownTimer.color = new Color32(0x00, 0xC6, 0x58, 0xFF);
            }

            if ( secondsLeft == 0 )
            {
                mpCountdownTimer.text = SingletonBase<LocalizationManager>.Instance.GetString("go");
            }
            else
            {
                mpCountdownTimer.text = secondsLeft.ToString();
            }
        }
    }

    public void ShowPauseText()
    {
        // A label that is in the middle of ScaleOut counts as hidden. Its coroutine is stopped
        // below, and HidePauseText will deactivate the label instead of restoring old text.
        if(suddenDeathTimer.gameObject.activeSelf && (_scaleDownCoroutine == null))
        {
            _activeBeforePause = true;
            _textBeforePause = suddenDeathTimer.text;
        }
        else
        {
            _activeBeforePause = false;
            // The label object is switched on during the pause even if it was hidden, and
            // HidePauseText switches it back off.
            suddenDeathTimer.gameObject.SetActive(true);
        }

        if(_scaleDownCoroutine != null)
        {
            StopCoroutine(_scaleDownCoroutine);
            _scaleDownCoroutine = null;
        }

        // Undoes any partial shrink left by a stopped ScaleOut.
        suddenDeathTimerRt.localScale = suddenDeathTimerOriginalScale;
        pauseText.SetActive(true);
        pauseText.GetComponent<Text>().text = SingletonBase<LocalizationManager>.Instance.GetString("paused");
    }

    public void HidePauseText()
    {
        // If HidePauseText runs without an earlier ShowPauseText, the flag is still false and the
        // label is hidden.
        if(_activeBeforePause == true) 
        {
            suddenDeathTimerRt.localScale = suddenDeathTimerOriginalScale;
            suddenDeathTimer.text = _textBeforePause;
        }
        else
        {
            suddenDeathTimer.gameObject.SetActive(false);
        }
    
        pauseText.SetActive(false);
    }

    private IEnumerator ScaleOut()
    {
        // Each frame takes 0.05 off x and y, so from an x scale of 1 the shrink takes about 20
        // frames.
        Vector3 step = new Vector3(0.05f, 0.05f, 0f);

        while ( suddenDeathTimerRt.localScale.x > 0f )
        {
            suddenDeathTimerRt.localScale -= step;
            yield return 0;
        }

        suddenDeathTimer.gameObject.SetActive(false);

        // Cleared so that ShowPauseText can see the shrink has finished.
        _scaleDownCoroutine = null;
    }

    private void MissionTimerTick(int secondsLeft)
    {
        // From here on, sudden-death ticks are ignored until the component is enabled again.
        _timerUsedForMissions = true;

        if (suddenDeathTimer.gameObject.activeSelf == false &&
            !_keepSuddenDeathTimerHidden)
        {
            suddenDeathTimer.gameObject.SetActive(true);
        }

        // Once the mission clock goes negative, the label is hidden and stays hidden until a round
        // or game starts. The text is still written below.
        if (secondsLeft < 0)
        {
            _keepSuddenDeathTimerHidden = true;
            suddenDeathTimer.gameObject.SetActive(false);
        }

        suddenDeathTimer.text = secondsLeft.ToString();
        // Seconds survived is winTime minus the time left. For example, winTime 60 with 45 seconds
        // left gives 15.
        SingletonBase<GameManager>.Instance.secondsSurvided = 
            (int) (SingletonBase<GameManager>.Instance.currentMission.roundSettingsOverride.winTime - secondsLeft);
    }

    private void GameStateChanged( GameStateEvent gameStateEvent )
    {
        if (gameStateEvent == GameStateEvent.GameEnded || 
            gameStateEvent == GameStateEvent.RoundEnded)
        {
            // Stops the tick handlers from showing the label again after the end.
            _keepSuddenDeathTimerHidden = true;
            suddenDeathTimer.gameObject.SetActive(false);

            if ( _suddenDeathCountdownRoutineClient != null )
            {
                StopCoroutine(_suddenDeathCountdownRoutineClient);
            }
        }
        else if (gameStateEvent == GameStateEvent.GameStarted || 
                 gameStateEvent == GameStateEvent.RoundStarted)
        {
            _keepSuddenDeathTimerHidden = false;
        }
    }

    private void StartSuddenDeathCountdown(int timer)
    {
        _suddenDeathCountdownRoutineClient = StartCoroutine(SuddenDeathCountdownClientSide(timer));
    }

    /// <summary>
    /// The parameter is a float so that fractional frame times can be subtracted. The int from the
    /// event converts implicitly.
    /// </summary>
    private IEnumerator SuddenDeathCountdownClientSide(float timer)
    {
        // Time.unscaledDeltaTime is used, so we'll start this 1 second in the past
        int previousTime = (int) (timer + 1f);

        while ( timer > -5f )
        {
            // With timer 5, a tick fires for 5 at once, then for 4 once the timer falls to 4 or
            // below, and so on down to -4. The loop ends at -5 or less.
            int newTime = (int) Mathf.Ceil(timer);
            if ( newTime != previousTime )
            {
                SuddenDeathTimerTick(newTime);
                previousTime = newTime;
            }

            // The idea here is that we never wait longer than one second, preventing
            // it from jumping
            if ( Time.unscaledDeltaTime < 1f )
            {
                timer -= Time.unscaledDeltaTime;
            }

            yield return null;
        }
    }
}
