// Stands in for UNET's NetworkConnection, PlayerController, NetworkError and NetworkTransport. There
// is no transport: connections are objects in this process, and the packet rates are plain numbers.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Networking
{
    public enum NetworkError
    {
        Ok, WrongHost, WrongConnection, WrongChannel, NoResources, BadMessage, Timeout, MessageToLong,
        WrongOperation, VersionMismatch, CRCMismatch, DNSFailure, UsageError
    }

    public class PlayerController
    {
        public const int MaxPlayersPerClient = 32;
        public short playerControllerId = -1;
        public NetworkIdentity unetView;
        public GameObject gameObject;

        public PlayerController() { }
        internal PlayerController(GameObject go, short playerControllerId)
        {
            gameObject = go;
            unetView = go.GetComponent<NetworkIdentity>();
            this.playerControllerId = playerControllerId;
        }

        public bool IsValid { get { return playerControllerId != -1; } }
        public override string ToString()
        {
            return string.Format("ID={0} NetworkIdentity NetID={1} Player={2}", playerControllerId,
                unetView != null ? unetView.netId.ToString() : "null", gameObject != null ? gameObject.name : "null");
        }
    }

    public class NetworkConnection
    {
        /// <summary>Which end of which link this is; a host has both local ends.</summary>
        internal enum Kind { LocalToClient, LocalToServer, RemoteClient, RemoteServer }

        readonly List<PlayerController> m_PlayerControllers = new List<PlayerController>();
        internal Kind kind;
        bool m_Connected;

        public int hostId = -1;
        public int connectionId = -1;
        public bool isReady;

        public NetworkConnection() { }
        internal NetworkConnection(Kind kind, int connectionId)
        {
            this.kind = kind;
            this.connectionId = connectionId;
            hostId = kind == Kind.LocalToClient || kind == Kind.LocalToServer ? -1 : 0;
            m_Connected = true;
        }

        public List<PlayerController> playerControllers { get { return m_PlayerControllers; } }
        public bool isConnected { get { return m_Connected; } }
        internal bool IsLocal { get { return kind == Kind.LocalToClient || kind == Kind.LocalToServer; } }
        internal void SetConnected(bool value) { m_Connected = value; }

        internal PlayerController GetPlayer(short playerControllerId)
        {
            return m_PlayerControllers.FirstOrDefault(p => p.IsValid && p.playerControllerId == playerControllerId && p.gameObject != null);
        }

        /// <summary>
        /// Closes this connection. On the server, dropping a remote client removes it without the
        /// disconnect callback (the server made the choice); on a client, the link to the server closes.
        /// </summary>
        public virtual void Disconnect()
        {
            if (!m_Connected || IsLocal) return;
            if (kind == Kind.RemoteClient) NetworkServer.ConnectionLost(this, false);
            else m_Connected = false;
        }

        public override string ToString()
        {
            return string.Format("hostId: {0} connectionId: {1} isReady: {2}", hostId, connectionId, isReady);
        }
    }

    public sealed class NetworkTransport
    {
        static NetworkTransport() { Net.Hook(); }
        NetworkTransport() { }

        public static bool IsStarted { get; private set; }
        public static void Init() { IsStarted = true; }
        public static void Shutdown() { IsStarted = false; }
        internal static void ResetAll() { IsStarted = false; }

        /// <summary>
        /// Packets per second heard on a connection to the remote side: Player.RemotePacketRate while
        /// it is connected. The host id is not checked (there is one transport host here); a local or
        /// unknown connection reports WrongConnection and 0.
        /// </summary>
        public static int GetPacketReceivedRate(int hostId, int connectionId, out byte error)
        {
            NetworkConnection conn = NetworkServer.connections.FirstOrDefault(c => c != null && !c.IsLocal && c.connectionId == connectionId)
                ?? NetworkClient.allClients.Select(c => c.connection).FirstOrDefault(c => c != null && !c.IsLocal && c.connectionId == connectionId);
            if (conn == null || !conn.isConnected)
            {
                error = (byte)NetworkError.WrongConnection;
                return 0;
            }
            error = (byte)NetworkError.Ok;
            return Remote.packetRate;
        }
    }
}
