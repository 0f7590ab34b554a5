/*
 * Toggles a panel between its "Show" and "Hide" animator triggers, keeping track of the state
 * locally, and plays the "CogWheel" sound on every toggle.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class MenuSlider : MonoBehaviour
{
	private Animator	myAnimator;
	private bool	visible;	// um zu wissen, ob er gerade sichtbar ist.

	private void OnEnable() {
		myAnimator = GetComponent<Animator>();
	}

	/// <summary>
	/// The state starts false, so the first call shows the panel.
	/// </summary>
	public void	Toggle() {
		if(visible) {
			myAnimator.SetTrigger("Hide");
			visible = false;
		}
		else {
			myAnimator.SetTrigger("Show");
			visible = true;
		}
		SingletonBase<AudioManager>.Instance.FXPlayOneShot("CogWheel", true);
	}
}
