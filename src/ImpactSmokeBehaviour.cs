using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the attached particle system once on request and deactivates the object after the system
/// stops playing.
/// </summary>
public class ImpactSmokeBehaviour : MonoBehaviour
{
    private ParticleSystem _particleSystem;

    private void Awake()
    {
        _particleSystem = GetComponent<ParticleSystem>();
    }

    public void PlayImpactSmokeAnimation()
    {
        StartCoroutine(ImpactSmokeRoutine());
    }

    private IEnumerator ImpactSmokeRoutine() {
        _particleSystem.Play();
        // isPlaying is checked at the end of each frame until the system finishes.
        while (_particleSystem.isPlaying) {
            yield return new WaitForEndOfFrame();
        }

        // Deactivating stops this object's coroutines, so the object must be active again before
        // the next call.
        gameObject.SetActive(false);
    }
}
