// Stands in for UNET's NetworkManager: starts and stops host, server and client in this process,
// changes the network scene, and calls its virtual callbacks in UNET's order.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking
{
    [AddComponentMenu("Network/NetworkManager")]
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;
        /// <summary>The scene the server is in, as the last network scene change set it.</summary>
        public static string networkSceneName = "";

        static NetworkManager() { Net.Hook(); }

        public string networkAddress { get; set; } = "localhost";
        /// <summary>
        /// Read-only here and fixed at 7777, whereas UNET's networkPort has the same default but
        /// can be set, so StartClient always connects on 7777.
        /// </summary>
        public int networkPort { get; } = 7777;
        /// <summary>
        /// Fixed at true in this stub, unlike UNET's settable dontDestroyOnLoad, so
        /// InitializeSingleton always takes the branch that destroys a second manager and keeps the
        /// first across scene loads.
        /// </summary>
        public new bool dontDestroyOnLoad { get; } = true;
        /// <summary>
        /// Fixed at true here, while UNET lets autoCreatePlayer be turned off, so OnClientConnect
        /// and OnClientSceneChanged always go on to ask for player 0.
        /// </summary>
        public bool autoCreatePlayer { get; } = true;
        /// <summary>
        /// Has no setter in this stub and so stays null, unlike UNET's settable playerPrefab; the
        /// base OnServerAddPlayer therefore always stops at its first error, and
        /// RegisterClientPrefabs passes null.
        /// </summary>
        public GameObject playerPrefab { get; }
        public List<GameObject> spawnPrefabs { get; } = new List<GameObject>();
        public string offlineScene { get; set; } = "";
        /// <summary>
        /// Fixed empty here, unlike UNET's settable onlineScene, so StartServer never changes to an
        /// online scene.
        /// </summary>
        public string onlineScene { get; } = "";

        [NonSerialized] public NetworkClient client;

        public int numPlayers
        {
            get
            {
                return NetworkServer.connections.Where(c => c != null)
                    .Sum(c => c.playerControllers.Count(p => p.IsValid && p.gameObject != null));
            }
        }

        public bool IsClientConnected() { return client != null && client.isConnected; }

        void Awake() { InitializeSingleton(); }

        void InitializeSingleton()
        {
            if (singleton != null && singleton == this) return;
            if (dontDestroyOnLoad)
            {
                if (singleton != null)
                {
                    Debug.Log("Multiple NetworkManagers detected in the scene. Only one NetworkManager can exist at a time. The duplicate NetworkManager will not be used.");
                    Destroy(gameObject);
                    return;
                }
                singleton = this;
                DontDestroyOnLoad(gameObject);
            }
            else singleton = this;
        }

        internal static void ResetAll()
        {
            singleton = null;
            networkSceneName = "";
        }

        // ---- Starting and stopping ----

        public bool StartServer()
        {
            InitializeSingleton();
            if (NetworkServer.active)
            {
                Debug.LogError("StartServer listen failed: a server is already running.");
                return false;
            }
            Net.manager = this;
            NetworkServer.Start();
            OnStartServer();
            string loaded = SceneManager.GetActiveScene().name;
            if (!string.IsNullOrEmpty(onlineScene) && onlineScene != loaded && onlineScene != offlineScene) ServerChangeScene(onlineScene);
            return true;
        }

        /// <summary>A server with this process's own client on connection 0; the client connects and asks for its player at once.</summary>
        public virtual NetworkClient StartHost()
        {
            OnStartHost();
            if (!StartServer()) return null;
            NetworkConnection serverSide = NetworkServer.AddLocalConnection();
            client = new NetworkClient { manager = this };
            client.ConnectLocal(serverSide);
            RegisterClientPrefabs();
            Net.Deliver(() => OnServerConnect(serverSide));
            NetworkClient local = client;
            OnStartClient(local);
            if (local.isConnected) Net.Deliver(() => OnClientConnect(local.connection));
            return local;
        }

        /// <summary>Connects to networkAddress; the connection is made on a later frame (see NetworkClient.Connect).</summary>
        public NetworkClient StartClient()
        {
            InitializeSingleton();
            Net.manager = this;
            client = new NetworkClient { manager = this };
            RegisterClientPrefabs();
            client.Connect(networkAddress, networkPort);
            OnStartClient(client);
            return client;
        }

        void RegisterClientPrefabs()
        {
            ClientScene.RegisterIfValid(playerPrefab);
            foreach (GameObject prefab in spawnPrefabs) ClientScene.RegisterIfValid(prefab);
        }

        public void StopHost()
        {
            OnStopHost();
            StopServer();
            StopClient();
        }

        public void StopServer()
        {
            if (!NetworkServer.active) return;
            OnStopServer();
            NetworkServer.Shutdown();
            networkSceneName = "";
            if (!string.IsNullOrEmpty(offlineScene))
            {
                networkSceneName = offlineScene;
                SceneManager.LoadScene(offlineScene);
            }
        }

        public void StopClient()
        {
            OnStopClient();
            if (client != null)
            {
                client.Shutdown();
                client = null;
            }
            ClientScene.DestroyAllClientObjects();
            ClientScene.Clear();
            if (!string.IsNullOrEmpty(offlineScene))
            {
                networkSceneName = offlineScene;
                SceneManager.LoadScene(offlineScene);
            }
        }

        /// <summary>Every client becomes not ready and the scene loads next frame; OnServerSceneChanged and OnClientSceneChanged follow.</summary>
        public virtual void ServerChangeScene(string newSceneName)
        {
            if (string.IsNullOrEmpty(newSceneName))
            {
                Debug.LogError("ServerChangeScene empty scene name");
                return;
            }
            NetworkServer.SetAllClientsNotReady();
            networkSceneName = newSceneName;
            Net.loadingScene = newSceneName;
            SceneManager.LoadScene(newSceneName);
        }

        /// <summary>A network scene has loaded: the server side first, then this client, then the remote peer reports ready.</summary>
        internal void FinishLoadScene()
        {
            if (NetworkServer.active) Net.Deliver(() => OnServerSceneChanged(networkSceneName));
            if (client != null && client.isConnected)
            {
                NetworkConnection conn = client.connection;
                Net.Deliver(() => OnClientSceneChanged(conn));
            }
            NetworkConnection peer = Remote.peer;
            if (NetworkServer.active && peer != null && peer.isConnected) Net.Deliver(() => OnServerReady(peer));
        }

        // ---- Callbacks ----

        public virtual void OnStartHost() { }
        public virtual void OnStartServer() { }
        public virtual void OnStartClient(NetworkClient client) { }
        public virtual void OnStopHost() { }
        public virtual void OnStopServer() { }
        public virtual void OnStopClient() { }

        public virtual void OnServerConnect(NetworkConnection conn) { }
        public virtual void OnServerDisconnect(NetworkConnection conn) { NetworkServer.DestroyPlayersForConnection(conn); }
        public virtual void OnServerReady(NetworkConnection conn) { NetworkServer.SetClientReady(conn); }
        public virtual void OnServerSceneChanged(string sceneName) { }

        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
        {
            if (playerPrefab == null)
            {
                Debug.LogError("The PlayerPrefab is empty on the NetworkManager. Please setup a PlayerPrefab object.");
                return;
            }
            if (playerPrefab.GetComponent<NetworkIdentity>() == null)
            {
                Debug.LogError("The PlayerPrefab does not have a NetworkIdentity. Please add a NetworkIdentity to the player prefab.");
                return;
            }
            if (conn.GetPlayer(playerControllerId) != null)
            {
                Debug.LogError("There is already a player at that playerControllerId for this connections.");
                return;
            }
            var player = Instantiate(playerPrefab, Vector3.zero, Quaternion.identity);
            NetworkServer.AddPlayerForConnection(conn, player, playerControllerId);
        }

        /// <summary>Ready and ask for a player, unless a network scene is still loading (its load does that).</summary>
        public virtual void OnClientConnect(NetworkConnection conn)
        {
            // UNET's OnClientConnect makes this choice from whether an online scene is set, not
            // from a network scene load in progress.
            if (Net.loadingScene != null) return;
            ClientScene.Ready(conn);
            if (autoCreatePlayer) ClientScene.AddPlayer(0);
        }

        public virtual void OnClientDisconnect(NetworkConnection conn) { StopClient(); }

        public virtual void OnClientSceneChanged(NetworkConnection conn)
        {
            ClientScene.Ready(conn);
            if (!autoCreatePlayer) return;
            if (!ClientScene.localPlayers.Any(p => p.IsValid && p.gameObject != null)) ClientScene.AddPlayer(0);
        }
    }
}
