/*
 * Condition that stands for one member of its conditions list, picked at random. Awake picks the
 * member and copies its name, images and flags. Activate sets Active, forwards to the member, then
 * broadcasts InitializeCondition here. PostActivate sends PostActivatePass to the member first,
 * then to this object.
 */
using System.Collections.Generic;
using UnityEngine;

public class SplitCondition : Condition
{
	public bool renameOnActivate = false;
	public List<Condition> conditions;
	
	private int conditionElement=-1;

	// Use this for initialization
	void Awake () {
		if (conditions.Count != 0)
		{
			// Picked once in Awake; with an empty list the index stays -1 and the member is
			// skipped everywhere.
			conditionElement = UnityEngine.Random.Range(0, conditions.Count);
			this.gameObject.name = conditions[conditionElement].name;

			// Copy in the images for this incident.
			HazardImage = conditions[conditionElement].HazardImage;
			FixedImage = conditions[conditionElement].FixedImage;
			Inspectable = conditions[conditionElement].Inspectable;
			Observable = conditions[conditionElement].Observable;
			Involvable = conditions[conditionElement].Involvable;
		}
	}

	public override void Activate(bool active)
	{
		Active = active;
		
		if (conditionElement != -1)
		{
			// Enable the selected condition
			conditions[conditionElement].Activate(active);
		}
		
		base.gameObject.SendMessage("InitializeCondition", SendMessageOptions.DontRequireReceiver);
	}

	public override void PostActivate()
	{
        if (conditionElement != -1)
        {
            if (renameOnActivate)
            {
                // With renameOnActivate set, the member's name is applied again at this later
                // point.
                this.gameObject.name = conditions[conditionElement].name;
            }

    		conditions[conditionElement].gameObject.SendMessage("PostActivatePass", SendMessageOptions.DontRequireReceiver);
        }
		base.gameObject.SendMessage("PostActivatePass", SendMessageOptions.DontRequireReceiver);
	}
}
