/*
 * Museum building that can be targeted only while the museum-appear tutorial talk is active. Its
 * action either opens the info menu or moves that tutorial talk forward.
 */
using UnityEngine;

public class MuseumBase : ExtBuilding
{
	protected override void Start()
	{
		base.Start();
		this.IsTargetable = false;
	}

	/// <summary>
	/// Replaces the base Update without calling it; targetability follows tutorialTalkMuseumAppear
	/// every frame.
	/// </summary>
	protected override void Update()
	{
		if (Singleton<GlobalDataManager>.I.tutorialTalkMuseumAppear)
		{
			this.IsTargetable = true;
		}
		else
		{
			this.IsTargetable = false;
		}
	}

	public override Transform GetWeakPointTransform(StageObject attacker)
	{
		return this.modelObject.transform;
	}

	public override Vector3 GetFrontPosition()
	{
		// Takes a point (GridZ + 1) × 5 units ahead of the model along the building's facing, e.g.
		// 15 for GridZ 2, and returns only its z.
		Vector3 position = this.ModelObject.transform.position + base.transform.rotation * (Vector3.forward * (float)(this.GridZ + 1) * 2f * 2.5f);
		Vector3 result = new Vector3(0f, 0f, position.z);
		return result;
	}

	public override void BuildingAction()
	{
		if (!Singleton<GlobalDataManager>.I.tutorialTalkMuseumAppear)
		{
			Singleton<TownManager>.I.BuildingInfoMenu.Open(this, delegate(bool result)
			{
				Singleton<TownManager>.I.CancelSelectBuilding(null, true);
			});
		}
		else
		{
			Singleton<SoundManager>.I.PlaySE(SoundManager.SE.decide.ToString(), false, 0f, false, false);
			// Marks the talk as read before TownManager runs the action for this building.
			Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial(GlobalDataManager.TALK_MUSEUM_APPEAR);
			Singleton<TownManager>.I.DeleteTargetBalloon();
			Singleton<TownManager>.I.OnAction(this);
		}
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
