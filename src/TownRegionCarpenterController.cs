/*
 * Step machine for a builder working at a fixed position in a town section. Start places the
 * character at the base centre and sends it toward the base front. Thinking then walks it to
 * TargetPosition, snaps it there and starts work. After ReturnBackCityBase it walks to the front,
 * then to the centre, and hides. Arrival checks use squared distance 0.25, i.e. 0.5 units,
 * including height.
 */
using UnityEngine;

public class TownRegionCarpenterController : ControllerBase
{
	public enum StepID
	{
		Appar = 0,
		MoveToPosition,	// 座標に移動 : タウン拠点内で切り替わる区画エリア用
		Working,		// 作業中 : タウン拠点内で切り替わる区画エリア用
		ReturnToAjito,		// アジトに戻る
		ReturnToCenter,		// 拠点中央に戻る
		Idle,
	}

	public StepID Step { get; set; }
	
	/// <summary>
	/// タウン拠点内での区画切替で使われる、目的地
	/// </summary>
	public Vector3 TargetPosition {get;set;}

	protected override void Start()
	{
		Step = StepID.Appar;
		owner.myTransform.position = Singleton<TownManager>.I.CityBases.ModelObject.transform.position;
		// Because the character starts at the base centre, the Appar check usually passes on the
		// first Thinking call, replacing this move with one to TargetPosition.
		owner.MovePos (Singleton<TownManager>.I.CityBases.GetFrontPosition(), false, false);
	}

	public override bool Thinking()
	{
		Vector3 distance;
		switch (Step)
		{
		case StepID.Appar:
			distance = Singleton<TownManager>.I.CityBases.ModelObject.transform.position - owner.myTransform.position;
			if (distance.sqrMagnitude < 0.25f)
			{
				owner.MovePos(TargetPosition, true, false);
				Step = StepID.MoveToPosition;
			}
			break;
		case StepID.MoveToPosition:
			distance = TargetPosition - owner.myTransform.position;
			if (distance.sqrMagnitude < 0.25f)
			{
				((Monster_0008)owner).Working();
				Step = StepID.Working;

				// The position is snapped exactly to the target once work starts.
				owner.myTransform.position = TargetPosition;
			}
			break;
		case StepID.Working:
			break;
		case StepID.ReturnToAjito:
			distance = Singleton<TownManager>.I.CityBases.GetFrontPosition() - owner.myTransform.position;
			if (distance.sqrMagnitude < 0.25f) 
			{
				owner.MovePos(Singleton<TownManager>.I.CityBases.ModelObject.transform.position, false, false); 
				Step = StepID.ReturnToCenter;
			}
			break;
		case StepID.ReturnToCenter:
			if (owner.IsMoveEnd)
			{
				// After hiding, Idle has no case, so Thinking does nothing further.
				owner.gameObject.SetActive (false);
				Step = StepID.Idle;
			}
			break;
		}

		return true;
	} 

	public void ReturnBackCityBase()
	{
		// Turned back on here, although this class never turns it off.
		owner.characterController.enabled = true;
		owner.MovePos (Singleton<TownManager>.I.CityBases.GetFrontPosition(), true, false); 
		Step = StepID.ReturnToAjito;
	}
}
