using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Keeps a constantly turning level part (the object it is on, turned at the same speed on both
/// sides, e.g. by RotationMovement) in step with the host: the host sends its angle at each
/// interval and the client takes it over, so only the drift between two sends can show.
/// </summary>
[NetworkSettings(channel = 2)]
public class SyncConstant : NetworkBehaviour
{
    public float transmitInterval = 1f;

    private float _nextTransmitTime;

    void Update()
    {
        if (!isServer)
        {
            return;
        }
        // Real time, like SyncTransform, so pauses and slow motion do not hold the sends back.
        float now = Time.realtimeSinceStartup;
        if (now > _nextTransmitTime)
        {
            RpcSetRotation(transform.rotation.eulerAngles.z);
            _nextTransmitTime = now + transmitInterval;
        }
    }

    [ClientRpc]
    void RpcSetRotation(float angle)
    {
        if (!isServer)
        {
            transform.rotation = Quaternion.Euler(0, 0, angle);
        }
    }
}
