using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's state that the incident markers use: investigation costs, the scene's incidents, the
/// hours of energy left and the start of each turn.
/// </summary>
public class Game : MonoBehaviour
{
	[Serializable]
	public class GameConfig
	{
		/// <summary>
		/// Hours that each investigation level costs.
		/// </summary>
		public int[] IncidentInvestigationCosts = new int[0];
	}

	public GameConfig Config = new GameConfig();
	public List<Incident> Incidents = new List<Incident>();
	public int Energy;

	public event Action TurnStarted;

	public void StartTurn()
	{
		if (TurnStarted != null)
			TurnStarted();
	}

	/// <summary>
	/// Spends the energy for the incident's next investigation step and takes that step; false when
	/// the incident can't be investigated or there is not enough energy left.
	/// </summary>
	public bool TryInvestigateIncident(Incident incident)
	{
		if (!incident.CanBeInvestigated)
			return false;

		int cost = incident.NextEnergyCost;
		if (Energy < cost)
			return false;

		Energy -= cost;
		incident.AdvanceInvestigationLevel();
		return true;
	}
}
