using UnityEngine;

/// <summary>
/// The backdrop behind an arena (Scene/ArenaBackground{theme}). Its screenPlaceHolder marks where
/// the big replay screen (BgScreen) hangs; the screen's canvas is parented next to it.
/// </summary>
public class ArenaBackground : MonoBehaviour {
    public GameObject screenPlaceHolder;

    public Vector3 GetScreenPosition() {
        return screenPlaceHolder.transform.position;
    }
}
