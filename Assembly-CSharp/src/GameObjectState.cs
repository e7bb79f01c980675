/*
 * On InitializeCondition, reads the sibling InspectionCondition's Active and enables OnGameObject
 * with its children when true, OffGameObject when false; a null one is skipped.
 */
using Crucible.Extensions;
using UnityEngine;

public class GameObjectState : MonoBehaviour
{
	public GameObject OnGameObject;
	public GameObject OffGameObject;

    void InitializeCondition()
    {
        var active = GetComponent<InspectionCondition>().Active;

        if (OnGameObject != null)
        {
            OnGameObject.SetActiveRecursively(active);
        }

        if (OffGameObject != null)
        {
            OffGameObject.SetActiveRecursively(!active);
        }
    }
}
