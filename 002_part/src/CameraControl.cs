using UnityEngine;

/// <summary>
/// Moves the camera with the drag messages of Crucible's DragInput on the same object; Active is
/// true while a drag goes on, so that the drag is not taken for a click.
/// </summary>
public class CameraControl : MonoBehaviour
{
	public static bool Active;

	void OnDragStart(Vector2 position)
	{
		Active = true;
	}

	void OnDragDelta(Vector2 delta)
	{
		transform.position += new Vector3(delta.x, delta.y, 0f);
	}

	void OnDragStop(Vector2 position)
	{
		Active = false;
	}
}
