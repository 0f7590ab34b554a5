/*
 * Removes the explosion object once OnExplosionAnimationFinished is called, so each explosion
 * cleans itself up.
 */
using UnityEngine;

public class MineExplosion : MonoBehaviour {

	public void OnExplosionAnimationFinished()
    {
        Destroy(gameObject);
    }
}
