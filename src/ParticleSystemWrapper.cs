using UnityEngine;

/// <summary>
/// Owns one particle system, created from the prefab on the first Init and set up again on each
/// later Init. Emit moves it and plays it. While IsPlaying is true, Update edits the live
/// particles: it can kill those below a height and turn them to face their velocity. Init must run
/// before Emit.
/// </summary>
public class ParticleSystemWrapper : MonoBehaviour
{
    public bool IsPlaying { get; private set; }

    private ParticleSystem _particleSystem;
    private int _maxParticles;
    private ParticleSystem.Particle[] _particles;
    private float _targetRotation;
    private float _emissionRate;
    private float _startSpeed;

    private bool _rotate;
    private bool _dieBelowSpecifiedHeight;
    private float _dieBelowHeight;

    private void Update()
    {
        if (IsPlaying) {
            // The buffer is sized to maxParticles in Init, and the returned count limits the loop
            // to particles that are alive.
            int aliveParticles = _particleSystem.GetParticles(_particles);

            for (int i = 0; i < aliveParticles; i++) {
                if (_dieBelowSpecifiedHeight) {
                    if (_particles[i].position.y < _dieBelowHeight) {
                        // A negative remaining lifetime makes the system remove the particle once
                        // the change is written back.
                        _particles[i].lifetime = -1f;
                    }
                }

                if (_rotate) {
                    var angle = Mathf.Atan2(_particles[i].velocity.y, _particles[i].velocity.x);
                    // Example: velocity (0, 1) gives atan2 = pi/2, so the rotation becomes -90 -
                    // targetRotation degrees.
                    _particles[i].rotation = -angle*Mathf.Rad2Deg - _targetRotation;
                }
            }
            _particleSystem.SetParticles(_particles, aliveParticles);

            // IsPlaying clears only when emission has stopped and every particle is gone. A
            // lingering effect therefore keeps counting as playing.
            if (!_particleSystem.isPlaying && aliveParticles == 0) {
                IsPlaying = false;
            }
        }
    }

    public void Init(GameObject particleSystemPrefab, bool rotate, float targetRotation, bool dieBelowSpecifiedHeight, float dieBelowHeight, float intensity) {
        if (_particleSystem == null) {
            _particleSystem = Instantiate(particleSystemPrefab).GetComponent<ParticleSystem>();
            _particleSystem.transform.parent = transform;
            // The base rate and speed are taken once, at creation, so they always come from the
            // prefab.
            _emissionRate = _particleSystem.emissionRate;
            _startSpeed = _particleSystem.startSpeed;
        }
        _particleSystem.enableEmission = true;
        // The intensity scales the system's own values, so a reused system is not scaled again.
        _particleSystem.emissionRate = _emissionRate * intensity;
        _particleSystem.startSpeed = _startSpeed * intensity;
        // The buffer is reallocated on each Init to match the system's current maxParticles.
        _particles = new ParticleSystem.Particle[_particleSystem.maxParticles];
        _targetRotation = targetRotation;
        _rotate = rotate;
        _dieBelowSpecifiedHeight = dieBelowSpecifiedHeight;
        _dieBelowHeight = dieBelowHeight;
    }

    public void Emit(Vector3 position) {
        _particleSystem.transform.position = position;
        IsPlaying = true;
        _particleSystem.Play();
    }
}
