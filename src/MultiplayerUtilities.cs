using UnityEngine;

/// <summary>
/// Helpers for the online scenes.
/// </summary>
public static class MultiplayerUtilities {
    /// <summary>
    /// An online client sees the world through a mirroring camera (CameraFlipper), so its
    /// background is mirrored once more to read the right way round.
    /// </summary>
    public static ArenaBackground FlipBackground(ArenaBackground background) {
        Vector3 scale = background.transform.localScale;
        background.transform.localScale = new Vector3(-scale.x, scale.y, scale.z);

        return background;
    }
}
