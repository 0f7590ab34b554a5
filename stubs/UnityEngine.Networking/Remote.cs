// The other device of a two-player match, played inside this process for UNET's stand-in: a remote
// peer that joins this process's host, or a remote host that this process's client joins. Driven
// by the host-side calls in Player.Networking.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking
{
    internal static class Remote
    {
        internal const string DefaultHostAddress = "::ffff:127.0.0.3";
        internal const int DefaultPacketRate = 60;

        /// <summary>Packets per second heard from the remote side (NetworkTransport.GetPacketReceivedRate).</summary>
        internal static int packetRate = DefaultPacketRate;
        /// <summary>The remote peer's connection on this process's server.</summary>
        internal static NetworkConnection peer;
        static RemoteHost _host;

        sealed class RemoteHost
        {
            public string broadcastData;
            public NetworkClient client;
            public uint nextNetId = 1;
            public NetworkLobbyPlayer lobbyPlayer;
            public GameObject gamePlayer;
            public readonly List<ServerObject> objects = new List<ServerObject>();
        }

        /// <summary>
        /// An object the remote host spawned here, where its server has it. That device runs this
        /// game, whose SyncTransform sends the object's bodies every transmitInterval for as long as
        /// it lives (found by name, as this stand-in is built without the game).
        /// </summary>
        sealed class ServerObject
        {
            public Component sync;
            public MethodInfo send;
            public FieldInfo interval;
            public float[] x, y, rotation;
            public float next;
        }

        static Remote() { Net.Hook(); }

        internal static void ResetAll()
        {
            packetRate = DefaultPacketRate;
            peer = null;
            _host = null;
        }

        // ---- A remote peer joins this process's host ----

        internal static NetworkConnection AddPeer()
        {
            if (!NetworkServer.active) throw new InvalidOperationException("AddRemotePeer: no server is running; start a host first.");
            if (peer != null && peer.isConnected) throw new InvalidOperationException("AddRemotePeer: a remote peer is already connected.");
            NetworkConnection conn = NetworkServer.AddRemoteConnection();
            peer = conn;
            NetworkManager m = Net.manager;
            if (m == null) return conn;
            Net.Deliver(() => m.OnServerConnect(conn));
            // The peer's client loads the server's scene, reports ready and asks for its player.
            if (conn.isConnected && Net.loadingScene == null)
            {
                Net.Deliver(() => m.OnServerReady(conn));
                if (conn.isConnected && m.autoCreatePlayer) Net.Deliver(() => m.OnServerAddPlayer(conn, 0));
                var lobby = m as NetworkLobbyManager;
                if (conn.isConnected && lobby != null) Net.Deliver(() => lobby.PeerReadyToBegin(conn));
            }
            return conn;
        }

        internal static void RemovePeer()
        {
            if (peer != null && peer.isConnected) NetworkServer.ConnectionLost(peer, true);
        }

        // ---- This process's client joins a remote host ----

        internal static void StartHost(string broadcastData)
        {
            StopHost();
            _host = new RemoteHost { broadcastData = broadcastData };
        }

        internal static void StopHost()
        {
            RemoteHost host = _host;
            _host = null;
            if (host == null || host.client == null) return;
            NetworkConnection conn = host.client.connection;
            if (conn == null || !conn.isConnected) return;
            conn.SetConnected(false);
            conn.isReady = false;
            NetworkManager m = host.client.manager;
            if (m != null) Net.Deliver(() => m.OnClientDisconnect(conn));
        }

        /// <summary>The broadcast a waiting remote host sends: its own data, or as this discovery would send it as a server.</summary>
        internal static bool Broadcast(NetworkDiscovery listener, out string address, out string data)
        {
            address = data = null;
            if (_host == null || _host.client != null) return false;
            address = DefaultHostAddress;
            data = _host.broadcastData ?? listener.ServerData(address);
            return true;
        }

        internal static bool HostAccepts(NetworkClient client) { return _host != null && _host.client == null; }

        internal static void Joined(NetworkClient client)
        {
            _host.client = client;
            NetworkManager m = client.manager;
            var lobby = m as NetworkLobbyManager;
            // The host sends its scene: the lobby while it waits for players.
            if (lobby != null && !string.IsNullOrEmpty(lobby.lobbyScene))
            {
                NetworkManager.networkSceneName = lobby.lobbyScene;
                if (SceneManager.GetActiveScene().name != lobby.lobbyScene) LoadScene(lobby.lobbyScene);
            }
        }

        internal static void ClientLeft(NetworkClient client)
        {
            // With its opponent gone, the other device stops hosting.
            if (_host != null && _host.client == client) _host = null;
        }

        static bool Joined() { return _host != null && _host.client != null && _host.client.isConnected; }

        static NetworkLobbyManager Lobby { get { return _host == null || _host.client == null ? null : _host.client.manager as NetworkLobbyManager; } }

        static bool InPlayScene()
        {
            NetworkLobbyManager lobby = Lobby;
            return lobby != null && !string.IsNullOrEmpty(lobby.playScene) && SceneManager.GetActiveScene().name == lobby.playScene;
        }

        /// <summary>Our client is ready: the host's own player appears here, and in the play scene our game player too.</summary>
        internal static void ClientReady()
        {
            if (!Joined()) return;
            NetworkManager m = _host.client.manager;
            NetworkLobbyManager lobby = Lobby;
            if (lobby == null)
            {
                if (_host.gamePlayer == null && m != null) _host.gamePlayer = SpawnPlayer(m.playerPrefab, false, 0);
                return;
            }
            if (!InPlayScene())
            {
                if (_host.lobbyPlayer == null && lobby.lobbyPlayerPrefab != null)
                {
                    GameObject go = SpawnPlayer(lobby.lobbyPlayerPrefab.gameObject, false, 0);
                    _host.lobbyPlayer = go == null ? null : go.GetComponent<NetworkLobbyPlayer>();
                    if (_host.lobbyPlayer != null) EnterLobby(lobby, _host.lobbyPlayer, 0, true);
                }
                return;
            }
            if (_host.gamePlayer == null) _host.gamePlayer = SpawnPlayer(lobby.gamePlayerPrefab, false, 0);
            PlayerController mine = ClientScene.localPlayers.FirstOrDefault(p => p.gameObject != null && p.gameObject.GetComponent<NetworkLobbyPlayer>() != null);
            if (mine != null) SpawnPlayer(lobby.gamePlayerPrefab, true, mine.playerControllerId);
        }

        /// <summary>Our client asked for a player: a lobby player in the lobby, otherwise a game player.</summary>
        internal static void AddPlayer(short playerControllerId)
        {
            if (!Joined()) return;
            NetworkLobbyManager lobby = Lobby;
            if (lobby == null) { SpawnPlayer(_host.client.manager == null ? null : _host.client.manager.playerPrefab, true, playerControllerId); return; }
            if (InPlayScene()) return;
            if (lobby.lobbyPlayerPrefab == null) return;
            GameObject go = SpawnPlayer(lobby.lobbyPlayerPrefab.gameObject, true, playerControllerId);
            NetworkLobbyPlayer player = go == null ? null : go.GetComponent<NetworkLobbyPlayer>();
            if (player != null) EnterLobby(lobby, player, 1, false);
        }

        static void EnterLobby(NetworkLobbyManager lobby, NetworkLobbyPlayer player, int slot, bool ready)
        {
            Object.DontDestroyOnLoad(player.gameObject);
            if (lobby.lobbySlots.Length <= slot) Array.Resize(ref lobby.lobbySlots, Math.Max(slot + 1, lobby.maxPlayers));
            player.slot = (byte)slot;
            lobby.lobbySlots[slot] = player;
            player.readyToBegin = ready;
            player.OnClientEnterLobby();
        }

        /// <summary>The host spawns a player object on our client, from the manager's prefab.</summary>
        static GameObject SpawnPlayer(GameObject prefab, bool local, short playerControllerId)
        {
            if (prefab == null)
            {
                Debug.LogError("Failed to spawn server object: the NetworkManager has no player prefab for it.");
                return null;
            }
            NetworkIdentity prefabId = prefab.GetComponent<NetworkIdentity>();
            var go = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
            var id = go.GetComponent<NetworkIdentity>();
            if (id == null)
            {
                Debug.LogError("Client object spawned for " + prefab.name + " does not have a NetworkIdentity");
                return go;
            }
            if (prefabId != null) id.SetDynamicAssetId(prefabId.assetId);
            ClientScene.AddObject(new NetworkInstanceId(_host.nextNetId++), id);
            if (local) ClientScene.SetLocalPlayer(id, playerControllerId);
            return go;
        }

        /// <summary>Our lobby player's readiness reaches the host; when everyone is ready it changes to the play scene.</summary>
        internal static void ReadyToBegin(NetworkLobbyManager lobby, NetworkLobbyPlayer player, bool ready)
        {
            if (!Joined()) return;
            player.readyToBegin = ready;
            player.OnClientReady(ready);
            NetworkLobbyPlayer[] players = lobby.lobbySlots.Where(p => p != null).ToArray();
            int readyCount = players.Count(p => p.readyToBegin);
            if (readyCount < players.Length || (lobby.minPlayers > 0 && readyCount < lobby.minPlayers)) return;
            if (string.IsNullOrEmpty(lobby.playScene)) return;
            NetworkManager.networkSceneName = lobby.playScene;
            LoadScene(lobby.playScene);
        }

        static void LoadScene(string name)
        {
            ClientScene.SetNotReady();
            Net.loadingScene = name;
            SceneManager.LoadScene(name);
        }

        internal static GameObject Spawn(NetworkHash128 assetId, Vector3 position)
        {
            if (!Joined()) throw new InvalidOperationException("RemoteSpawn: no client is connected to a remote host.");
            GameObject go = ClientScene.SpawnFromServer(assetId, position, new NetworkInstanceId(_host.nextNetId++));
            Component sync = go == null ? null : go.GetComponents<Component>().FirstOrDefault(c => c.GetType().GetMethod(SendPositions, Inside) != null);
            if (sync != null) _host.objects.Add(new ServerObject { sync = sync, send = sync.GetType().GetMethod(SendPositions, Inside), interval = sync.GetType().GetField("transmitInterval") });
            return go;
        }

        const string SendPositions = "RpcProvidePositionToClient";
        const BindingFlags Inside = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>The server moves the object: its bodies keep their places around the first, which is put at x y.</summary>
        internal static void Move(GameObject go, Vector2 at)
        {
            ServerObject o = _host == null ? null : _host.objects.FirstOrDefault(s => s.sync != null && s.sync.gameObject == go);
            if (o == null) throw new ArgumentException("RemoteMove: " + go.name + " was not spawned by the remote host.");
            if (o.x == null) Place(o);
            float dx = at.x - o.x[0], dy = at.y - o.y[0];
            o.x = o.x.Select(v => v + dx).ToArray();
            o.y = o.y.Select(v => v + dy).ToArray();
        }

        /// <summary>Where the server has the bodies at first: where they stand here once the object has started.</summary>
        static void Place(ServerObject o)
        {
            Rigidbody2D[] bodies = o.sync.GetComponentsInChildren<Rigidbody2D>();
            o.x = bodies.Select(b => b.transform.position.x).ToArray();
            o.y = bodies.Select(b => b.transform.position.y).ToArray();
            o.rotation = bodies.Select(b => b.transform.rotation.eulerAngles.z).ToArray();
        }

        /// <summary>Each frame: while the link is heard, every live object's positions go out when its interval is up, with no velocity.</summary>
        internal static void Tick()
        {
            if (!Joined()) return;
            _host.objects.RemoveAll(o => o.sync == null);
            if (packetRate <= 0) return;
            foreach (ServerObject o in _host.objects.ToArray())
            {
                if (Time.realtimeSinceStartup < o.next) continue;
                if (o.x == null) Place(o);
                float[] zero = new float[o.x.Length];
                Net.Deliver(() => o.send.Invoke(o.sync, new object[] { o.x, o.y, o.rotation, zero, zero }));
                o.next = Time.realtimeSinceStartup + (float)o.interval.GetValue(o.sync);
            }
        }
    }
}
