/*
 * Pushes a car part forward in physics steps while its car's input points the right way. Player 1
 * needs input below -0.1 and player 2 above 0.1, which leaves a dead zone around zero. The force
 * acts along the object's right axis and scales with its horizontal local scale, read once in
 * Start.
 */
using UnityEngine;
using UnityEngine.Networking;

public class PropulsionForceBehaviour : MonoBehaviour
{
	private CarBehavior _car;
	private Rigidbody2D _rigidBody2D;
	private Transform _transform;

	public float propulsionForce = 100;

	private float _scale = 1;
    
	void Awake()
	{
        _car = GetComponentInParent<CarBehavior>();
        _rigidBody2D = GetComponent<Rigidbody2D>();
        _transform = GetComponent<Transform>();
	}

	void Start()
	{
		// Read once, so scale changes after Start do not change the force; a negative x scale
		// reverses the push.
		_scale = _transform.localScale.x;
	}
	void FixedUpdate()
	{
        float input = _car.Input;
        if ((_car.GetPlayer() == 1 && input < -0.1f) || (_car.GetPlayer() == 2 && input > 0.1f))
        {
            _rigidBody2D.AddForce(_scale * _transform.right * propulsionForce);
        } 
	}
}
