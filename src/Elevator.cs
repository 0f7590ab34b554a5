/*
 * Pushes a rigidbody along forceDirection while it is slower than speed, and wraps it vertically
 * between -limits.y and limits.y.
 */
using UnityEngine;

public class Elevator : MonoBehaviour {

    public Vector2 forceDirection;
    public float ascensionForce = 10000f;
    public float speed = 10f;

    public Vector2 limits;

    private Rigidbody2D _rigidbody;
    private Transform _transform;

    void Awake()
    {
        _rigidbody = GetComponent<Rigidbody2D>();
        _transform = GetComponent<Transform>();
    }

    void Update()
    {
        if (_transform.position.y > limits.y)
        {
            // Lands 0.1 inside the opposite limit so the next Update does not wrap it straight
            // back; z is reset to 0.
            TeleportToPosition(new Vector3(_transform.position.x, -limits.y + 0.1f, 0));
        }
        else if (_transform.position.y < -limits.y)
        {
            TeleportToPosition(new Vector3(_transform.position.x, limits.y - 0.1f, 0));
        }
    }
         
    void TeleportToPosition(Vector3 newPosition)
    {
        _rigidbody.isKinematic = true;
        _transform.position = newPosition;
        _rigidbody.isKinematic = false;
    }

    void FixedUpdate()
    {
	    // Force is added only while the body is slower than speed, so speed acts as a soft cap
	    // that other forces can exceed.
	    if(_rigidbody.velocity.magnitude < speed)
	    {
		    _rigidbody.AddForce(forceDirection * ascensionForce);
	    }
    }
}
