/// <summary>
/// Told by a Plane each time it reaches one of its waypoints.
/// </summary>
public interface IWaypointTrigger
{
    void OnWaypointReached();
}
