/*
 * Polls the Escape key each frame, which is how the Android back button reaches Unity, and raises
 * the static KeyDown event with Keys.AndroidBackButton unless the button was disabled through
 * EnableAndroidBackButton.
 */
using UnityEngine;

public class InputManager : SingletonBase<InputManager>
{
    public delegate void KeyDownEventHandler(Keys key);

    public static event KeyDownEventHandler KeyDown;

    public enum Keys {AndroidBackButton};

    private bool _androidBackButtonEnabled = true;
	void Update () {

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!_androidBackButtonEnabled)
            {
                // Back button is disabled, do nothing
                return;
            }
            OnKeyDown(Keys.AndroidBackButton);
        }

	}

    public void EnableAndroidBackButton(bool enabled)
    {
        _androidBackButtonEnabled = enabled;
    }

    private void OnKeyDown(Keys key)
    {
        // With no subscribers, the key press is silently dropped.
        if (KeyDown != null) KeyDown(key);
    }
}
