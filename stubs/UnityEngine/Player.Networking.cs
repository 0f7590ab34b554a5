// Host-side calls for the UNET stand-in: the other device of a two-player match, played in this
// process (a remote peer joining this host, or a remote host that this client joins).
using UnityEngine.Networking;

namespace UnityEngine
{
    public static partial class Player
    {
        /// <summary>
        /// A second device joins the running host: a connection (id 1) opens on the server,
        /// OnServerConnect runs, the peer reports ready and gets its player (with a lobby manager,
        /// a lobby player in a free slot, marked ready, which starts the play
        /// scene when every lobby player is ready). Its objects live in this process with
        /// isLocalPlayer false. Throws when no server runs or a peer is already connected.
        /// </summary>
        public static NetworkConnection AddRemotePeer() { return Remote.AddPeer(); }

        /// <summary>The remote peer leaves: its slot in NetworkServer.connections empties and OnServerDisconnect runs.</summary>
        public static void RemoveRemotePeer() { Remote.RemovePeer(); }

        /// <summary>The remote peer's connection on this server (null before AddRemotePeer).</summary>
        public static NetworkConnection RemotePeer { get { return Remote.peer; } }

        /// <summary>
        /// Another device hosts a match and waits for a player: NetworkDiscovery clients hear its
        /// broadcast, and NetworkManager.StartClient connects to it on the
        /// next frame. The host's player and ours are then spawned here (isServer false);
        /// its lobby player is ready, so ours being ready starts the play scene. Its
        /// broadcast carries broadcastData (by default what the hearing discovery itself would send).
        /// </summary>
        public static void StartRemoteHost(string broadcastData = null)
        {
            Remote.StartHost(broadcastData);
        }

        /// <summary>The remote host goes away: a client connected to it gets OnClientDisconnect.</summary>
        public static void StopRemoteHost() { Remote.StopHost(); }

        /// <summary>The remote host spawns an object on our client: the registered prefab or spawn handler for the asset id makes it.</summary>
        public static GameObject RemoteSpawn(NetworkHash128 assetId, Vector3 position) { return Remote.Spawn(assetId, position); }

        /// <summary>The remote host moves an object it spawned: from now on it sends the object's first body at x y, the others around it.</summary>
        public static void RemoteMove(GameObject go, Vector2 at) { Remote.Move(go, at); }

        /// <summary>Whether ClientScene has a spawn handler registered for the asset id.</summary>
        public static bool IsSpawnHandlerRegistered(NetworkHash128 assetId) { return ClientScene.HasSpawnHandler(assetId); }

        /// <summary>Packets per second heard from the remote side (NetworkTransport.GetPacketReceivedRate); 0 makes the link go quiet.</summary>
        public static int RemotePacketRate { set { Remote.packetRate = value; } }
    }
}
