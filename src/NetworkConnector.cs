using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Finds an online opponent on the local network, on the GameManager object: it listens for a
/// game broadcast by another player and joins it, or, when none is heard within the search time,
/// hosts a game and broadcasts it until an opponent has joined.
/// </summary>
public class NetworkConnector : NetworkDiscovery
{
    // Seconds of listening before hosting, picked at random in this range so that two players who
    // start searching together do not both end up hosting.
    public float minSearchTime = 2f;
    public float maxSearchTime = 5f;

    // Set when this connector started the network transport; only then is it shut down again.
    public bool networkTransportStarted;

    private GameObject _infoScreen;
    private Coroutine _matchmaking;
    private bool _listening;
    private bool _discoveryRunning;

    public void FindGame(GameObject infoScreen)
    {
        StopMatchmaking();
        _infoScreen = infoScreen;
        if (!networkTransportStarted)
        {
            NetworkTransport.Init();
            networkTransportStarted = true;
        }
        broadcastData = GameSignature();
        Initialize();
        _discoveryRunning = StartAsClient();
        _listening = true;
        _matchmaking = StartCoroutine(HostWhenNoneFound());
    }

    /// <summary>
    /// Stops listening and broadcasting. After a lost connection (connectionLost), a search screen
    /// that is still open shows the error and searches again after its countdown.
    /// </summary>
    public void StopMatchmaking(bool connectionLost = false)
    {
        if (_matchmaking != null)
        {
            StopCoroutine(_matchmaking);
            _matchmaking = null;
        }
        _listening = false;
        StopDiscovery();

        if (connectionLost && !MyNetworkManager.disconnectionInfo.disconnectedMyself && _infoScreen != null && _infoScreen.activeInHierarchy)
        {
            _infoScreen.GetComponent<MultiplayerInfoScreen>().ShowDisconnectedScreen();
        }
    }

    /// <summary>
    /// A game of the other online mode is passed over; one of this mode made by another version of
    /// the game cannot be played, and the player is asked to update.
    /// </summary>
    public override void OnReceivedBroadcast(string fromAddress, string data)
    {
        if (!_listening)
        {
            return;
        }
        string[] game = data.Split('|');
        string[] mine = GameSignature().Split('|');
        if (game.Length != 2 || game[0] != mine[0])
        {
            return;
        }
        if (game[1] != mine[1])
        {
            StopMatchmaking();
            _infoScreen.GetComponent<MultiplayerInfoScreen>().ShowVersionMismatchScreen();
            return;
        }

        StopMatchmaking();
        NetworkManager.singleton.networkAddress = fromAddress;
        NetworkManager.singleton.StartClient();
        _matchmaking = StartCoroutine(ReadyInLobby());
    }

    private IEnumerator HostWhenNoneFound()
    {
        yield return StartCoroutine(CoroutineUtils.WaitForUnscaledSeconds(Random.Range(minSearchTime, maxSearchTime)));
        _listening = false;
        StopDiscovery();

        NetworkManager.singleton.StartHost();
        yield return StartCoroutine(ReadyInLobby());
        _discoveryRunning = StartAsServer();
        // The host's own connection is the first; a second one is the opponent.
        while (NetworkServer.active && NetworkServer.connections.Count(c => c != null) < 2)
        {
            yield return null;
        }
        StopDiscovery();
        _matchmaking = null;
    }

    /// <summary>
    /// Nothing is chosen in the lobby, so the local lobby player is ready as soon as it exists (a
    /// client's arrives once it has connected); the play scene loads when the opponent's is too.
    /// </summary>
    private IEnumerator ReadyInLobby()
    {
        NetworkLobbyPlayer mine = null;
        while (mine == null && NetworkClient.active)
        {
            mine = ClientScene.localPlayers.Where(p => p.gameObject != null)
                .Select(p => p.gameObject.GetComponent<NetworkLobbyPlayer>()).FirstOrDefault(p => p != null);
            if (mine == null)
            {
                yield return null;
            }
        }
        if (mine != null)
        {
            mine.SendReadyToBeginMessage();
        }
    }

    private void StopDiscovery()
    {
        if (_discoveryRunning)
        {
            StopBroadcast();
            _discoveryRunning = false;
        }
    }

    /// <summary>
    /// The online mode and the game version, e.g. "Football|1.0".
    /// </summary>
    private static string GameSignature()
    {
        return SingletonBase<GameManager>.Instance.multiplayerSettings.multiplayerMode + "|" + CurrentBundleVersion.version;
    }
}
