/*
 * Picks one random on-sequence and one random off-sequence at Awake. InitializeCondition hands the
 * pick that matches the condition to Minigame as Sequencer and Observation, and renames this
 * object after it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class SequenceStateSplit : MonoBehaviour {

	public Minigame Minigame;
    public List<Transform> OnSequences;
    public List<Transform> OffSequences;
	public int OnIndex=-1;
	public int OffIndex=-1;

	void Awake()
	{
		// Integer Random.Range excludes its maximum, so 3 sequences give 0 to 2; an empty list
		// keeps -1, and InitializeCondition then changes nothing.
		if (OnSequences.Count > 0)
			OnIndex = UnityEngine.Random.Range(0, OnSequences.Count);
		if (OffSequences.Count > 0)
			OffIndex = UnityEngine.Random.Range(0, OffSequences.Count);
	}

    void InitializeCondition()
	{
		if (GetComponent<InspectionCondition>().Active)
        {
			if(OnIndex!=-1)
			{
				this.gameObject.name = OnSequences[OnIndex].name;
				Minigame.Sequencer = OnSequences[OnIndex];
				Minigame.Observation = OnSequences[OnIndex];
			}
        }
        else
        {
			if(OffIndex!=-1)
			{
				this.gameObject.name = OffSequences[OffIndex].name;
            	Minigame.Sequencer = OffSequences[OffIndex];
				Minigame.Observation = OffSequences[OffIndex];
			}
        }
    }
}
