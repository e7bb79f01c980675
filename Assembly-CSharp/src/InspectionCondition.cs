/// <summary>
/// Plain Condition whose Active the state components read via GetComponent.
/// </summary>
public class InspectionCondition : Condition
{
}
