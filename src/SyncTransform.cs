/*
 * Keeps the 2D rigidbodies under a networked object in step between server and clients. At Start
 * every Rigidbody2D in the hierarchy is gathered into one list, stopping at children that have
 * their own NetworkIdentity. The server sends the bodies' positions, z rotations and velocities in
 * a client RPC every transmitInterval seconds, and each client stores a packet as the destination
 * while its current pose becomes the start. Between packets a client interpolates toward the
 * destination, extrapolates with the sent velocity when a packet is late, and snaps once a packet
 * is very late. The per-body arrays are matched only by index, so both sides must collect bodies
 * in the same order.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;

[NetworkSettings(channel = 2)]
public class SyncTransform : NetworkBehaviour
{
    public int playerNumber;
    [SyncVar]
    public float originalRotation;

    public bool isServer;
    /// <summary>
    /// Time since the last packet in units of transmitInterval: 0 right after a packet, 1 when the
    /// next one is due.
    /// </summary>
    public float networkFrameDone;
    public bool useAdvancedSynchronization = false;
    /// <summary>
    /// Seconds between server sends; clients also use it as the expected gap when scaling
    /// interpolation.
    /// </summary>
    [SerializeField] public float transmitInterval = 0.1f;
    protected List<GameObject> children = new List<GameObject>();
    protected TransformInfo[] startTransforms;
    protected TransformInfo[] destinationTransforms;

    /// <summary>
    /// Set when a packet is more than two intervals late; it makes the next in-time frame jump
    /// straight to the destinations.
    /// </summary>
    protected bool snap;
    protected float nextTransmitTime;
    protected float lastUpdateTime;
    protected MyNetworkManager networkManager;

    protected bool syncAngularVelocities;

    protected float lastPacket;

    protected virtual void Awake()
    {
        // Without an active client this component and its NetworkIdentity are turned off, so
        // neither sending nor interpolation runs.
        if (!NetworkClient.active)
        {
            enabled = false;
            GetComponent<NetworkIdentity>().enabled = false;
        }
    }

    protected virtual void Start()
    {
        networkManager = (MyNetworkManager)NetworkManager.singleton;
        // Must be set before bodies are collected, because AddRigidbodyToObserve reads it to
        // decide whether to freeze each body.
        isServer = NetworkServer.active;

        AddRigidbodiesToObserve(gameObject);

        // Start and destination both begin at the current pose, so interpolation holds the bodies
        // still until the first packet arrives.
        startTransforms = new TransformInfo[children.Count];
        destinationTransforms = new TransformInfo[children.Count];
        for (int i = 0; i < children.Count; ++i)
        {
            startTransforms[i].position.x = children[i].transform.position.x;
            startTransforms[i].position.y = children[i].transform.position.y;
            startTransforms[i].rotation = children[i].transform.rotation.eulerAngles.z;

            destinationTransforms[i].position.x = children[i].transform.position.x;
            destinationTransforms[i].position.y = children[i].transform.position.y;
            destinationTransforms[i].rotation = children[i].transform.rotation.eulerAngles.z;
        }
    }

    void AddRigidbodiesToObserve(GameObject observable)
    {
        AddRigidbodyToObserve(observable);

        // The recursion leaves out any child with its own NetworkIdentity, together with
        // everything below it.
        foreach (Transform child in observable.transform)
        {
            //The child is not a new car/robot.
            if (child.GetComponent<NetworkIdentity>() == null)
            {
                AddRigidbodiesToObserve(child.gameObject);
            }
        }
    }

    void AddRigidbodyToObserve(GameObject observable)
    {
        Rigidbody2D body = observable.GetComponent<Rigidbody2D>();
        if (body != null)
        {
            children.Add(body.gameObject);

            // Clients freeze the body so that local physics cannot move it against the synced
            // pose, and set its z rotation to the synced originalRotation.
            if (!isServer)
            {
                body.constraints = RigidbodyConstraints2D.FreezeAll;
                observable.gameObject.transform.rotation = Quaternion.Euler(0, 0, originalRotation);
            }
        }
    }

    void Update()
    {
        if (isServer)
        {
            TransmitPosition();
        }
        else
        {
            LerpPosition();
        }
    }

    protected virtual void LerpPosition()
    {
        // E.g. with transmitInterval 0.1: 0.05 s after a packet this is 0.5 (halfway), 0.15 s
        // gives 1.5 (extrapolate) and 0.25 s gives 2.5 (late).
        networkFrameDone = (Time.realtimeSinceStartup - lastUpdateTime) / transmitInterval;

        // Past two intervals the packet counts as late: the loop sets snap and leaves every body
        // where it is.
        bool faultySpeed = networkFrameDone > 2;

        for (int i = 0; i < children.Count; ++i)
        {
            GameObject child = children[i];
            Vector2 start = startTransforms[i].position;
            Vector2 end = destinationTransforms[i].position;

            float startAngle = startTransforms[i].rotation;
            float endAngle = destinationTransforms[i].rotation;

            Vector3 velocity = destinationTransforms[i].velocity;

            if (faultySpeed)
            {
                snap = true;
            }
            else if (snap)
            {
                child.transform.position = end;
                child.transform.rotation = Quaternion.Euler(0, 0, endAngle);

                // Cleared at the last body, so every body snaps.
                snap = i < children.Count - 1;
            }
            else
            {
                // Past the expected arrival time the body keeps moving by the last sent velocity
                // instead of stopping at the destination.
                if (networkFrameDone > 1)
                {
                    children[i].transform.position = children[i].transform.position + velocity * Time.deltaTime;
                }
                else
                {
                    children[i].transform.position = Vector2.Lerp(start, end, networkFrameDone);
                }

                // SlerpUnclamped lets the rotation pass the destination angle when
                // networkFrameDone exceeds 1, so the body keeps turning beyond the sent value.
                child.transform.rotation = Quaternion.SlerpUnclamped(Quaternion.Euler(0, 0, startAngle), Quaternion.Euler(0, 0, endAngle), networkFrameDone);
            }
        }
    }

    /// <summary>
    /// The arrays are parallel and indexed like children, and each call carries one sample of every
    /// body.
    /// </summary>
    [ClientRpc]
    protected void RpcProvidePositionToClient(float[] positionsX, float[] positionsY, float[] rotations, float[] velocitiesX, float[] velocitiesY)
    {
        SetTransforms(positionsX, positionsY, rotations, velocitiesX, velocitiesY);
    }
    [ClientRpc]
    protected void RpcProvideDetailedPositionToClient(float[] positionsX, float[] positionsY, float[] rotations, float[] velocitiesX, float[] velocitiesY, float[] angularVelocities)
    {
        SetTransforms(positionsX, positionsY, rotations, velocitiesX, velocitiesY);
    }

    /// <summary>
    /// Only clients apply packets, and an empty body list returns early. Each start is the body's
    /// pose when the packet arrives, not the previous destination, so motion continues from
    /// wherever interpolation had reached. The arrays need at least children.Count entries.
    /// </summary>
    protected virtual void SetTransforms(float[] positionsX, float[] positionsY, float[] rotations, float[] velocitiesX, float[] velocitiesY)
    {
        if (!isServer)
        {
            if (children.Count == 0)
            {
                return;
            }

            for (int i = 0; i < children.Count; ++i)
            {
                startTransforms[i].position.x = children[i].transform.position.x;
                startTransforms[i].position.y = children[i].transform.position.y;
                startTransforms[i].rotation = children[i].transform.rotation.eulerAngles.z;

                destinationTransforms[i].position.x = positionsX[i];
                destinationTransforms[i].position.y = positionsY[i];
                destinationTransforms[i].rotation = rotations[i];
                destinationTransforms[i].velocity.x = velocitiesX[i];
                destinationTransforms[i].velocity.y = velocitiesY[i];
            }

            // Resetting the clock makes networkFrameDone restart from 0 for the new segment.
            lastUpdateTime = Time.realtimeSinceStartup;
        }
    }

    /// <summary>
    /// nextTransmitTime starts at 0, so the first Update after Start sends at once.
    /// </summary>
    [Server]
    void TransmitPosition()
    {
        var curTime = Time.realtimeSinceStartup;

        if (curTime > nextTransmitTime)
        {
            float[] positionsX = new float[children.Count];
            float[] positionsY = new float[children.Count];
            float[] rotations = new float[children.Count];
            float[] velocitiesX = new float[children.Count];
            float[] velocitiesY = new float[children.Count];

            for (int i = 0; i < children.Count; ++i)
            {
                positionsX[i] = children[i].transform.position.x;
                positionsY[i] = children[i].transform.position.y;
                rotations[i] = children[i].transform.rotation.eulerAngles.z;
                velocitiesX[i] = children[i].GetComponent<Rigidbody2D>().velocity.x;
                velocitiesY[i] = children[i].GetComponent<Rigidbody2D>().velocity.y;
            }
            RpcProvidePositionToClient(positionsX, positionsY, rotations, velocitiesX, velocitiesY);
            // The next send is scheduled from this send's real time, so intervals are not affected
            // by Time.timeScale.
            nextTransmitTime = curTime + transmitInterval;
        }
    }

    /// <summary>
    /// Pose of one body: 2D position, a velocity whose z SetTransforms leaves at 0, z rotation in
    /// degrees, and angular velocity.
    /// </summary>
    public struct TransformInfo
    {
        public Vector2 position;
        public Vector3 velocity;
        public float rotation;
        public float angularVelocity;
    }

    // this custom list type layout my implementation as read/write component values exactly as I want instead of having to write + manage + wire an array of Vector3 and an array of floats separately
    public class MySyncList : SyncListStruct<TransformInfo>
    {
        /// <summary>
        /// Fields are written in a fixed order (Vector2, Vector3, then two floats), and
        /// DeserializeItem reads them back in that same order.
        /// </summary>
        public override void SerializeItem(NetworkWriter writer, TransformInfo item)
        {
            writer.Write(item.position);
            writer.Write(item.velocity);
            writer.Write(item.rotation);
            writer.Write(item.angularVelocity);
        }

        public override TransformInfo DeserializeItem(NetworkReader reader)
        {
            TransformInfo item = new TransformInfo();
            item.position = reader.ReadVector2();
            item.velocity = reader.ReadVector3();
            item.rotation = reader.ReadSingle();
            item.angularVelocity = reader.ReadSingle();
            return item;
        }
    }
}
