// Stands in for UNET's NetworkClient (a client's link to a server) and ClientScene (the client's
// objects, local players, prefab and spawn-handler tables).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Networking
{
    public delegate GameObject SpawnDelegate(Vector3 position, NetworkHash128 assetId);
    public delegate void UnSpawnDelegate(GameObject spawned);

    public class NetworkClient
    {
        /// <summary>How long a connect attempt waits for a server before it fails (seconds of real time).</summary>
        internal const float ConnectTimeout = 10f;
        static readonly List<NetworkClient> s_Clients = new List<NetworkClient>();

        internal NetworkManager manager;
        bool m_Connecting;
        float m_ConnectDeadline;

        static NetworkClient() { Net.Hook(); }

        public NetworkClient()
        {
            s_Clients.Add(this);
            active = true;
        }

        public static List<NetworkClient> allClients { get { return s_Clients; } }
        public static bool active { get; private set; }

        public NetworkConnection connection { get; private set; }
        public bool isConnected { get { return connection != null && connection.isConnected; } }

        internal void ConnectLocal(NetworkConnection serverSide)
        {
            connection = new NetworkConnection(NetworkConnection.Kind.LocalToServer, serverSide.connectionId);
        }

        /// <summary>
        /// Starts connecting; the answer comes on a later frame. A host that Player.StartRemoteHost
        /// set up accepts; with none, the attempt fails after ConnectTimeout (OnClientDisconnect).
        /// </summary>
        public void Connect(string serverIp, int serverPort)
        {
            connection = new NetworkConnection(NetworkConnection.Kind.RemoteServer, 1);
            connection.SetConnected(false);
            m_Connecting = true;
            m_ConnectDeadline = Time.realtimeSinceStartup + ConnectTimeout;
            NetworkTransport.Init();
        }

        internal static void Tick()
        {
            foreach (NetworkClient c in s_Clients.ToArray()) c.Poll();
        }

        void Poll()
        {
            if (!m_Connecting) return;
            NetworkConnection conn = connection;
            if (Remote.HostAccepts(this))
            {
                m_Connecting = false;
                conn.SetConnected(true);
                Remote.Joined(this);
                NetworkManager m = manager;
                if (m != null) Net.Deliver(() => m.OnClientConnect(conn));
            }
            else if (Time.realtimeSinceStartup >= m_ConnectDeadline)
            {
                m_Connecting = false;
                NetworkManager m = manager;
                if (m != null) Net.Deliver(() => m.OnClientDisconnect(conn));
            }
        }

        public void Disconnect()
        {
            m_Connecting = false;
            if (connection == null || !connection.isConnected) return;
            connection.SetConnected(false);
            connection.isReady = false;
            if (connection.kind == NetworkConnection.Kind.RemoteServer) Remote.ClientLeft(this);
        }

        public void Shutdown()
        {
            Disconnect();
            s_Clients.Remove(this);
            if (s_Clients.Count == 0) active = false;
        }

        internal static void ResetAll()
        {
            s_Clients.Clear();
            active = false;
        }
    }

    public class ClientScene
    {
        static readonly List<PlayerController> s_LocalPlayers = new List<PlayerController>();
        static readonly Dictionary<NetworkInstanceId, NetworkIdentity> s_Objects = new Dictionary<NetworkInstanceId, NetworkIdentity>();
        static readonly Dictionary<NetworkHash128, GameObject> s_Prefabs = new Dictionary<NetworkHash128, GameObject>();
        static readonly Dictionary<NetworkHash128, SpawnDelegate> s_SpawnHandlers = new Dictionary<NetworkHash128, SpawnDelegate>();
        static readonly Dictionary<NetworkHash128, UnSpawnDelegate> s_UnspawnHandlers = new Dictionary<NetworkHash128, UnSpawnDelegate>();
        static bool s_IsReady;
        static NetworkConnection s_ReadyConnection;

        static ClientScene() { Net.Hook(); }

        public static List<PlayerController> localPlayers { get { return s_LocalPlayers; } }
        public static Dictionary<NetworkInstanceId, NetworkIdentity> objects { get { return s_Objects; } }
        internal static bool HasSpawnHandler(NetworkHash128 assetId) { return s_SpawnHandlers.ContainsKey(assetId); }

        /// <summary>Registers a prefab under its own asset id, for spawning on this client.</summary>
        public static void RegisterPrefab(GameObject prefab)
        {
            NetworkIdentity id = PrefabIdentity(prefab);
            if (id == null) return;
            if (!id.assetId.IsValid())
            {
                Debug.LogError("RegisterPrefab game object " + prefab.name + " has no prefab. Use RegisterSpawnHandler() instead?");
                return;
            }
            s_Prefabs[id.assetId] = prefab;
        }

        /// <summary>Registers an object (a prefab or one made at run time) under the given asset id, which it takes.</summary>
        public static void RegisterPrefab(GameObject prefab, NetworkHash128 newAssetId)
        {
            NetworkIdentity id = PrefabIdentity(prefab);
            if (id == null) return;
            id.SetDynamicAssetId(newAssetId);
            s_Prefabs[newAssetId] = prefab;
        }

        /// <summary>Registers spawn and unspawn handlers under the prefab's own asset id.</summary>
        public static void RegisterPrefab(GameObject prefab, SpawnDelegate spawnHandler, UnSpawnDelegate unspawnHandler)
        {
            NetworkIdentity id = PrefabIdentity(prefab);
            if (id == null) return;
            if (!id.assetId.IsValid())
            {
                Debug.LogError("RegisterPrefab game object " + prefab.name + " has no prefab. Use RegisterSpawnHandler() instead?");
                return;
            }
            RegisterSpawnHandler(id.assetId, spawnHandler, unspawnHandler);
        }

        public static void RegisterSpawnHandler(NetworkHash128 assetId, SpawnDelegate spawnHandler, UnSpawnDelegate unspawnHandler)
        {
            if (spawnHandler == null || unspawnHandler == null)
            {
                Debug.LogError("RegisterSpawnHandler custom spawn function null for " + assetId);
                return;
            }
            s_SpawnHandlers[assetId] = spawnHandler;
            s_UnspawnHandlers[assetId] = unspawnHandler;
        }

        public static void ClearSpawners()
        {
            s_Prefabs.Clear();
            s_SpawnHandlers.Clear();
            s_UnspawnHandlers.Clear();
        }

        static NetworkIdentity PrefabIdentity(GameObject prefab)
        {
            if (prefab == null)
            {
                Debug.LogError("Could not register prefab because it was null");
                return null;
            }
            var id = prefab.GetComponent<NetworkIdentity>();
            if (id == null) Debug.LogError("Could not register '" + prefab.name + "' since it contains no NetworkIdentity component");
            return id;
        }

        /// <summary>The manager's own prefabs are registered quietly, and only when they carry an asset id.</summary>
        internal static void RegisterIfValid(GameObject prefab)
        {
            NetworkIdentity id = prefab == null ? null : prefab.GetComponent<NetworkIdentity>();
            if (id != null && id.assetId.IsValid()) s_Prefabs[id.assetId] = prefab;
        }

        public static GameObject FindLocalObject(NetworkInstanceId netId)
        {
            NetworkIdentity id;
            return s_Objects.TryGetValue(netId, out id) && id != null ? id.gameObject : null;
        }

        /// <summary>Tells the server this client has loaded its scene and may receive objects.</summary>
        public static bool Ready(NetworkConnection conn)
        {
            if (s_IsReady)
            {
                Debug.LogError("A connection has already been set as ready. There can only be one.");
                return false;
            }
            if (conn == null)
            {
                Debug.LogError("Ready() called with invalid connection object: conn=null");
                return false;
            }
            s_IsReady = true;
            s_ReadyConnection = conn;
            conn.isReady = true;
            if (conn.kind == NetworkConnection.Kind.LocalToServer)
            {
                NetworkManager m = Net.manager;
                NetworkConnection serverSide = NetworkServer.localConnection;
                if (m != null && serverSide != null) Net.Deliver(() => m.OnServerReady(serverSide));
            }
            else if (conn.kind == NetworkConnection.Kind.RemoteServer) Remote.ClientReady();
            return true;
        }

        public static bool AddPlayer(short playerControllerId) { return AddPlayer(null, playerControllerId); }

        /// <summary>Asks the server for a player object; readyConn makes the client ready first if it is not.</summary>
        public static bool AddPlayer(NetworkConnection readyConn, short playerControllerId)
        {
            if (playerControllerId < 0 || playerControllerId >= PlayerController.MaxPlayersPerClient)
            {
                Debug.LogError("ClientScene::AddPlayer: playerControllerId of " + playerControllerId + " is out of range");
                return false;
            }
            if (s_LocalPlayers.Any(p => p.playerControllerId == playerControllerId && p.gameObject != null))
            {
                Debug.LogWarning("ClientScene::AddPlayer: playerControllerId of " + playerControllerId + " already in use.");
                return false;
            }
            if (!s_IsReady)
            {
                if (readyConn == null)
                {
                    Debug.LogError("Must call AddPlayer() with a connection the first time to become ready.");
                    return false;
                }
                Ready(readyConn);
            }
            NetworkConnection conn = s_ReadyConnection;
            if (conn.kind == NetworkConnection.Kind.LocalToServer)
            {
                NetworkManager m = Net.manager;
                NetworkConnection serverSide = NetworkServer.localConnection;
                if (m != null && serverSide != null) Net.Deliver(() => m.OnServerAddPlayer(serverSide, playerControllerId));
            }
            else if (conn.kind == NetworkConnection.Kind.RemoteServer) Remote.AddPlayer(playerControllerId);
            return true;
        }

        /// <summary>Destroys every object the server spawned here (through its unspawn handler when one is registered).</summary>
        public static void DestroyAllClientObjects()
        {
            foreach (NetworkIdentity id in s_Objects.Values.ToArray())
            {
                if (id == null) continue;
                NetworkHash128 assetId = id.assetId;
                GameObject go = id.gameObject;
                Net.Forget(id);
                UnSpawnDelegate unspawn;
                if (s_UnspawnHandlers.TryGetValue(assetId, out unspawn)) Net.Deliver(() => unspawn(go));
                else Object.Destroy(go);
            }
            s_Objects.Clear();
        }

        internal static void AddObject(NetworkInstanceId netId, NetworkIdentity id)
        {
            s_Objects[netId] = id;
            id.StartOnClient(netId);
        }

        internal static void SetLocalPlayer(NetworkIdentity id, short playerControllerId)
        {
            foreach (PlayerController old in s_LocalPlayers.Where(p => p.playerControllerId == playerControllerId).ToArray())
            {
                s_LocalPlayers.Remove(old);
                if (old.unetView != null && !ReferenceEquals(old.unetView, id)) old.unetView.SetNotLocalPlayer();
            }
            s_LocalPlayers.Add(new PlayerController(id.gameObject, playerControllerId));
            id.SetLocalPlayer(playerControllerId);
        }

        internal static void SetNotReady()
        {
            s_IsReady = false;
            if (s_ReadyConnection != null) s_ReadyConnection.isReady = false;
        }

        /// <summary>What a client does when the server spawns an object: a registered prefab or spawn handler makes it.</summary>
        internal static GameObject SpawnFromServer(NetworkHash128 assetId, Vector3 position, NetworkInstanceId netId)
        {
            GameObject go;
            GameObject prefab;
            SpawnDelegate handler;
            if (s_Prefabs.TryGetValue(assetId, out prefab) && prefab != null)
                go = Object.Instantiate(prefab, position, Quaternion.identity);
            else if (s_SpawnHandlers.TryGetValue(assetId, out handler))
            {
                go = handler(position, assetId);
                if (go == null)
                {
                    Debug.LogWarning("Client spawn handler for " + assetId + " returned null");
                    return null;
                }
            }
            else
            {
                Debug.LogError("Failed to spawn server object, did you forget to add it to the NetworkManager? assetId=" + assetId + " netId=" + netId);
                return null;
            }
            var id = go.GetComponent<NetworkIdentity>();
            if (id == null)
            {
                Debug.LogError("Client object spawned for " + assetId + " does not have a NetworkIdentity");
                return go;
            }
            id.SetDynamicAssetId(assetId);
            AddObject(netId, id);
            return go;
        }

        /// <summary>The client stopped: its objects and players are gone; the registered prefabs and handlers stay.</summary>
        internal static void Clear()
        {
            s_LocalPlayers.Clear();
            s_Objects.Clear();
            s_IsReady = false;
            s_ReadyConnection = null;
        }

        internal static void ResetAll()
        {
            Clear();
            ClearSpawners();
        }
    }
}
