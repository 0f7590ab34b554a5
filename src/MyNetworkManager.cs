using UnityEngine.Networking;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Utils;

/// <summary>
/// Lobby manager that keeps the match's player lists and disconnection state in statics, so any
/// code can read them without holding this instance.
/// </summary>
public class MyNetworkManager : NetworkLobbyManager
{
    // This happens when a NetworkManager OnLobby disconnection callback occurs
	public static DisconnectionInfo disconnectionInfo;
    // This is set when the host player is created
    private static Multiplayer hostPlayer;
    // If weird things happen, this will allow to ping an exclamation point over the debug overlay
    private bool networkProblemsDetected;
    [SerializeField]
    private float networkProblemFlagDisplayTime = 3;
    private float networkProblemTimer;

    /// <summary>
    /// Both lists are replaced, not cleared, by Init, so a reference taken earlier through Players
    /// or ClientPlayers keeps the old contents.
    /// </summary>
    private static List<Multiplayer> players = new List<Multiplayer>();
    private static List<Multiplayer> clientPlayers = new List<Multiplayer>();
    

    #region Singleton
    public static List<Multiplayer> Players
    {
        get { return players; }
    }
    public static List<Multiplayer> ClientPlayers
    {
        get { return clientPlayers; }
    }
    public static Multiplayer HostPlayer
    {
        get { return hostPlayer; }
        set { hostPlayer = value; }
    }
    #endregion Singleton

    public override void OnLobbyStartHost ()
	{
		base.OnLobbyStartHost ();
		//Host has launched his server and is waiting for an opponent
		SingletonBase<GameManager>.Instance.multiplayerSettings.isHost = true;
	}

	public override void OnLobbyStartClient(NetworkClient client)
	{
		base.OnLobbyStartClient(client);
		//I joined an existing game as a client
		SingletonBase<GameManager>.Instance.matchSettings.gameMode = Utils.GameMode.Multiplayer;
	}

	public override void OnLobbyClientSceneChanged (NetworkConnection conn)
	{
		base.OnLobbyClientSceneChanged (conn);
		if(NetworkManager.networkSceneName.Equals("Game"))
		{
            //Load gameplay scene
            SingletonBase<GameManager>.Instance.activeScene = Utils.Scenes.Main;
			
		}else if(NetworkManager.networkSceneName.Equals("Menu"))
		{
			if(NetworkServer.active)
            {
                //Host going back to main menu after I got disconnected
                if (disconnectionInfo.disconnectedMyself || disconnectionInfo.error == MultiplayerErrors.OpponentLeftMidGame)
				{
                    string multiplayer_screen = "WIFI";
		            GameManager gm = SingletonBase<GameManager>.Instance;
				    if(gm.multiplayerSettings.multiplayerMode == GameManager.MultiplayerMode.Football)
				    {
					    multiplayer_screen = "WIFI_SOCCER";
				    }
				}
			}
		}
	}

	/// <summary>
	/// Ready only with at least two players and every one initialized. A single initialized player
	/// still returns false.
	/// </summary>
	public static bool AllPlayersLoaded()
	{
		//This function makes sure that all players in the game have the 'isInitialized' set to true. This flag is set in the multiplayer object when it's ready (which means lobby is loaded and settings were updated with OnPlayerSettingsChange)
		if (players.Count<2 || players.Where(x=>x.isInitialized).Count() < players.Count) {
			return false;
		}
			
		return true;
	}

	/// <summary>
	/// Yields once per frame and never ends on its own while fewer than two players exist.
	/// </summary>
	public static IEnumerator WaitForPlayersToInitialize()
	{
        while (!AllPlayersLoaded())
        {
            yield return null;
        }
	}

    /// <summary>
    /// Every game player goes into players. Connection id 0 is the host's local connection, so only
    /// remote players are added to clientPlayers.
    /// </summary>
    public override GameObject OnLobbyServerCreateGamePlayer(NetworkConnection conn, short playerControllerId)
    {
        GameObject gamePlayerGameObject = Instantiate(gamePlayerPrefab, Vector3.zero, Quaternion.identity);
        Multiplayer multiplayer = gamePlayerGameObject.GetComponent<Multiplayer>();

        players.Add(multiplayer);
        if(conn.connectionId > 0)
        {
            clientPlayers.Add(multiplayer);
        }
        return gamePlayerGameObject;
    }

    public override GameObject OnLobbyServerCreateLobbyPlayer(NetworkConnection conn, short playerControllerId)
    {
        return Instantiate(this.lobbyPlayerPrefab.gameObject);
    }

	public override void OnLobbyClientConnect(NetworkConnection conn)
	{
		base.OnLobbyClientConnect(conn);
	}
    
    private void StopSearching()
    {
        SingletonBase<GameManager>.Instance.GetComponent<NetworkConnector>().StopMatchmaking(true);
    }

	/// <summary>
	/// DisconnectionHappened runs before StopClient so its state is recorded while the connection
	/// is still being torn down.
	/// </summary>
	public override void OnLobbyClientDisconnect(NetworkConnection conn)
	{
		//Client received a Disconnect message from the Server
        DisconnectionHappened();
        NetworkManager.singleton.StopClient();
	}
    
	/// <summary>
	/// This order matters: DisconnectionHappened reads NetworkServer.active into wasHost, and after
	/// StopHost that would read false.
	/// </summary>
	public override void OnLobbyServerDisconnect(NetworkConnection conn)
	{
		//Server received a Disconnect message from a client
        DisconnectionHappened();
        NetworkManager.singleton.StopHost();
	}

	
	public override void OnLobbyStopHost ()
	{
		//This means Server has been stopped on your side, returning to main menu
		Init();
	}

	public override void OnLobbyStopClient ()
	{
		//Stop client has been called, returning to main menu
		Init();
	}

	/// <summary>
	/// Resets the lists and the multiplayer settings whenever the host or client stops, so the next
	/// match starts empty.
	/// </summary>
	private void Init()
	{
		players = new List<Multiplayer>();
		clientPlayers = new List<Multiplayer>();
        SingletonBase<GameManager>.Instance.multiplayerSettings = new GameManager.MultiplayerSettings();
	}

    private void DisconnectionHappened()
    {
        // If the disconnection was not yours (external error), then everything went too bad... Force back to 2P menu
        if (!disconnectionInfo.disconnectedMyself)
        {
            GameManager gm = SingletonBase<GameManager>.Instance;
            gm.initialMenuOrder.Clear();
            gm.initialMenuOrder.Add(Utils.Menus.Main);
            gm.initialMenuOrder.Add(Utils.Menus.ModeSelection2P);
        }

        StopSearching();
        // Only the two opponent-left errors are kept; any other cause, including none, is reported
        // as NetworkProblem.
        if (disconnectionInfo.error != MultiplayerErrors.OpponentLeft && disconnectionInfo.error != MultiplayerErrors.OpponentLeftMidGame)
        {
            disconnectionInfo.error = MultiplayerErrors.NetworkProblem;
        }
        disconnectionInfo.wasHost = NetworkServer.active;
    }

    #region Network problem detection
    public bool NetworkProblemsDetected
    {
        get { return networkProblemsDetected; }
        // Assigning false does nothing; the flag is lowered only when the coroutine's timer runs
        // out. A second true while raised just restarts the timer instead of starting another
        // coroutine.
        set 
        {
            if (value)
            {
                // If was already raised (not yet lowered), keep raised for X mroe seconds
                if (networkProblemsDetected)
                {
                    networkProblemTimer = networkProblemFlagDisplayTime;
                }
                else
                {
                    StartCoroutine(RaiseNetworkProblemFlag());
                }
            }
        }
    }

    /// <summary>
    /// Holds the flag for networkProblemFlagDisplayTime seconds of frame time, e.g. 3 s with the
    /// default, then lowers it.
    /// </summary>
    private IEnumerator RaiseNetworkProblemFlag()
    {
        networkProblemTimer = networkProblemFlagDisplayTime;
        networkProblemsDetected = true;
        while (networkProblemTimer > 0)
        {
            yield return null;
            networkProblemTimer -= Time.deltaTime;
        }
        networkProblemsDetected = false;
    }
    #endregion Network problem detection
}
