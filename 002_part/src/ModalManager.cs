using System;
using System.Linq;
using Crucible.Extensions;
using Crucible.UI;
using Crucible.UI.Widgets;
using UnityEngine;

/// <summary>
/// The game's dialogs, each shown over the scene until the player closes it.
/// </summary>
public static class ModalManager
{
	public static GenericPopup GenericPopup
	{
		get { return GameObjectExtensions.FindObjectOfType<GenericPopup>(); }
	}

	public static IncidentInvestigation IncidentInvestigation
	{
		get { return GameObjectExtensions.FindObjectOfType<IncidentInvestigation>(); }
	}
}

/// <summary>
/// A dialog drawn by a UserInterface from the layout of its own name, hidden until shown.
/// </summary>
[RequireComponent(typeof(UserInterface))]
public abstract class Dialog : MonoBehaviour
{
	protected UserInterface ui;

	void Awake()
	{
		ui = GetComponent<UserInterface>();
		var layout = ScriptableObject.CreateInstance<Layout>();
		layout.LoadLayout(GetType().Name);
		ui.LoadLayout(layout);
		ui.Layout.Start();
		ui.enabled = false;
	}

	protected void SetText(string label, string text)
	{
		ui.GetWidget<Label>(label).Text = text;
	}
}

/// <summary>
/// A title, a text and an OK button that closes it.
/// </summary>
public class GenericPopup : Dialog
{
	public void Show(string title, string text)
	{
		SetText("Title", title);
		SetText("Text", text);
		ui.enabled = true;
	}

	void OK_Clicked()
	{
		ui.enabled = false;
	}
}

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
