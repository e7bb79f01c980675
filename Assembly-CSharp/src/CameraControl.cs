using UnityEngine;

/// <summary>
/// Moves the camera with the drag messages of Crucible's DragInput on the same object; Active is
/// true once a drag has moved the camera and until it stops, so that the drag is not taken for a
/// click, while a press and release in place still is.
/// </summary>
public class CameraControl : MonoBehaviour
{
	public static bool Active;

	void OnDragDelta(Vector2 delta)
	{
		if (delta != Vector2.zero)
			Active = true;
		transform.position += new Vector3(delta.x, delta.y, 0f);
	}

	void OnDragStop(Vector2 position)
	{
		Active = false;
	}
}
