/*
 * Shows the waiting screen for online matches and handles leaving it. Enabling it resets the
 * waiting texts, hides the win text and ready icon, and turns off InputManager's Android
 * back-button handling while Update catches Escape itself. The opponent-left and disconnect
 * screens start a five-second countdown that ends in a new matchmaking search. Back runs GoBack
 * once per enable: in the Game scene it tells the opponent, then it stops networking and
 * deactivates the screen.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Events;

public class MultiplayerInfoScreen : MonoBehaviour 
{
    // Our components
    public Text mainText;
    public Text subText;
    public GameObject winText;
    public GameObject readyIcon;
    public GameObject downloadButton;

    /// <summary>
    /// Cleared in OnEnable, and it stops repeated back presses from starting GoBack twice.
    /// </summary>
    bool _backClickedAlready;

    /// <summary>
    /// The running countdown: a later screen restarts it, so matchmaking starts once.
    /// </summary>
    Coroutine _countdown;

    void OnEnable()
    {
        // winText, readyIcon and downloadButton are optional and null-checked throughout; mainText
        // and subText are not.
        if (winText != null)
        {
            winText.SetActive(false);
        }

        ShowDefaultScreen();

        if (readyIcon != null)
        {
            readyIcon.SetActive(false);
        }

        SingletonBase<InputManager>.Instance.EnableAndroidBackButton(false);
        _backClickedAlready = false;
    }

    void OnDisable()
    {
        // Hands back-button handling back to InputManager whenever the screen closes.
        SingletonBase<InputManager>.Instance.EnableAndroidBackButton(true);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnBackClicked();
        }
    }

    public void ShowOpponentLeftScreen(bool showWinMessage)
    {
        mainText.text = SingletonBase<LocalizationManager>.Instance.GetString("opponent_left");
        mainText.font = SingletonBase<LocalizationManager>.Instance.GetCurrentFontFamily();

        if (_countdown != null) StopCoroutine(_countdown);
        _countdown = StartCoroutine(CountdownToMatchmaking(5f));

        // The win message shows only when it is requested and the object exists.
        if(showWinMessage == true && winText != null)
        {
            Text winTextComponent = winText.GetComponent<Text>();

            winTextComponent.text = SingletonBase<LocalizationManager>.Instance.GetString("you_win");
            winTextComponent.font = SingletonBase<LocalizationManager>.Instance.GetCurrentFontFamily();

            winText.SetActive(true);
            winTextComponent.color = new Color32(0x43, 0xA7, 0xF8, 0xFF);
        }
    }

    public void ShowDefaultScreen()
    {
        mainText.text = SingletonBase<LocalizationManager>.Instance.GetString("waiting_opponent");
        subText.text = SingletonBase<LocalizationManager>.Instance.GetString("use_same_wifi");

        mainText.font = SingletonBase<LocalizationManager>.Instance.GetCurrentFontFamily();
        subText.font = SingletonBase<LocalizationManager>.Instance.GetCurrentFontFamily();

        if(downloadButton != null)
        {
            downloadButton.SetActive(false);
        }

        if (winText != null)
        {
            winText.SetActive(false);
        }
    }

    public void ShowReadyToReplayScreen()
    {
        mainText.text = SingletonBase<LocalizationManager>.Instance.GetString("waiting_opponent");
        mainText.font = SingletonBase<LocalizationManager>.Instance.GetCurrentFontFamily();

        subText.text = string.Empty;

        if (readyIcon != null)
        {
            readyIcon.SetActive(true);
        }
    }

    public void ShowVersionMismatchScreen()
    {
        mainText.text = SingletonBase<LocalizationManager>.Instance.GetString("update_required");
        mainText.font = SingletonBase<LocalizationManager>.Instance.GetCurrentFontFamily();

        subText.text = SingletonBase<LocalizationManager>.Instance.GetString("download");
        subText.font = SingletonBase<LocalizationManager>.Instance.GetCurrentFontFamily();

        if(downloadButton != null)
        {
            downloadButton.SetActive(true);
        }
    }

    public void ShowDisconnectedScreen()
    {
        mainText.text = SingletonBase<LocalizationManager>.Instance.GetString("network_error");
        mainText.font = SingletonBase<LocalizationManager>.Instance.GetCurrentFontFamily();

        if (_countdown != null) StopCoroutine(_countdown);
        _countdown = StartCoroutine(CountdownToMatchmaking(5f));
    }

    public void OnclickDownload()
    {
        Application.OpenURL("market://details?id=com.example.game");
    }

    public void OnBackClicked()
    {
        if(_backClickedAlready == false)
        {
            StartCoroutine(GoBack());
            _backClickedAlready = true;
        }
    }

    IEnumerator GoBack()
    {
        // The opponent is told only inside the Game scene. The host sends an RPC and a client
        // sends a command, followed by a half-second unscaled wait before the connection is
        // stopped.
        if ( NetworkManager.networkSceneName.Equals("Game") )
        {
            MyNetworkManager.disconnectionInfo.disconnectedMyself = true;

            if ( NetworkServer.active )
            {
                SingletonBase<GameManager>.Instance.multiplayerSettings.player.RpcOpponentLeft(true);
            }
            else
            {
                SingletonBase<GameManager>.Instance.multiplayerSettings.player.CmdOpponentLeft(true);
            }

            yield return StartCoroutine(CoroutineUtils.WaitForUnscaledSeconds(0.5f));
        }

        // Host and client are checked separately, so either role gets shut down.
        if ( NetworkServer.active )
        {
            NetworkManager.singleton.StopHost();
        }
        if ( NetworkClient.active )
        {
            NetworkManager.singleton.StopClient();
        }

        NetworkConnector networkConnector =
        SingletonBase<GameManager>.Instance.GetComponent<NetworkConnector>();

        // Matchmaking and the transport are stopped only if the transport was started, but the
        // flag is cleared either way.
        if (networkConnector.networkTransportStarted)
        {
            SingletonBase<GameManager>.Instance.GetComponent<NetworkConnector>().StopMatchmaking();

            NetworkTransport.Shutdown();
        }

        networkConnector.networkTransportStarted = false;
        gameObject.SetActive(false);
    }

    IEnumerator CountdownToMatchmaking(float n)
    {
        // The text is set before the decrement, so with n = 5 it reads 5 until n drops to 4 or
        // below, and reads 1 during the last second. Unscaled time keeps the countdown independent
        // of Time.timeScale.
        while( n > 0f )
        {
            subText.text = SingletonBase<LocalizationManager>.Instance.GetFormattedString("searching_opponent_in_x_seconds",
                                                                                            Mathf.Ceil(n).ToString());
            subText.font = SingletonBase<LocalizationManager>.Instance.GetCurrentFontFamily();
            yield return null;
            n -= Time.unscaledDeltaTime;
        }

        ShowDefaultScreen();

        GameManager gm = SingletonBase<GameManager>.Instance;

        // Resets the level to 0 and the mode to Multiplayer before FindGame receives this screen's
        // object.
        gm.matchSettings.level = 0;
        gm.selectedGameMode = Utils.GameMode.Multiplayer;
        gm.GetComponent<NetworkConnector>().FindGame(gameObject);
    }

    #region Debug		
    /// <summary>
    /// Both debug entries stop matchmaking and restart the transport before starting a host or
    /// client directly.
    /// </summary>
    public void OnDebugStartHostClicked()
    {
        SingletonBase<GameManager>.Instance.GetComponent<NetworkConnector>().StopMatchmaking();
        NetworkTransport.Shutdown();
        NetworkTransport.Init();
        NetworkManager.singleton.StartHost();    
    }

    public void OnDebugStartClientClicked()
    {
        SingletonBase<GameManager>.Instance.GetComponent<NetworkConnector>().StopMatchmaking();
        NetworkTransport.Shutdown();
        NetworkTransport.Init();
        NetworkManager.singleton.StartClient();
    }
    #endregion
}
