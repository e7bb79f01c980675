/*
 * Deactivates the assigned renderer's GameObject during the PostActivatePass broadcast, if one is
 * set.
 */
using Crucible.Extensions;
using UnityEngine;

public class HideModel : MonoBehaviour
{
	public Renderer RendererToHide;

	private void PostActivatePass()
	{
		if (this.RendererToHide != null)
		{
			RendererToHide.gameObject.SetActive(false);
		}
	}
}
