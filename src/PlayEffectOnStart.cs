using UnityEngine;

/// <summary>
/// Plays the attached particle system at start and, if destroyWhenFinished is set, destroys the
/// object once the effect has died out.
/// </summary>
public class PlayEffectOnStart : MonoBehaviour
{
    private ParticleSystem _effect;
    public bool destroyWhenFinished;

    private void Start()
    {
        _effect = GetComponent<ParticleSystem>();
        _effect.Play();
    }

    private void Update()
    {
        if (destroyWhenFinished)
        {
            // IsAlive also counts child systems, so destruction waits until every particle is
            // gone.
            if(!_effect.IsAlive())
                Destroy(gameObject);
        }
    }
}
