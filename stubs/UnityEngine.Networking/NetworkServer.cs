// Stands in for UNET's NetworkServer: the connections (index = connectionId, 0 = the host's own
// client), the table of spawned objects and the player objects of each connection. Also holds the
// in-process plumbing shared by the networking stand-in (Net).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking
{
    internal static class Net
    {
        static bool _hooked;
        /// <summary>The NetworkManager that started the running session; it receives the callbacks.</summary>
        internal static NetworkManager manager;
        internal static uint nextNetId = 1;
        static int _nextHostId;
        /// <summary>The scene a network scene change is loading; its load finishes the change.</summary>
        internal static string loadingScene;

        internal static void Hook()
        {
            if (_hooked) return;
            _hooked = true;
            Player.ResetHooks.Add(ResetAll);
            Player.AfterUpdateHooks.Add(Tick);
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        static void ResetAll()
        {
            NetworkServer.ResetAll();
            NetworkClient.ResetAll();
            ClientScene.ResetAll();
            NetworkManager.ResetAll();
            NetworkDiscovery.ResetAll();
            NetworkTransport.ResetAll();
            Remote.ResetAll();
            manager = null;
            nextNetId = 1;
            _nextHostId = 0;
            loadingScene = null;
        }

        static void Tick()
        {
            NetworkClient.Tick();
            NetworkDiscovery.Tick();
            Remote.Tick();
        }

        internal static int NextHostId() { return _nextHostId++; }

        /// <summary>Runs a callback the way the network loop does: an exception is logged, not thrown to the caller.</summary>
        internal static void Deliver(Action call)
        {
            try { call(); }
            catch (Exception e) { Player.ReportException(e); }
        }

        static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (loadingScene == null || scene.name != loadingScene) return;
            loadingScene = null;
            NetworkManager m = manager;
            if (m != null) Deliver(m.FinishLoadScene);
        }

        /// <summary>Takes an object out of the spawn tables (it is unspawned or gone).</summary>
        internal static void Forget(NetworkIdentity id)
        {
            NetworkIdentity found;
            bool onClient = ClientScene.objects.TryGetValue(id.netId, out found) && ReferenceEquals(found, id);
            if (onClient) ClientScene.objects.Remove(id.netId);
            if (NetworkServer.objects.TryGetValue(id.netId, out found) && ReferenceEquals(found, id)) NetworkServer.objects.Remove(id.netId);
            if (onClient) id.NetworkDestroyed();
            foreach (NetworkConnection conn in NetworkServer.connections)
                if (conn != null) conn.playerControllers.RemoveAll(p => ReferenceEquals(p.unetView, id));
            ClientScene.localPlayers.RemoveAll(p => ReferenceEquals(p.unetView, id));
            id.ResetState();
        }
    }

    public sealed class NetworkServer
    {
        static readonly List<NetworkConnection> s_Connections = new List<NetworkConnection>();
        static readonly ReadOnlyCollection<NetworkConnection> s_ConnectionsView = s_Connections.AsReadOnly();
        static readonly Dictionary<NetworkInstanceId, NetworkIdentity> s_Objects = new Dictionary<NetworkInstanceId, NetworkIdentity>();

        static NetworkServer() { Net.Hook(); }
        NetworkServer() { }

        public static bool active { get; private set; }
        public static bool localClientActive { get; private set; }
        /// <summary>Indexed by connectionId; a slot is null once its connection is gone.</summary>
        public static ReadOnlyCollection<NetworkConnection> connections { get { return s_ConnectionsView; } }
        public static Dictionary<NetworkInstanceId, NetworkIdentity> objects { get { return s_Objects; } }

        internal static NetworkConnection localConnection
        {
            get { return s_Connections.Count > 0 ? s_Connections[0] : null; }
        }

        internal static void Start()
        {
            s_Connections.Clear();
            s_Connections.Add(null);
            active = true;
            NetworkTransport.Init();
        }

        internal static NetworkConnection AddLocalConnection()
        {
            var conn = new NetworkConnection(NetworkConnection.Kind.LocalToClient, 0);
            s_Connections[0] = conn;
            localClientActive = true;
            return conn;
        }

        internal static NetworkConnection AddRemoteConnection()
        {
            int id = 1;
            while (id < s_Connections.Count && s_Connections[id] != null) id++;
            var conn = new NetworkConnection(NetworkConnection.Kind.RemoteClient, id);
            if (id == s_Connections.Count) s_Connections.Add(conn); else s_Connections[id] = conn;
            return conn;
        }

        /// <summary>A remote client's link is gone: its slot empties and, if the client left, OnServerDisconnect runs.</summary>
        internal static void ConnectionLost(NetworkConnection conn, bool notify)
        {
            if (!conn.isConnected) return;
            conn.SetConnected(false);
            conn.isReady = false;
            int index = s_Connections.IndexOf(conn);
            if (index >= 0) s_Connections[index] = null;
            NetworkManager m = Net.manager;
            if (notify && active && m != null) Net.Deliver(() => m.OnServerDisconnect(conn));
        }

        public static void Shutdown()
        {
            foreach (NetworkConnection conn in s_Connections)
                if (conn != null) { conn.SetConnected(false); conn.isReady = false; }
            s_Connections.Clear();
            s_Objects.Clear();
            active = false;
            localClientActive = false;
        }

        internal static void ResetAll() { Shutdown(); }

        static NetworkIdentity SpawnTarget(GameObject obj)
        {
            if (obj == null) { Debug.LogError("NetworkServer.Spawn: the object is null"); return null; }
            if (!active)
            {
                Debug.LogError("SpawnObject for " + obj.name + ", NetworkServer is not active. Cannot spawn objects without an active server.");
                return null;
            }
            if (obj.isPrefab)
            {
                Debug.LogError("GameObject " + obj.name + " is a prefab, it can't be spawned. This will cause errors in builds.");
                return null;
            }
            var id = obj.GetComponent<NetworkIdentity>();
            if (id == null) Debug.LogError("SpawnObject " + obj.name + " has no NetworkIdentity. Please add a NetworkIdentity to " + obj.name);
            return id;
        }

        /// <summary>Gives the object the next netId and enters it in the tables; a host's client sees it at once.</summary>
        public static void Spawn(GameObject obj)
        {
            NetworkIdentity id = SpawnTarget(obj);
            if (id != null) SpawnIdentity(id);
        }

        static void SpawnIdentity(NetworkIdentity id)
        {
            NetworkIdentity known;
            if (id.IsSpawned && s_Objects.TryGetValue(id.netId, out known) && ReferenceEquals(known, id)) return;
            var netId = new NetworkInstanceId(Net.nextNetId++);
            s_Objects[netId] = id;
            id.StartOnServer(netId);
            if (localClientActive) ClientScene.AddObject(netId, id);
        }

        public static GameObject FindLocalObject(NetworkInstanceId netId)
        {
            NetworkIdentity id;
            return s_Objects.TryGetValue(netId, out id) && id != null ? id.gameObject : null;
        }

        /// <summary>Removes the object from every client and destroys it here (at the end of the frame).</summary>
        public static void Destroy(GameObject obj) { Unspawn(obj, true); }

        /// <summary>Removes the object from every client; it stays here, unspawned, and may be spawned again.</summary>
        public static void UnSpawn(GameObject obj) { Unspawn(obj, false); }

        static void Unspawn(GameObject obj, bool destroy)
        {
            if (obj == null) return;
            var id = obj.GetComponent<NetworkIdentity>();
            if (id == null)
            {
                Debug.LogError("UNET failure. GameObject " + obj.name + " doesn't have NetworkIdentity.");
                return;
            }
            Net.Forget(id);
            if (destroy) Object.Destroy(obj);
        }

        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            NetworkIdentity id = player == null ? null : player.GetComponent<NetworkIdentity>();
            if (id == null)
            {
                Debug.LogError("AddPlayer: playerGameObject has no NetworkIdentity. Please add a NetworkIdentity to " + player);
                return false;
            }
            if (conn.GetPlayer(playerControllerId) != null)
            {
                Debug.LogError("AddPlayer: player object already exists for playerControllerId of " + playerControllerId);
                return false;
            }
            SetupPlayer(conn, id, playerControllerId);
            return true;
        }

        /// <summary>The connection's player becomes this object; the old one stays, no longer its player.</summary>
        public static bool ReplacePlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            NetworkIdentity id = player == null ? null : player.GetComponent<NetworkIdentity>();
            if (id == null)
            {
                Debug.LogError("ReplacePlayer: playerGameObject has no NetworkIdentity. Please add a NetworkIdentity to " + player);
                return false;
            }
            PlayerController old = conn.GetPlayer(playerControllerId);
            if (old != null)
            {
                conn.playerControllers.Remove(old);
                if (old.unetView != null && !ReferenceEquals(old.unetView, id)) old.unetView.SetNotLocalPlayer();
            }
            SetupPlayer(conn, id, playerControllerId);
            return true;
        }

        static void SetupPlayer(NetworkConnection conn, NetworkIdentity id, short playerControllerId)
        {
            conn.playerControllers.RemoveAll(p => p.playerControllerId == playerControllerId);
            conn.playerControllers.Add(new PlayerController(id.gameObject, playerControllerId));
            id.SetOwner(conn, playerControllerId);
            SpawnIdentity(id);
            if (conn.kind == NetworkConnection.Kind.LocalToClient) ClientScene.SetLocalPlayer(id, playerControllerId);
        }

        public static void DestroyPlayersForConnection(NetworkConnection conn)
        {
            foreach (PlayerController p in conn.playerControllers.ToArray())
                if (p.gameObject != null) Destroy(p.gameObject);
            conn.playerControllers.Clear();
        }

        /// <summary>
        /// Only sets the flag in this stub; UNET's SetClientReady also sends the connection the
        /// spawned objects it can observe.
        /// </summary>
        public static void SetClientReady(NetworkConnection conn) { conn.isReady = true; }

        public static void SetAllClientsNotReady()
        {
            foreach (NetworkConnection conn in s_Connections)
                if (conn != null) conn.isReady = false;
            if (localClientActive) ClientScene.SetNotReady();
        }
    }
}
