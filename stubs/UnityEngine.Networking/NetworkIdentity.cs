// Stands in for UNET's NetworkIdentity (the networked object: netId, asset id, who owns it) and
// NetworkBehaviour (the base of networked scripts, reading its identity's state).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Networking
{
    [DisallowMultipleComponent]
    public sealed class NetworkIdentity : MonoBehaviour
    {
        NetworkHash128 m_AssetId;
        bool m_LocalPlayerAuthority;

        [NonSerialized] NetworkInstanceId m_NetId;
        [NonSerialized] bool m_IsServer, m_IsClient, m_HasAuthority;
        [NonSerialized] short m_PlayerId = -1;
        [NonSerialized] NetworkConnection m_ConnectionToClient;

        public NetworkInstanceId netId { get { return m_NetId; } }
        public bool isServer { get { return m_IsServer && NetworkServer.active; } }
        public bool isClient { get { return m_IsClient; } }
        public bool hasAuthority { get { return m_HasAuthority; } }
        public short playerControllerId { get { return m_PlayerId; } }
        public NetworkConnection connectionToClient { get { return m_ConnectionToClient; } }
        public bool localPlayerAuthority { get { return m_LocalPlayerAuthority; } set { m_LocalPlayerAuthority = value; } }

        /// <summary>
        /// The prefab's asset id. A prefab here has no editor GUID, so a prefab without one takes the
        /// id of its name (NetworkHash128.Parse(name)); RegisterPrefab(go, id) sets it explicitly.
        /// </summary>
        public NetworkHash128 assetId
        {
            get
            {
                if (!m_AssetId.IsValid() && gameObject != null && gameObject.isPrefab) m_AssetId = NetworkHash128.Parse(gameObject.name);
                return m_AssetId;
            }
        }

        internal void SetDynamicAssetId(NetworkHash128 id) { m_AssetId = id; }
        internal bool IsSpawned { get { return m_NetId.IsSpawnable; } }

        IEnumerable<NetworkBehaviour> Behaviours()
        {
            return gameObject == null ? Enumerable.Empty<NetworkBehaviour>() : gameObject.GetComponents<NetworkBehaviour>();
        }

        static void Each(IEnumerable<NetworkBehaviour> behaviours, Action<NetworkBehaviour> call)
        {
            foreach (NetworkBehaviour b in behaviours.ToArray())
            {
                try { call(b); }
                catch (Exception e) { Player.ReportException(e); }
            }
        }

        internal void StartOnServer(NetworkInstanceId id)
        {
            m_NetId = id;
            if (m_IsServer) return;
            m_IsServer = true;
            // With localPlayerAuthority the owning client holds authority; otherwise the server does.
            m_HasAuthority = !m_LocalPlayerAuthority;
            Each(Behaviours(), b => b.OnStartServer());
        }

        internal void StartOnClient(NetworkInstanceId id)
        {
            m_NetId = id;
            if (m_IsClient) return;
            m_IsClient = true;
            Each(Behaviours(), b => b.OnStartClient());
        }

        internal void SetOwner(NetworkConnection toClient, short playerControllerId)
        {
            m_ConnectionToClient = toClient;
            m_PlayerId = playerControllerId;
        }

        internal void SetLocalPlayer(short playerControllerId)
        {
            m_PlayerId = playerControllerId;
            bool had = m_HasAuthority;
            if (m_LocalPlayerAuthority) m_HasAuthority = true;
            if (!had && m_HasAuthority) Each(Behaviours(), b => b.OnStartAuthority());
            Each(Behaviours(), b => b.OnStartLocalPlayer());
        }

        internal void SetNotLocalPlayer()
        {
            // On a host the server keeps its own view of authority.
            if (!(NetworkServer.active && NetworkServer.localClientActive)) m_HasAuthority = false;
        }

        internal void NetworkDestroyed()
        {
            if (m_IsClient) Each(Behaviours(), b => b.OnNetworkDestroy());
        }

        internal void ResetState()
        {
            m_NetId = NetworkInstanceId.Zero;
            m_IsServer = m_IsClient = m_HasAuthority = false;
            m_PlayerId = -1;
            m_ConnectionToClient = null;
        }

        void OnDestroy()
        {
            // An object destroyed by other means leaves the spawn tables too.
            if (IsSpawned) Net.Forget(this);
        }

        public override string ToString() { return gameObject == null ? "NetworkIdentity" : gameObject.name + " (netId " + m_NetId + ")"; }
    }

    [RequireComponent(typeof(NetworkIdentity))]
    [AddComponentMenu("")]
    public class NetworkBehaviour : MonoBehaviour
    {
        [NonSerialized] NetworkIdentity m_Identity;
        [NonSerialized] uint m_SyncVarDirtyBits;

        NetworkIdentity Identity
        {
            get
            {
                if (m_Identity == null && gameObject != null) m_Identity = gameObject.GetComponent<NetworkIdentity>();
                return m_Identity;
            }
        }

        /// <summary>
        /// With no NetworkIdentity on the object, these give false, -1 or null in this stub. UNET
        /// instead logs an error that the NetworkIdentity is missing and then fails on the null.
        /// </summary>
        public bool isServer { get { return Identity != null && Identity.isServer; } }
        public bool hasAuthority { get { return Identity != null && Identity.hasAuthority; } }
        public short playerControllerId { get { return Identity == null ? (short)-1 : Identity.playerControllerId; } }
        public NetworkConnection connectionToClient { get { return Identity == null ? null : Identity.connectionToClient; } }

        public virtual void OnStartServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStartLocalPlayer() { }
        public virtual void OnStartAuthority() { }
        public virtual void OnNetworkDestroy() { }

        /// <summary>The channel from [NetworkSettings], as the weaver would have generated it.</summary>
        public virtual int GetNetworkChannel()
        {
            var s = (NetworkSettingsAttribute)Attribute.GetCustomAttribute(GetType(), typeof(NetworkSettingsAttribute), true);
            return s == null ? Channels.DefaultReliable : s.channel;
        }

        static readonly Dictionary<Type, FieldInfo[]> _syncFields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>The [SyncVar] fields, base class first, in declaration order; bit i of the dirty bits is field i.</summary>
        static FieldInfo[] SyncVars(Type type)
        {
            FieldInfo[] found;
            if (_syncFields.TryGetValue(type, out found)) return found;
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(NetworkBehaviour); t = t.BaseType) chain.Insert(0, t);
            found = chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => f.IsDefined(typeof(SyncVarAttribute), false) || typeof(ISyncList).IsAssignableFrom(f.FieldType))
                    .OrderBy(f => f.MetadataToken)).ToArray();
            _syncFields[type] = found;
            return found;
        }

        /// <summary>
        /// Writes the [SyncVar] fields and SyncLists (what the weaver generates in Unity): all of them
        /// for the initial state, otherwise the dirty bits followed by the changed fields.
        /// </summary>
        public virtual bool OnSerialize(NetworkWriter writer, bool initialState)
        {
            FieldInfo[] fields = SyncVars(GetType());
            if (!initialState) writer.WritePackedUInt32(m_SyncVarDirtyBits);
            for (int i = 0; i < fields.Length; i++)
            {
                if (!initialState && (m_SyncVarDirtyBits & (1u << i)) == 0) continue;
                var list = fields[i].GetValue(this) as ISyncList;
                if (list != null) list.WriteAll(writer);
                else if (!typeof(ISyncList).IsAssignableFrom(fields[i].FieldType)) writer.WriteValue(fields[i].FieldType, fields[i].GetValue(this));
                else writer.Write((ushort)0);
            }
            return initialState ? fields.Length > 0 : m_SyncVarDirtyBits != 0;
        }

        /// <summary>Reads what OnSerialize wrote; a changed value with a hook is handed to the hook.</summary>
        public virtual void OnDeserialize(NetworkReader reader, bool initialState)
        {
            FieldInfo[] fields = SyncVars(GetType());
            uint dirty = initialState ? uint.MaxValue : reader.ReadPackedUInt32();
            for (int i = 0; i < fields.Length; i++)
            {
                if ((dirty & (1u << i)) == 0) continue;
                FieldInfo f = fields[i];
                if (typeof(ISyncList).IsAssignableFrom(f.FieldType))
                {
                    var list = f.GetValue(this) as ISyncList;
                    if (list == null) throw new InvalidOperationException("SyncList field " + f.Name + " is null");
                    list.ReadAll(reader);
                    continue;
                }
                object value = reader.ReadValue(f.FieldType);
                var attr = (SyncVarAttribute)f.GetCustomAttributes(typeof(SyncVarAttribute), false)[0];
                MethodInfo hook = initialState || string.IsNullOrEmpty(attr.hook) ? null
                    : GetType().GetMethod(attr.hook, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { f.FieldType }, null);
                if (hook != null) hook.Invoke(this, new[] { value });
                else f.SetValue(this, value);
            }
        }
    }
}
