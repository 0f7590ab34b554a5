using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Flies its object from waypoint to waypoint, round and round, and tells its triggers each time
/// it reaches one (the football BallLauncher fires on these calls).
/// </summary>
public class Plane : MonoBehaviour {
    public Transform[] waypoints;
    public float speed = 100f;

    /// <summary>
    /// Filled at run time by the components that want the calls (BallLauncher.Start).
    /// </summary>
    [HideInInspector]
    public List<IWaypointTrigger> triggers = new List<IWaypointTrigger>();

    private int _nextWaypoint;

    void Update() {
        if (waypoints == null || waypoints.Length == 0) {
            return;
        }

        Vector3 target = waypoints[_nextWaypoint].position;
        transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);

        if (transform.position == target) {
            _nextWaypoint = (_nextWaypoint + 1) % waypoints.Length;

            foreach (IWaypointTrigger trigger in triggers) {
                trigger.OnWaypointReached();
            }
        }
    }
}
