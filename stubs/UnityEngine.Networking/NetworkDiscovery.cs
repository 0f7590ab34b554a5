// Stands in for UNET's NetworkDiscovery (LAN broadcast to find a game) inside one process: a
// discovery running as client hears every other discovery running as server, and the waiting
// remote host of Player.StartRemoteHost, once per broadcastInterval.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Networking
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Network/NetworkDiscovery")]
    public class NetworkDiscovery : MonoBehaviour
    {
        const int kMaxBroadcastMsgSize = 1024;
        /// <summary>The address a broadcast from this process's own server comes from.</summary>
        internal const string LocalAddress = "::ffff:127.0.0.1";
        static readonly List<NetworkDiscovery> s_Running = new List<NetworkDiscovery>();

        static NetworkDiscovery() { Net.Hook(); }

        public int broadcastKey { get; } = 2222;
        public int broadcastVersion { get; } = 1;
        public int broadcastSubVersion { get; } = 1;
        public int broadcastInterval { get; } = 1000;
        public bool useNetworkManager { get; }
        public string broadcastData { get; set; } = "HELLO";
        public bool showGUI { get; set; } = true;

        [NonSerialized] int m_HostId = -1;
        [NonSerialized] bool m_Running, m_IsServer, m_IsClient, m_Initialized;
        [NonSerialized] float m_NextReceive;

        public bool Initialize()
        {
            if (broadcastData.Length >= kMaxBroadcastMsgSize)
            {
                Debug.LogError("NetworkDiscovery Initialize - data too large. max is " + kMaxBroadcastMsgSize);
                return false;
            }
            if (!NetworkTransport.IsStarted) NetworkTransport.Init();
            if (useNetworkManager && NetworkManager.singleton != null)
                broadcastData = "NetworkManager:" + NetworkManager.singleton.networkAddress + ":" + NetworkManager.singleton.networkPort;
            m_Initialized = true;
            return true;
        }

        public bool StartAsServer() { return Begin(true); }
        public bool StartAsClient() { return Begin(false); }

        bool Begin(bool server)
        {
            string what = server ? "StartAsServer" : "StartAsClient";
            if (!m_Initialized)
            {
                Debug.LogError("NetworkDiscovery " + what + " - not initialized. Call Initialize() first.");
                return false;
            }
            if (m_HostId != -1 || m_Running)
            {
                Debug.LogWarning("NetworkDiscovery " + what + " already started");
                return false;
            }
            m_HostId = Net.NextHostId();
            m_Running = true;
            m_IsServer = server;
            m_IsClient = !server;
            if (!server) m_NextReceive = Time.realtimeSinceStartup;
            s_Running.Add(this);
            return true;
        }

        public void StopBroadcast()
        {
            if (m_HostId == -1)
            {
                Debug.LogError("NetworkDiscovery StopBroadcast not initialized");
                return;
            }
            if (!m_Running)
            {
                Debug.LogWarning("NetworkDiscovery StopBroadcast not started");
                return;
            }
            s_Running.Remove(this);
            m_HostId = -1;
            m_Running = m_IsServer = m_IsClient = false;
        }

        public virtual void OnReceivedBroadcast(string fromAddress, string data) { }

        /// <summary>What this discovery sends when it runs as a server at the given address.</summary>
        internal string ServerData(string address)
        {
            if (!useNetworkManager) return broadcastData;
            int port = NetworkManager.singleton != null ? NetworkManager.singleton.networkPort : 7777;
            return "NetworkManager:" + address + ":" + port;
        }

        bool Matches(NetworkDiscovery other)
        {
            return other.broadcastKey == broadcastKey && other.broadcastVersion == broadcastVersion && other.broadcastSubVersion == broadcastSubVersion;
        }

        void Receive(string fromAddress, string data)
        {
            try { OnReceivedBroadcast(fromAddress, data); }
            catch (Exception e) { Player.ReportException(e); }
        }

        internal static void Tick()
        {
            s_Running.RemoveAll(d => d == null || !d.m_Running);
            float now = Time.realtimeSinceStartup;
            foreach (NetworkDiscovery listener in s_Running.Where(d => d.m_IsClient).ToArray())
            {
                if (!listener.m_Running || now + 1e-4f < listener.m_NextReceive) continue;
                listener.m_NextReceive = now + listener.broadcastInterval / 1000f;
                foreach (NetworkDiscovery server in s_Running.Where(d => d.m_IsServer && d != listener && listener.Matches(d)).ToArray())
                    if (listener.m_Running) listener.Receive(LocalAddress, server.broadcastData);
                string address, data;
                if (listener.m_Running && Remote.Broadcast(listener, out address, out data)) listener.Receive(address, data);
            }
        }

        internal static void ResetAll() { s_Running.Clear(); }
    }
}
