/*
 * Mirrors the camera image left to right through a projection x-scale of -1, and inverts culling
 * while rendering so faces with flipped winding still draw.
 */
using UnityEngine;

public class CameraFlipper : MonoBehaviour
{
	private Vector3 flipVector;
	private Camera camera;

	private void Awake()
	{
		flipVector = new Vector3(-1, 1, 1); //flip horizontally
		camera = GetComponent<Camera>();
	}

	private void OnPreCull()
	{
		// Resetting first stops the flip compounding each frame.
		camera.ResetWorldToCameraMatrix();
		camera.ResetProjectionMatrix();
		camera.projectionMatrix = camera.projectionMatrix * Matrix4x4.Scale(flipVector);
	}
	
	private void OnPreRender()
	{

		GL.invertCulling = true;
	}

	private void OnPostRender()
	{
		GL.invertCulling = false;
	}
}
