using Crucible.Extensions;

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
