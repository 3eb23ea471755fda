/*
 * Information building that opens the building info menu on action. It becomes targetable once
 * tutorialMuseumTutorial is false.
 */
using UnityEngine;

public class TargetableInfomation : ExtBuilding
{
	protected override void Start()
	{
		base.Start();
		this.IsTargetable = false;
	}

	protected override void Update()
	{
		// Nothing here sets it back to false, so targeting stays on once enabled.
		if (!Singleton<GlobalDataManager>.I.tutorialMuseumTutorial)
		{
			this.IsTargetable = true;
		}
	}

	public override Transform GetWeakPointTransform(StageObject attacker)
	{
		return this.modelObject.transform;
	}

	public override void BuildingAction()
	{
		Singleton<TownManager>.I.BuildingInfoMenu.Open(this, delegate(bool result)
		{
			Singleton<TownManager>.I.CancelSelectBuilding(null, true);
		});
	}

	public override void SetDefaultBuildingMenu()
	{
		if (Singleton<TownManager>.I == null || Singleton<TownManager>.I.BuildingMenu == null)
		{
			return;
		}
		BuildingMenu buildingMenu = Singleton<TownManager>.I.BuildingMenu;
		buildingMenu.SetBuildingNameLabel(this.Data.name);
		buildingMenu.SetInfoButton(true);
	}
}
