using UnityEngine;
using System.Collections.Generic;

public class ModelState : MonoBehaviour {

	public Renderer OnRenderer;
	public List<Renderer> OnRendererList;
	public Renderer OffRenderer;
	public List<Renderer> OffRendererList;
	
	/// <summary>
	/// Needs an InspectionCondition on the same object. The lists must be non-null, though null
	/// entries are skipped.
	/// </summary>
	void InitializeCondition()
	{
		// Get the inspection condition and ask if it's active.
		// If it is, turn the on object on. If not, turn it off.
		bool active = GetComponent<InspectionCondition>().Active;
		
		if (OnRenderer != null)
		{
			OnRenderer.gameObject.SetActive(active);
		}

		foreach(Renderer r in OnRendererList)
		{
			if (r != null)
			{
				r.gameObject.SetActive(active);
			}
		}
		
		if (OffRenderer != null)
		{
			OffRenderer.gameObject.SetActive(!active);
		}
		
		foreach(Renderer r in OffRendererList)
		{
			if (r != null)
			{
				r.gameObject.SetActive(!active);
			}
		}
	}
}
