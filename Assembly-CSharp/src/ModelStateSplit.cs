/*
 * Shows one of four renderer groups chosen by two flags: the sibling InspectionCondition's Active
 * and the dependant flag that SetActive stores, which ModelStateSplitDriver supplies.
 * PostActivatePass applies the choice.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ModelStateSplit : MonoBehaviour {

	[Serializable]
	public class RendererLists
	{
		public List<Renderer> OnRendererList;
		public List<Renderer> OffRendererList;
	}

	public RendererLists Active;
	public RendererLists Unactive;

	public  bool dependantInspectionConditionActive;

	public void SetActive(bool truth)
	{
		dependantInspectionConditionActive = truth;
	}

	public void PostActivatePass()
	{
		Debug.Log("here");
		// Get the inspection condition and ask if it's active.
		// If it is, turn the on object on. If not, turn it off.
		bool active = GetComponent<InspectionCondition>().Active;
		// Exactly one group is enabled: the Active lists when the dependant flag is set and the
		// Unactive lists otherwise, then On or Off by this condition; for example, active false
		// with dependant true enables only Active.OffRendererList.
		foreach(Renderer r in Active.OnRendererList)
		{
			if (r != null)
			{
				r.gameObject.SetActive(active && dependantInspectionConditionActive);
			}
		}
		foreach(Renderer r in Active.OffRendererList)
		{
			if (r != null)
			{
				r.gameObject.SetActive(!active && dependantInspectionConditionActive);
			}
		}

		foreach(Renderer r in Unactive.OnRendererList)
		{
			if (r != null)
			{
				r.gameObject.SetActive(active && !dependantInspectionConditionActive);
			}
		}
		foreach(Renderer r in Unactive.OffRendererList)
		{
			if (r != null)
			{
				r.gameObject.SetActive(!active && !dependantInspectionConditionActive);
			}
		}
	}
}
