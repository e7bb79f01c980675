using System;
using System.Linq;

/// <summary>
/// What the current step of an incident's investigation found: its explanation and the hazards it
/// revealed. Closing it calls the completion.
/// </summary>
public class IncidentInvestigation : Dialog
{
	private Action completion;

	public void Show(Incident incident, Action completion)
	{
		this.completion = completion;
		SetText("Type", incident.Type);
		SetText("Explanation", incident.CurrentExplanation);
		SetText("Hazards", string.Join(", ", incident.CurrentRevealedHazards.Select(h => h.name).ToArray()));
		ui.enabled = true;
	}

	void Close_Clicked()
	{
		ui.enabled = false;
		if (completion != null)
			completion();
	}
}
