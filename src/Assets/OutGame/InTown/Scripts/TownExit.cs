/*
 * Town exit that opens the building menu while the player is inside its trigger and closes it when
 * the player leaves.
 */
using UnityEngine;

public class TownExit : ExtBuilding
{
	private void Start()
	{
	}

	public override Transform GetWeakPointTransform(StageObject attacker)
	{
		return this.modelObject.transform;
	}

	/// <summary>
	/// Only colliders on the Player layer count; the menu is shown for this object's Building
	/// component.
	/// </summary>
	protected virtual void OnTriggerEnter(Collider collider)
	{
		if (collider.gameObject.layer == LayerMask.NameToLayer("Player"))
		{
			Building component = base.GetComponent<Building>();
			Singleton<TownManager>.I.BuildingMenu.Show(component);
		}
	}

	protected virtual void OnTriggerExit(Collider collider)
	{
		if (collider.gameObject.layer == LayerMask.NameToLayer("Player"))
		{
			Singleton<TownManager>.I.BuildingMenu.Close();
		}
	}

	public override void OnInstantiateModel()
	{
		// Adds a rigidbody with gravity off and all motion frozen, and makes the model's box
		// collider a trigger, so the trigger handlers here can fire without the exit moving.
		Rigidbody rigidbody = base.gameObject.AddComponent<Rigidbody>();
		rigidbody.useGravity = false;
		rigidbody.constraints = RigidbodyConstraints.FreezeAll;
		BoxCollider boxCollider = this.modelObject.GetComponent<BoxCollider>();
		if (boxCollider != null)
		{
			boxCollider.isTrigger = true;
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
		buildingMenu.SetActionButton(0 != this.Data.actionMode);
	}
}
