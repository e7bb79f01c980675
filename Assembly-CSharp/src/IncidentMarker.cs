/*
 * Clickable marker listing the investigable incidents whose cause name starts with this object's
 * name. Each turn start rebuilds a menu with one toggle per incident. Checking a toggle spends
 * energy through the Game and opens the investigation or a popup. Update drops incidents that can
 * no longer be investigated, hides the renderers when none remain, and keeps the menu on screen
 * above the marker.
 */
using System.Collections.Generic;
using System.Linq;
using Crucible;
using Crucible.Extensions;
using Crucible.UI;
using Crucible.UI.Widgets;
using UnityEngine;

[RequireComponent(typeof(SmartMeshCollider))]
[RequireComponent(typeof(Highlighter))]
public class IncidentMarker : MonoBehaviour
{
	private UserInterface ui;
	public Camera Camera;
	private Game game;
	private List<Incident> incidents;
	private Highlighter highlighter;

	void Start()
	{
		this.ui = GetComponent<UserInterface>();
		this.incidents = new List<Incident>();
		this.game = FindObjectOfType(typeof (Game)) as Game;
		highlighter = GetComponent<Highlighter>();
        game.TurnStarted += RefreshMenu;
	}

    public void RefreshMenu()
    {
        // Matching is by name prefix: a marker named Shelf also picks causes named Shelf2.
        incidents = game.Incidents
            .Where(x => x.Active && x.CanBeInvestigated && x.Cause != null && x.Cause.name.StartsWith(name)).ToList();

		if (this.incidents.Count == 0)
		{
            // Don't show an empty menu.
            return;
		}

        ui.Layout.ExpandWidgetTemplate("IncidentToggle", incidents.Count);
        
		for (int i = 0; i < incidents.Count; i++)
		{
            var incident = incidents[i];
            var toggle = ui.GetWidget<Toggle>(string.Format("IncidentToggle[{0}]", i));
            toggle.Text = incident.Type +
                string.Format(" ({0} hour{1})", incident.NextEnergyCost, incident.NextEnergyCost == 1 ? string.Empty : "s");
            var r = toggle.LocalRect;
            // Stacks the toggles: with height 20 and yMin 10, toggle 2 gets top (20 + 6) × 2 + 10
            // = 62.
            toggle.LocalRect = r.WithTop(((r.height + 6) * i) + r.yMin);
            // j copies i because the lambda would otherwise capture the single loop variable and
            // see its final value.
            var j = i;
            toggle.Changed += state =>
            {
                // Checking a toggle hides the interface, starts the investigation (hiding this
                // toggle on completion) and unchecks the other toggles.
                ui.enabled = false;
                if (state)
                {
                    BeginIncidentInvestigation(incident, () => { toggle.Visible = false; });

                    for (var h = 0; h < this.incidents.Count; h++)
                    {
                        if (h == j) continue;
                        ui.GetWidget<Toggle>(string.Format("IncidentToggle[{0}]", h)).State = false;
                    }
                }
            };

		    var w = ui.GetWidget("InvestigateMenu");
            // Each pass resizes the menu, so it ends 48 below the last toggle.
            w.LocalRect = w.LocalRect.WithHeight(toggle.LocalRect.yMax + 48f);
        }
    }

	private void BeginIncidentInvestigation(Incident i, System.Action completion)
	{
		// On failure the popup is shown and the menu rebuilt; no investigation step is taken.
		if (!this.game.TryInvestigateIncident(i))
		{
			ModalManager.GenericPopup.Show("${Not_Enough_Energy/Popup_Title}", "${Not_Enough_Energy/Popup_Text/Investigate}");
			this.RefreshMenu();
			return;
        }

        this.RefreshMenu();

		// With no hazards at the new level, completion runs and a popup reports that there is no
		// more information.
		if (i.CurrentRevealedHazards.Count() == 0)
		{
			if (completion != null)
				completion();
			ModalManager.GenericPopup.Show("${No_More_Information/Popup_Title}", "${No_More_Information/Popup_Text}");
		}
		else
		{
			ModalManager.IncidentInvestigation.Show(i, completion);
		}
	}

	void Update()
	{
		// Iterating over a copy lets items be removed from incidents inside the loop.
		this.incidents.ToList().ForEach(i =>
		                                    {
		                                        if(!i.CanBeInvestigated)
													incidents.Remove(i);
		                                    });

		// The renderers show only while at least one incident remains.
		GetComponentsInChildren<Renderer>().Each(r => r.enabled = incidents.Count > 0);

		var w = ui.GetWidget("InvestigateMenu");
        var wpos = Camera.WorldToScreenPoint(transform.position + Vector3.up * 2f);
		// Screen points count y from the bottom and the menu rect counts from the top, so y is
		// flipped.
		wpos.y = Screen.height - wpos.y;

        // Moves the menu to the other side if it would overflow: at screen width 1024, x 900 with
        // width 200 becomes 700.
        if (wpos.x + w.LocalRect.width >= Screen.width)
        {
            wpos.x -= w.LocalRect.width;
        }

        if (wpos.y + w.LocalRect.height >= Screen.height)
        {
            wpos.y -= w.LocalRect.height;
		}

		w.LocalRect = w.LocalRect.WithPosition(wpos);
	}

	void BG_Clicked()
	{
		this.ui.enabled = false;
	}

    void OnMouseEnter()
    {
        highlighter.On = true;
    }

    void OnMouseExit()
    {
        highlighter.On = false;
    }

	private void OnMouseDown()
	{
	}

	private void OnMouseUp()
	{
	}

    void OnMouseUpAsButton()
    {
        // Clicks are ignored while this component is disabled or CameraControl.Active is set.
        if(!enabled || CameraControl.Active)
            return;
        
			this.PopupMenu();
		
    }
    
    public void PopupMenu()
    {
		var imw = ui.GetWidget("InvestigateMenu");
		imw.Visible = true;
        ui.enabled = true;
    }
}
