/*
 * Step machine for a builder character in town. It walks from the base to a target building,
 * climbs onto it and works, then walks back to the base and hides. Thinking advances the steps:
 * Appar, MoveToTargetBuilding, ReturnToAjito and ReturnToCenter move on by distance or move-end
 * checks. MoveToTargetTop and Working wait for outside calls to StartWorking and
 * ReturnBackCityBase. The Wait step counts down waitTimer and then calls StartBuilding.
 */
using UnityEngine;

public class TownCarpenterController : ControllerBase
{
	public enum StepID
	{
		Appar = 0,
		MoveToTargetBuilding,	// 目的地へ
		MoveToTargetTop,	// 建物の上に登る
		Working,			// 作業中
		ReturnToAjito,		// アジトに戻る
		ReturnToCenter,		// 拠点中央に戻る
		Idle,
		Wait,
	}

	private StepID step = StepID.Appar;
	public StepID Step { get { return step; } set { step = value; } }
	public Building targetHouse;
	private Vector3 marginPos = new Vector3();
	public Vector3 MarginPos { get { return marginPos; } set { marginPos = value; } }
	public StageObject move_target;
	/// <summary>
	/// Set by SetWaitTime and only counted down in the Wait step; it is not reset after firing.
	/// </summary>
	private float waitTimer = 0.5f;

	public override bool Thinking()
	{
		switch(step)
		{
		// No method here sets Wait; it is entered through the Step property, and StartBuilding
		// moves it on to Appar, so it fires once.
		case StepID.Wait:
			waitTimer -= Time.deltaTime;
			if( waitTimer < 0.0f )
			{
				StartBuilding(targetHouse);
			}
			break;
		case StepID.Appar:
			// The move to the building is issued and the step advances in the same call.
			owner.MovePos(targetHouse.ModelObject.transform.position, true, false); 
			step = StepID.MoveToTargetBuilding;
			break;
		case StepID.MoveToTargetBuilding:
			// The move is issued again if the character went idle before arriving.
			if(owner.StateContext.CurrentState.GetID() == (int)Character.StateID.Idle) {
				owner.MovePos(targetHouse.ModelObject.transform.position, true, false); 
			}
			{
				// (GridX+1)*2*0.5 equals GridX+1. Example: GridX 2 and GridZ 3 give 3*4 = 12, so
				// the climb starts within about 3.46 units on the ground plane.
				float GridSizeX = (targetHouse.GridX+1) * 2 * 0.5f;
				float GridSizeZ = (targetHouse.GridZ+1) * 2 * 0.5f;
				Vector3 distance = targetHouse.ModelObject.transform.position - owner.myTransform.position;
				distance.y = 0;
				if( distance.sqrMagnitude < GridSizeX * GridSizeZ) {
					// MoveToBuildingTop casts the owner to Monster_0008, so this controller needs
					// that owner type.
					MoveToBuildingTop();
					step = StepID.MoveToTargetTop;
				}
			}
			break;
		case StepID.MoveToTargetTop:
			break;
		case StepID.Working:
			break;
		case StepID.ReturnToAjito:
			if(owner.StateContext.CurrentState.GetID() == (int)Character.StateID.Idle) {
				owner.MovePos (Singleton<TownManager>.I.CityBases.GetFrontPosition(), true, false); 
			}
			{
				Vector3 distance = Singleton<TownManager>.I.CityBases.GetFrontPosition() - owner.myTransform.position;
				distance.y = 0;
				// Within one unit of the base front, the character walks on to the base model's
				// position.
				if( distance.sqrMagnitude < 1.0f) {
					owner.MovePos (Singleton<TownManager>.I.CityBases.ModelObject.transform.position, false, false); 
					step = StepID.ReturnToCenter;
				}
			}
			break;
		case StepID.ReturnToCenter:
			if (owner.IsMoveEnd)
			{
				// After hiding, the Idle step does nothing until StartBuilding is called again.
				owner.gameObject.SetActive (false);
				step = StepID.Idle;
			}
			break;
		}

		return true;
	} 

	private void MoveToBuildingTop()
	{
		// Turned off before the jump; StartBuilding and ReturnBackCityBase turn it back on.
		owner.characterController.enabled = false;
		((Monster_0008)owner).JumpBuilding ();
	}

	public void StartWorking()
	{
		owner.characterController.enabled = false;
		Vector3 position = targetHouse.ModelObject.transform.position + marginPos;
		// The height comes from the BoxCollider's local size.y; e.g. a size.y of 4 places the
		// worker at y 4.
		position.y = targetHouse.ModelObject.GetComponent<BoxCollider>().size.y;
		owner.myTransform.position = position;
		((Monster_0008)owner).Working();
		step = StepID.Working;
	}

	public void SetTargetBuilding(Building building)
	{
		targetHouse = building;
	}

	public void StartBuilding(Building building)
	{
		owner.characterController.enabled = true;
		targetHouse = building;
		step = StepID.Appar;
		// The next Thinking call in Appar replaces this move with a move to the building.
		owner.MovePos (Singleton<TownManager>.I.CityBases.GetFrontPosition(), true, false); 
	}

	public void ReturnBackCityBase()
	{
		owner.characterController.enabled = true;
		// A character on the roof is dropped to y 0 before walking back.
		if(step == StepID.MoveToTargetTop || step == StepID.Working) {
			Vector3 position = owner.myTransform.position;
			position.y = 0.0f;
			owner.myTransform.position = position;
		}

		owner.MovePos (Singleton<TownManager>.I.CityBases.GetFrontPosition(), true, false); 
		step = StepID.ReturnToAjito;
	}

	public void SetWaitTime( float time)
	{
		waitTimer = time;
	}
}
