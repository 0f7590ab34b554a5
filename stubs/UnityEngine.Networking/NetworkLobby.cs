// Stands in for UNET's NetworkLobbyManager and NetworkLobbyPlayer: a lobby player per connection in
// the lobby scene; when every lobby player is ready (and at least minPlayers) the server changes to
// the play scene, and each connection's lobby player is replaced by a game player there.
using System;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking
{
    [AddComponentMenu("Network/NetworkLobbyManager")]
    public class NetworkLobbyManager : NetworkManager
    {
        /// <summary>
        /// Read-only here and fixed at 4, whereas UNET's maxPlayers defaults to 4 but can be set,
        /// so in this stub the full-lobby check in OnServerConnect and the slot array made by
        /// MakeSlots always use 4.
        /// </summary>
        public int maxPlayers { get; } = 4;
        /// <summary>
        /// Read-only here and fixed at 1, unlike UNET's settable maxPlayersPerConnection, so
        /// OnServerAddPlayer in this stub turns away any second player a connection asks for.
        /// </summary>
        public int maxPlayersPerConnection { get; } = 1;
        public int minPlayers { get; set; }
        public NetworkLobbyPlayer lobbyPlayerPrefab { get; set; }
        public GameObject gamePlayerPrefab { get; set; }
        public string lobbyScene { get; set; } = "";
        public string playScene { get; set; } = "";

        [NonSerialized] public NetworkLobbyPlayer[] lobbySlots = new NetworkLobbyPlayer[0];

        static bool InScene(string name) { return !string.IsNullOrEmpty(name) && SceneManager.GetActiveScene().name == name; }

        void MakeSlots() { if (lobbySlots.Length == 0) lobbySlots = new NetworkLobbyPlayer[maxPlayers]; }

        // ---- Server ----

        public override void OnStartHost() { OnLobbyStartHost(); }
        public override void OnStopHost() { OnLobbyStopHost(); }

        public override void OnStartServer()
        {
            if (string.IsNullOrEmpty(lobbyScene)) Debug.LogError("NetworkLobbyManager LobbyScene is empty. Set the LobbyScene in the inspector for the NetworkLobbyMangaer");
            if (string.IsNullOrEmpty(playScene)) Debug.LogError("NetworkLobbyManager PlayScene is empty. Set the PlayScene in the inspector for the NetworkLobbyMangaer");
            MakeSlots();
            OnLobbyStartServer();
        }

        /// <summary>A connection is turned away when the lobby is full or the server has left the lobby scene.</summary>
        public override void OnServerConnect(NetworkConnection conn)
        {
            if (numPlayers >= maxPlayers || (!string.IsNullOrEmpty(lobbyScene) && !InScene(lobbyScene)))
            {
                conn.Disconnect();
                return;
            }
            base.OnServerConnect(conn);
            OnLobbyServerConnect(conn);
        }

        public override void OnServerDisconnect(NetworkConnection conn)
        {
            var own = Enumerable.Range(0, lobbySlots.Length)
                .Where(i => lobbySlots[i] != null && lobbySlots[i].connectionToClient == conn).ToArray();
            NetworkLobbyPlayer[] players = own.Select(i => lobbySlots[i]).ToArray();
            base.OnServerDisconnect(conn);
            foreach (int i in own) lobbySlots[i] = null;
            foreach (NetworkLobbyPlayer p in players) if (p != null) NetworkServer.Destroy(p.gameObject);
            OnLobbyServerDisconnect(conn);
        }

        /// <summary>In the lobby scene each connection gets a lobby player in a free slot.</summary>
        public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
        {
            if (!string.IsNullOrEmpty(lobbyScene) && !InScene(lobbyScene)) return;
            if (conn.playerControllers.Count(p => p.IsValid && p.gameObject != null) >= maxPlayersPerConnection)
            {
                Debug.LogWarning("NetworkLobbyManager no more players for this connection.");
                return;
            }
            MakeSlots();
            int slot = Array.FindIndex(lobbySlots, p => p == null);
            if (slot < 0)
            {
                Debug.LogWarning("NetworkLobbyManager no space for more players");
                return;
            }
            GameObject go = OnLobbyServerCreateLobbyPlayer(conn, playerControllerId);
            if (go == null)
            {
                if (lobbyPlayerPrefab == null)
                {
                    Debug.LogError("NetworkLobbyManager no LobbyPlayer prefab is registered. Please add a LobbyPlayer prefab.");
                    return;
                }
                go = Instantiate(lobbyPlayerPrefab.gameObject, Vector3.zero, Quaternion.identity);
            }
            var player = go.GetComponent<NetworkLobbyPlayer>();
            if (player == null)
            {
                Debug.LogError("NetworkLobbyManager the lobby player object has no NetworkLobbyPlayer component: " + go.name);
                return;
            }
            player.slot = (byte)slot;
            lobbySlots[slot] = player;
            DontDestroyOnLoad(go);
            NetworkServer.AddPlayerForConnection(conn, go, playerControllerId);
            if (NetworkServer.localClientActive) player.OnClientEnterLobby();
        }

        /// <summary>In the play scene a ready connection's lobby player is replaced by a game player.</summary>
        public override void OnServerReady(NetworkConnection conn)
        {
            base.OnServerReady(conn);
            if (!InScene(playScene)) return;
            foreach (PlayerController p in conn.playerControllers.ToArray())
                if (p.gameObject != null && p.gameObject.GetComponent<NetworkLobbyPlayer>() != null) SceneLoadedForPlayer(conn, p.gameObject);
        }

        void SceneLoadedForPlayer(NetworkConnection conn, GameObject lobbyPlayer)
        {
            short controllerId = lobbyPlayer.GetComponent<NetworkIdentity>().playerControllerId;
            GameObject gamePlayer = OnLobbyServerCreateGamePlayer(conn, controllerId);
            if (gamePlayer == null)
            {
                if (gamePlayerPrefab == null)
                {
                    Debug.LogError("NetworkLobbyManager gamePlayerPrefab is empty");
                    return;
                }
                gamePlayer = Instantiate(gamePlayerPrefab, Vector3.zero, Quaternion.identity);
            }
            if (!OnLobbyServerSceneLoadedForPlayer(lobbyPlayer, gamePlayer)) return;
            NetworkServer.ReplacePlayerForConnection(conn, gamePlayer, controllerId);
        }

        public override void OnServerSceneChanged(string sceneName) { OnLobbyServerSceneChanged(sceneName); }

        /// <summary>Going back to the lobby scene makes the lobby players the players again, not ready.</summary>
        public override void ServerChangeScene(string sceneName)
        {
            if (sceneName == lobbyScene)
            {
                foreach (NetworkLobbyPlayer player in lobbySlots.Where(p => p != null).ToArray())
                {
                    player.readyToBegin = false;
                    NetworkConnection conn = player.connectionToClient;
                    short id = player.playerControllerId;
                    PlayerController current = conn == null ? null : conn.GetPlayer(id);
                    if (conn != null && conn.isConnected && (current == null || current.gameObject != player.gameObject))
                        NetworkServer.ReplacePlayerForConnection(conn, player.gameObject, id);
                }
            }
            base.ServerChangeScene(sceneName);
        }

        internal void ServerReadyToBegin(NetworkLobbyPlayer player, bool ready)
        {
            player.readyToBegin = ready;
            if (NetworkServer.localClientActive) player.OnClientReady(ready);
            CheckReadyToBegin();
        }

        internal void PeerReadyToBegin(NetworkConnection conn)
        {
            NetworkLobbyPlayer player = lobbySlots.FirstOrDefault(p => p != null && p.connectionToClient == conn);
            if (player != null) ServerReadyToBegin(player, true);
        }

        void CheckReadyToBegin()
        {
            if (!string.IsNullOrEmpty(lobbyScene) && !InScene(lobbyScene)) return;
            NetworkLobbyPlayer[] players = lobbySlots.Where(p => p != null).ToArray();
            int ready = players.Count(p => p.readyToBegin);
            if (players.Length == 0 || ready < players.Length || (minPlayers > 0 && ready < minPlayers)) return;
            OnLobbyServerPlayersReady();
        }

        // ---- Client ----

        public override void OnStartClient(NetworkClient lobbyClient)
        {
            MakeSlots();
            if (lobbyPlayerPrefab != null) ClientScene.RegisterIfValid(lobbyPlayerPrefab.gameObject);
            ClientScene.RegisterIfValid(gamePlayerPrefab);
            OnLobbyStartClient(lobbyClient);
        }

        public override void OnStopClient()
        {
            OnLobbyStopClient();
            CallOnClientExitLobby();
        }

        public override void OnClientConnect(NetworkConnection conn)
        {
            OnLobbyClientConnect(conn);
            CallOnClientEnterLobby();
            base.OnClientConnect(conn);
        }

        /// <summary>OnLobbyClientDisconnect runs first; the client is then stopped unless that already happened.</summary>
        public override void OnClientDisconnect(NetworkConnection conn)
        {
            OnLobbyClientDisconnect(conn);
            if (client != null) base.OnClientDisconnect(conn);
        }

        public override void OnClientSceneChanged(NetworkConnection conn)
        {
            if (InScene(lobbyScene)) { if (IsClientConnected()) CallOnClientEnterLobby(); }
            else CallOnClientExitLobby();
            base.OnClientSceneChanged(conn);
            OnLobbyClientSceneChanged(conn);
        }

        void CallOnClientEnterLobby()
        {
            OnLobbyClientEnter();
            foreach (NetworkLobbyPlayer player in lobbySlots.Where(p => p != null).ToArray())
            {
                player.readyToBegin = false;
                player.OnClientEnterLobby();
            }
        }

        void CallOnClientExitLobby()
        {
            OnLobbyClientExit();
            foreach (NetworkLobbyPlayer player in lobbySlots.Where(p => p != null).ToArray()) player.OnClientExitLobby();
        }

        // ---- Lobby callbacks ----

        public virtual void OnLobbyStartHost() { }
        public virtual void OnLobbyStopHost() { }
        public virtual void OnLobbyStartServer() { }
        public virtual void OnLobbyServerConnect(NetworkConnection conn) { }
        public virtual void OnLobbyServerDisconnect(NetworkConnection conn) { }
        public virtual void OnLobbyServerSceneChanged(string sceneName) { }
        public virtual GameObject OnLobbyServerCreateLobbyPlayer(NetworkConnection conn, short playerControllerId) { return null; }
        public virtual GameObject OnLobbyServerCreateGamePlayer(NetworkConnection conn, short playerControllerId) { return null; }
        public virtual bool OnLobbyServerSceneLoadedForPlayer(GameObject lobbyPlayer, GameObject gamePlayer) { return true; }
        public virtual void OnLobbyServerPlayersReady() { ServerChangeScene(playScene); }
        public virtual void OnLobbyClientEnter() { }
        public virtual void OnLobbyClientExit() { }
        public virtual void OnLobbyClientConnect(NetworkConnection conn) { }
        public virtual void OnLobbyClientDisconnect(NetworkConnection conn) { }
        public virtual void OnLobbyStartClient(NetworkClient lobbyClient) { }
        public virtual void OnLobbyStopClient() { }
        public virtual void OnLobbyClientSceneChanged(NetworkConnection conn) { }
    }

    [DisallowMultipleComponent]
    [AddComponentMenu("Network/NetworkLobbyPlayer")]
    public class NetworkLobbyPlayer : NetworkBehaviour
    {
        [SyncVar] byte m_Slot;
        [SyncVar] bool m_ReadyToBegin;

        public byte slot { get { return m_Slot; } set { m_Slot = value; } }
        public bool readyToBegin { get { return m_ReadyToBegin; } set { m_ReadyToBegin = value; } }

        /// <summary>Tells the server this player is ready to start; when all are, the play scene loads.</summary>
        public void SendReadyToBeginMessage() { SendReady(true); }

        void SendReady(bool ready)
        {
            var lobby = (Net.manager ?? NetworkManager.singleton) as NetworkLobbyManager;
            if (lobby == null) return;
            if (NetworkServer.active) lobby.ServerReadyToBegin(this, ready);
            else Remote.ReadyToBegin(lobby, this, ready);
        }

        public virtual void OnClientEnterLobby() { }
        public virtual void OnClientExitLobby() { }
        public virtual void OnClientReady(bool readyState) { }
    }
}
