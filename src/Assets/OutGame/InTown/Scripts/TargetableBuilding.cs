/*
 * Building that is untargetable at Start and targetable from its first Update on. Its front point
 * sits just ahead of its model, and it shows an action button only when the data's actionMode is
 * nonzero.
 */
using UnityEngine;

public class TargetableBuilding : ExtBuilding
{
	protected override void Start()
	{
		base.Start();
		this.IsTargetable = false;
	}

	protected override void Update()
	{
		this.IsTargetable = true;
	}

	public override Transform GetWeakPointTransform(StageObject attacker)
	{
		return this.modelObject.transform;
	}

	public override Vector3 GetFrontPosition()
	{
		// The offset is (GridZ + 1) units along the facing, e.g. 3 for GridZ 2.
		return this.ModelObject.transform.position + base.transform.rotation * (Vector3.forward * (float)(this.GridZ + 1) * 2f * 0.5f);
	}

	public override void SetDefaultBuildingMenu()
	{
		if (Singleton<TownManager>.I == null || Singleton<TownManager>.I.BuildingMenu == null)
		{
			return;
		}
		BuildingMenu buildingMenu = Singleton<TownManager>.I.BuildingMenu;
		buildingMenu.SetBuildingNameLabel(this.Data.name);
		buildingMenu.SetActionButton(0 != this.Data.actionMode);
	}
}
