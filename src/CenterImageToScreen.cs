using UnityEngine;

public class CenterImageToScreen : MonoBehaviour
{



	/// <summary>
	/// Needs at least three ancestors; the great-grandparent becomes the parent.
	/// </summary>
	void Start()
	{
		// move self to top level, to stop inheriting the parent's scaling
		transform.parent = transform.parent.parent.parent;
		// Places the image at the world origin.
		Vector3 new_pos = new Vector3(0, 0, 0);

		RectTransform this_rect;

		this_rect = GetComponent<RectTransform>();

		// move it (surprisingly transform.position doesn't seem to work correctly)
		this_rect.position = new_pos;
	}


}
