using UnityEngine;

/// <summary>
/// Plays the attached particle system when a 2D collision starts. It stops the system when a
/// collision ends, but only once the collider is touching nothing.
/// </summary>
public class CollidingParticleEffect : MonoBehaviour
{
    private ParticleSystem _particleSystem;
    private Collider2D _collider;

    private void Awake()
    {
        _particleSystem = GetComponent<ParticleSystem>();
        _collider = GetComponent<Collider2D>();
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        _particleSystem.Play();
    }

    private void OnCollisionExit2D(Collision2D collision)
    {
        // IsTouchingLayers with no mask checks every layer, so particles keep playing while any
        // other contact remains.
        if(!_collider.IsTouchingLayers()) _particleSystem.Stop();
    }
}
