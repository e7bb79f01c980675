/*
 * Passes its InspectionCondition state to Drive, and runs Drive's renderer pass only while Drive's
 * own condition is inactive.
 */
using UnityEngine;

public class ModelStateSplitDriver : MonoBehaviour {
	
	public ModelStateSplit Drive;
	
	void InitializeCondition()
    {
		Drive.SetActive(GetComponent<InspectionCondition>().Active);
    }
	
	void PostActivatePass()
	{
		if(!Drive.GetComponent<InspectionCondition>().Active)
		{
			Drive.PostActivatePass();
		}
	}
}
