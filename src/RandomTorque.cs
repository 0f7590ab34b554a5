using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class RandomTorque : MonoBehaviour {

    public Vector2 forceRange;

    private Rigidbody2D _rb;

    void Awake()
    {
        _rb = GetComponent<Rigidbody2D>();
    }

    void FixedUpdate()
    {
        // A fresh random torque every physics step, so the spin does not depend on frame rate.
        _rb.AddTorque( Random.Range(forceRange.x, forceRange.y));
    }
}
