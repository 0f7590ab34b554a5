using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class RandomTorque : MonoBehaviour {

    public Vector2 forceRange;

    private Rigidbody2D _rb;

    void Awake()
    {
        _rb = GetComponent<Rigidbody2D>();
    }

    void Update()
    {
        // A fresh random torque every frame, so the spin it builds depends on frame rate.
        _rb.AddTorque( Random.Range(forceRange.x, forceRange.y));
    }
}
