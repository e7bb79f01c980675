/*
 * Holds an array of text strings; Awake does nothing.
 */
using UnityEngine;

public class TalkTarget : MonoBehaviour
{
	public string[] Texts;

    void Awake()
    {
    }
}
