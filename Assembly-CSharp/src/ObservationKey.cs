/*
 * Plain data holding a time and a transition length, with no behaviour.
 */
using UnityEngine;

public class ObservationKey : MonoBehaviour
{
	public float Time;
	public float TransitionLength;
}
