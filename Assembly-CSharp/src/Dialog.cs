using Crucible.UI;
using Crucible.UI.Widgets;
using UnityEngine;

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
