using UnityEngine;

/// <summary>
/// The collider that lets the engine send mouse events to an incident marker.
/// </summary>
public class SmartMeshCollider : MonoBehaviour
{
}
