using UnityEngine;
using Utils;

public class CameraResizer : MonoBehaviour {

	private float editorAspectRatio;


	// Use this for initialization
	void Start () {
        ResizeCamera();
    }
	
    void Update()
    {
	}

	/// <summary>
	/// Returns the orthographic half-height that fits the full level width, capped at half the
	/// level height. For example, for a level width of 1000 on a 2:1 screen, the result is 500 / 2
	/// = 250.
	/// </summary>
	public float TargetOrthoHeight()
    {
        Camera camera = gameObject.GetComponent<Camera>();
        
        // The camera is resized so the whole level width stays visible.
        float targetSize = (GlobalConstants.LevelWidthInPixels / 2f);

        // Camera resizing
        float aspectRatio = (Screen.width / (float)Screen.height);
        float relativeSize = (camera.orthographicSize * aspectRatio);
        // This is algebraically targetSize / aspectRatio, independent of the current size.
        float newOrthoSize = camera.orthographicSize / (relativeSize / targetSize);

        // If the screen is too wide, the camera must not show more than the level height.
        if ((newOrthoSize * 2) > GlobalConstants.LevelHeightInPixels)
        {
            newOrthoSize = (GlobalConstants.LevelHeightInPixels / 2f);
        }

        return newOrthoSize;
	}

	void ResizeCamera() {
		Camera camera = gameObject.GetComponent<Camera>();

        camera.orthographicSize = TargetOrthoHeight();
    }
}
