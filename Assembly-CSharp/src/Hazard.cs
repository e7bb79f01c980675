using UnityEngine;

/// <summary>
/// A hazard in the scene that an incident can be caused by.
/// </summary>
public class Hazard : MonoBehaviour
{
}
