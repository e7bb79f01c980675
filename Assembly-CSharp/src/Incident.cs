/*
 * Holds incident data and a stepwise investigation. investigationLevel indexes
 * InvestigationResults, and AdvanceInvestigationLevel moves it forward. The Current* properties
 * read the explanation, hazards and cost for the level reached, and return empty or zero when no
 * level is reached or results are exhausted. Costs come from the Game found in Start.
 */
using System;
using System.Collections.Generic;
using Crucible.Extensions;
using UnityEngine;

[Serializable]
public class Incident : MonoBehaviour
{
	public string[] InjuryResultStrings=new string[3];
    private Game Game;
	public int ActiveDuration = 1;
	public int TurnsToInvestigate = 1;
	public int TurnsLeft { get; set; }
	public int TurnsLeftToInvestigate { get; set; }
	public Texture Icon;
	public string Type;
	public string Description;
	public string Location;
	public Hazard Cause;
	public Employee Victim;
	public bool ManagementFail;
	public int DirectCost;
	public int IndirectCostPerTurn;
	public bool Active;
	public bool CanBeInvestigated
	{
		get
		{
			return
                this.Active && TurnsLeftToInvestigate > 0 && !ExhaustedInformation;
		}
	} 
	public string CompletionText;
	public Texture CompletionImage;
	public InvestigationResult[] InvestigationResults;

	public bool ExhaustedInformation
	{
		get
		{ 
			// With 3 results, level 3 counts as exhausted.
			return this.investigationLevel >= InvestigationResults.Length;

		}
	}

	public void ResetInvestigationLevel()
	{
		// -1 marks no level reached, so the next advance lands on result 0.
		investigationLevel = -1;
	}

	public bool AdvanceInvestigationLevel()
	{
		investigationLevel++;
		// True while the new level still indexes a result; with 2 results, advancing from 1 to 2
		// returns false.
		return investigationLevel < InvestigationResults.Length;
	}

	[Serializable]
	public class InvestigationResult
	{
		public string Explanation;
		public Hazard[] RevealedHazards;
	}

	/// <summary>
	/// Starts at 0, so until a reset the first result already counts as reached.
	/// </summary>
	private int investigationLevel = 0;

	public IEnumerable<Hazard> RevealedHazards
	{
		get
		{
			List<Hazard> l=new List<Hazard>();
			// Gathers hazards from every level up to the current one: level 1 gives results 0 and
			// 1, level -1 gives none.
			for (int i = 0; i <= investigationLevel && i < InvestigationResults.Length; i++)
			{
				l.AddRange(InvestigationResults[i].RevealedHazards);
			}
			return l;
		}

	}

	public IEnumerable<Hazard> CurrentRevealedHazards
	{
		get
		{
			if (investigationLevel<0 || ExhaustedInformation)
			{
				return new Hazard[0];
			}
			return InvestigationResults[investigationLevel].RevealedHazards;

		}
	}

	public string CurrentExplanation
	{
		get
		{
			if (investigationLevel < 0 || ExhaustedInformation)
			{
				return string.Empty;
			}
			return InvestigationResults[investigationLevel].Explanation;
		}
	}

    public int CurrentEnergyCost
    {
        get
        {
            if (investigationLevel < 0 || ExhaustedInformation)
            {
                return 0;
            }
            // Game is set in Start, so this getter relies on Start having run.
            return 
                Game.Config.IncidentInvestigationCosts[investigationLevel];
        }
    }

    public int NextEnergyCost
    {
        get
        {
            // Zero from level 2 upward; otherwise the following level's cost, with Game looked up
            // on each call.
            if (investigationLevel >= 2 || ExhaustedInformation)
            {
                return 0;
            }
            return 
                GameObjectExtensions.FindObjectOfType<Game>().Config.
                    IncidentInvestigationCosts[investigationLevel + 1];
        }
    }

	void Start()
	{
        Game = FindObjectOfType(typeof (Game)) as Game;
	}

	/// <summary>
	/// Direct 100, 20 per turn and duration 3 give 100 + 20 × 3 = 160.
	/// </summary>
	public int TotalCost { get { return DirectCost + IndirectCostPerTurn * ActiveDuration; } }

	[Serializable]
	public enum IncidentType
	{
		Crushing
	}
}
