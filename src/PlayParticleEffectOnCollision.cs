using UnityEngine;

/// <summary>
/// Emits one particle from the first particle system found on this object or its children when a
/// collider with a listed tag hits it.
/// </summary>
public class PlayParticleEffectOnCollision : MonoBehaviour
{
    public string[] collidingTags;
    private ParticleSystem _particleSystem;

	private void Awake()
	{
	    _particleSystem = GetComponentInChildren<ParticleSystem>();
	}

	private void OnCollisionEnter2D(Collision2D col)
	{
	    for (int i = 0; i < collidingTags.Length; i++)
	    {
	        // The loop does not stop at a match, so a tag listed twice emits two particles.
	        if (col.gameObject.CompareTag(collidingTags[i]))
	            _particleSystem.Emit(1);
	    }
	}
}
