/*
 * Base for scene conditions: Activate stores Active and broadcasts InitializeCondition to sibling
 * components, then PostActivate broadcasts PostActivatePass to them for a second pass.
 */
using UnityEngine;

public abstract class Condition : MonoBehaviour
{
	public Texture HazardImage;
	public Texture FixedImage;
	public bool Inspectable;
	public bool Observable;
	public bool Involvable;
	public bool Active = false;
	public bool AlwaysActivate = false;

	public virtual void Activate(bool active)
	{
		// Active is set before the message so receivers read the new value.
		this.Active = active;
		base.gameObject.SendMessage("InitializeCondition", SendMessageOptions.DontRequireReceiver);
	}

	public virtual void PostActivate()
	{
		base.gameObject.SendMessage("PostActivatePass", SendMessageOptions.DontRequireReceiver);
	}
}
