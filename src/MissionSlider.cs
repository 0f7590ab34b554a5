/*
 * Toggles a mission panel between the "MakeBig" and "MakeSmall" animator triggers with a cog
 * sound. Disabling resets the state, so the next toggle makes the panel big.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class MissionSlider : MonoBehaviour
{
	bool	heighten = false;		// um zu wissen, ob er gerade sichtbar ist.
	Animator animator;

	private void OnEnable() {
		if(animator == null) {
			animator = GetComponent<Animator>();
		}
	}

	private void OnDisable() {
		heighten = false;
	}

	public void Toggle() {
		heighten = !heighten;
		if(heighten) {
			animator.SetTrigger("MakeBig");
		}
		else {
			animator.SetTrigger("MakeSmall");
		}
		SingletonBase<AudioManager>.Instance.FXPlayOneShot("CogWheel", true);
	}

}
