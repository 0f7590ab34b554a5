/*
 * Smooths networked transforms on clients by buffering received snapshots and showing each child
 * 0.1 seconds behind the local clock. SetTransforms queues a snapshot stamped with its arrival
 * time. LerpPosition steps through the queue until the next snapshot is no older than the target
 * time, then interpolates between current and next. When the queue runs dry it briefly
 * extrapolates with the last velocity, freezes positions once 0.1 seconds behind, and flags
 * network problems past one second.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

[NetworkSettings(channel = 2)]
public class AdvancedSyncTransform : SyncTransform {

    public struct Snapshot {
        /// <summary>
        /// One entry per child, in the same order as the children list.
        /// </summary>
        public TransformInfo[] transforms;
        public float time;

        public Snapshot(TransformInfo[] transforms, float time) {
            this.transforms = transforms;
            this.time = time;
        }
    }

    // for lag compensation
    private Queue<Snapshot> snapshots = new Queue<Snapshot>();
    /// <summary>
    /// Render delay in seconds; with a 0.05-second transmit interval it spans about two sends.
    /// </summary>
    private float interpolationStep;
    private Snapshot previousSnapshot;
    private Snapshot currentSnapshot;
    private Snapshot nextSnapshot;

    /// <summary>
    /// Set when the queue ran out less than 0.1 seconds ago; cleared only when a new snapshot is
    /// dequeued.
    /// </summary>
    bool extrapolate;

    protected override void Awake()
    {
        this.interpolationStep = 0.1f;
        this.transmitInterval = 0.05f;
        this.syncAngularVelocities = false;
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();

        // initialize snapshots
        this.previousSnapshot = new Snapshot(this.startTransforms, Time.realtimeSinceStartup);
        // All three snapshots start from the same transforms, so LerpPosition has data to read
        // before anything arrives.
        this.currentSnapshot = new Snapshot(this.startTransforms, Time.realtimeSinceStartup);
        this.nextSnapshot = new Snapshot(this.startTransforms, Time.realtimeSinceStartup);
    }

    public Vector3 GetVelocity()
    {
        // Velocity of the first child from the newest dequeued snapshot, not from the interpolated
        // state.
        return this.nextSnapshot.transforms[0].velocity;
    }

    protected override void LerpPosition() {
        bool hardExtrapolate = false;
        float currentTime = Time.realtimeSinceStartup;
        // Target time 0.1 seconds in the past: at 12.00 the children show the state received for
        // 11.90.
        float desiredTime = currentTime - this.interpolationStep;
        float hardExtrapolateAmount = 0;

        // advance to next snapshot if we have one
        while (this.nextSnapshot.time < desiredTime) {
            if (this.snapshots.Count > 0) {
                this.extrapolate = false;
                this.previousSnapshot.time = this.currentSnapshot.time;
                this.previousSnapshot.transforms = this.currentSnapshot.transforms;
                this.currentSnapshot.time = this.nextSnapshot.time;
                this.currentSnapshot.transforms = this.nextSnapshot.transforms;
                this.nextSnapshot = this.snapshots.Dequeue();
            }
            else {
                // How far the target time has run past the last snapshot. Example: 0.05
                // extrapolates, 0.3 freezes positions, and 1.5 also sets NetworkProblemsDetected.
                hardExtrapolateAmount = desiredTime - this.nextSnapshot.time;
                if (hardExtrapolateAmount > 0.1f) {
                    hardExtrapolate = true;
                }
                if (hardExtrapolateAmount > 1f)
                {
                    //Indicates network problems. 1 second of extrapolation will put you at the limit.
                    networkManager.NetworkProblemsDetected = true;
                }
                else if (!hardExtrapolate) {
                    this.extrapolate = true;
                }
                break;
            }
        }

        // determine 0-1 interpolation value
        float snapshotDuration = this.nextSnapshot.time - this.currentSnapshot.time;
        float timeElapsedSinceLastSnapshot = desiredTime - this.currentSnapshot.time;
        // Example: current at 11.85, next at 11.95 and desired 11.90 give t = 0.5. Lerp and Slerp
        // clamp t to 0..1, so once past the next snapshot the rotation holds at that snapshot's
        // value.
        float t = (timeElapsedSinceLastSnapshot / snapshotDuration);

        // interpolate between two snapshots
        for (int i = 0; i < this.children.Count; i++) {
            GameObject go = this.children[i];
            Vector2 currentPosition = this.currentSnapshot.transforms[i].position;
            Vector2 nextPosition = this.nextSnapshot.transforms[i].position;
            float currentRotation = this.currentSnapshot.transforms[i].rotation;
            float nextRotation = this.nextSnapshot.transforms[i].rotation;

            if (hardExtrapolate) {

                // This also skips the rotation update below, so the child stays exactly where it
                // is.
                continue;
            }
            else if (extrapolate) {
                // Extrapolation adds velocity times frame time to the current position instead of
                // interpolating.
                this.children[i].transform.position = this.children[i].transform.position + (this.nextSnapshot.transforms[i].velocity * Time.deltaTime);
            }else {
                this.children[i].transform.position = Vector2.Lerp(currentPosition, nextPosition, t);
            }
            go.transform.rotation = Quaternion.Slerp(Quaternion.Euler(0, 0, currentRotation), Quaternion.Euler(0, 0, nextRotation), t);
        }
    }

    protected override void SetTransforms(float[] positionsX, float[] positionsY, float[] rotations, float[] velocitiesX, float[] velocitiesY) {
        // Only clients buffer snapshots. Each array must hold at least children.Count entries.
        if (!isServer) {
            if (this.children.Count == 0) {
                return;
            }
            Snapshot newSnapshot = new Snapshot();
            newSnapshot.transforms = new TransformInfo[this.children.Count];
            for (int i = 0; i < children.Count; i++) {
                newSnapshot.transforms[i].position.x = positionsX[i];
                newSnapshot.transforms[i].position.y = positionsY[i];
                newSnapshot.transforms[i].rotation = rotations[i];
                newSnapshot.transforms[i].velocity.x = velocitiesX[i];
                newSnapshot.transforms[i].velocity.y = velocitiesY[i];
            }
            // Stamped with local arrival time, so spacing between snapshots follows network
            // arrival rather than send time.
            newSnapshot.time = Time.realtimeSinceStartup;
            this.snapshots.Enqueue(newSnapshot);
        }
    }
    private void UNetVersion() {}
    
    /// <summary>
    /// Matches the channel in the NetworkSettings attribute.
    /// </summary>
    public override int GetNetworkChannel() { return 2; }

    public override bool OnSerialize(NetworkWriter writer, bool forceAll) {
        return base.OnSerialize(writer, forceAll);
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState) {
        base.OnDeserialize(reader, initialState);
    }
}
