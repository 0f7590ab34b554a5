// Stands in for UNET's script attributes. There is no code weaver here: [ClientRpc] and [Command]
// methods are plain methods that run where they are called; [SyncVar] fields are read by
// NetworkBehaviour.OnSerialize/OnDeserialize.
using System;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Class)]
    public class NetworkSettingsAttribute : Attribute
    {
        public int channel = Channels.DefaultReliable;
        public float sendInterval = 0.1f;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute
    {
        /// <summary>The method called with the new value when a changed value arrives.</summary>
        public string hook;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute { public int channel = Channels.DefaultReliable; }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute { public int channel = Channels.DefaultReliable; }

    [AttributeUsage(AttributeTargets.Method)]
    public class ServerAttribute : Attribute { }

    public class Channels
    {
        public const int DefaultReliable = 0;
    }
}
