using UnityEngine;

/// <summary>
/// Spins the object in place. It can copy its speed from an orbit component.
/// </summary>
public class RotationMovement : MonoBehaviour
{
	[HideInInspector]
	public Transform _transform;
    public float speed;
	public bool randomizeDirection;
	public RotateAroundMovement parentMovement;
	public float multiplier = 1f;

	private void Awake()
	{
		_transform = GetComponent<Transform>();

		if ((randomizeDirection) && (Random.Range(0, 2) == 0))
		{
			speed = -speed;
		}
	}

	private void Start()
	{
		if (parentMovement != null)
		{
			// Start runs after every Awake, so this reads the orbit speed after any random flip.
			// It also replaces this component's own flip.
			speed = parentMovement.speed;
		}
	}

	private void Update()
	{
		// Rotate works in local space by default, so the local z axis spins the object in place.
		_transform.Rotate(Vector3.forward * speed * multiplier * Time.deltaTime);
	}
}
