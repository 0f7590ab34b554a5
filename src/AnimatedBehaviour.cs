/*
 * Swaps in the red override animator when the object is mirrored on X at startup.
 */
using UnityEngine;

public class AnimatedBehaviour : MonoBehaviour
{
    public AnimatorOverrideController redController;
	// Use this for initialization
	void Start () {
        if(transform.localScale.x < 0)
        {
            GetComponent<Animator>().runtimeAnimatorController = redController;
        }
	}
}
