using UnityEngine;

/// <summary>
/// Marks an object as an area of the site; its highlight uses a pure red warning.
/// </summary>
public class Area : MonoBehaviour
{
}
