using UnityEngine;

/// <summary>
/// The inspection minigame; the condition states choose which sequence it plays and observes.
/// </summary>
public class Minigame : MonoBehaviour
{
	public Transform Sequencer;
	public Transform Observation;
}
