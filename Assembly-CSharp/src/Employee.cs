using UnityEngine;

/// <summary>
/// An employee in the scene who can be the victim of an incident.
/// </summary>
public class Employee : MonoBehaviour
{
}
