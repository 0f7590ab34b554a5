using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Orbits this object around the world point `point` about the z axis at speed degrees per second.
/// Awake first turns it startingRotation degrees around that point.
/// </summary>
public class RotateAroundMovement : MonoBehaviour {

    public bool randomizeDirection;
	public float speed = 5f;
    private Transform _transform;
    public Vector3 point;
	public float startingRotation;

	private void Awake()
	{
        // The direction is randomized only when no network client is active; a client keeps the
        // configured speed.
        if(!NetworkClient.active)
        {
            // Random.Range with ints excludes the upper bound, so 0 and 1 each come up about half
            // the time.
            if (randomizeDirection && Random.Range(0, 2) == 0) 
			{
				speed = -speed;
			}
        }
		
        _transform = GetComponent<Transform>();

        _transform.RotateAround(point, Vector3.forward, startingRotation);
	}

	private void Update()
	{
        _transform.RotateAround(point, Vector3.forward, speed * Time.deltaTime);
	}
}
