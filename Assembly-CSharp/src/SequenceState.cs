/*
 * On InitializeCondition, gives Minigame OnSequence when the sibling InspectionCondition is active
 * and OffSequence otherwise.
 */
using UnityEngine;

public class SequenceState : MonoBehaviour
{
    public Minigame Minigame;
    public Transform OnSequence;
    public Transform OffSequence;

    void InitializeCondition()
    {
        if (GetComponent<InspectionCondition>().Active)
        {
            Minigame.Sequencer = OnSequence;
        }
        else
        {
            Minigame.Sequencer = OffSequence;
        }
    }
}
