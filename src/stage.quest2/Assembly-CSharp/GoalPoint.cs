/// <summary>
/// Placement object that exposes the attack table record chosen by the atkId in its generate data,
/// through both AttackData and getAttackTableData. An unknown id or missing data leaves it null,
/// and the object reports avoid-attack as disabled.
/// </summary>
public class GoalPoint : PlacementObject
{
	private AttackTable.Data attackData;

	public override bool IsEnabledAvoidAttack => false;

	public AttackTable.Data AttackData => attackData;

	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);
		InGameManager.PlacementObject placementObject = baseData as InGameManager.PlacementObject;
		if (placementObject != null && placementObject.generateData != null)
		{
			int atkId = placementObject.generateData.atkId;
			if (AttackTable.Datas.ContainsKey(atkId))
			{
				attackData = AttackTable.Datas[atkId];
			}
		}
	}

	public override AttackTable.Data getAttackTableData()
	{
		return attackData;
	}
}
