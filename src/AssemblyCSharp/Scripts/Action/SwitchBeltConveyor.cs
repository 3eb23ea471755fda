/*
 * Attack switch that reverses the facing of every belt conveyor whose objectId matches targetId,
 * read from generateData.atk. Start sets the Right and Left animator flags from the current
 * validity and, when valid, flips the targets at once. Each later validity change goes through
 * OnLogicChange. It sets the flags, flips the targets, shows the message chosen by
 * generateData.def, and blocks targeting and attacks for 0.5 seconds.
 */
using UnityEngine;
using System.Collections;

public class SwitchBeltConveyor : AttackSwitchBase
{
	private int logicChangeCount = 0;

	private const string ANIMATOR_PARAM_RIGHT = "Right";
	private const string ANIMATOR_PARAM_LEFT  = "Left";
	private const float ANIM_LENGTH = 0.5f;

	[SerializeField]
	private int targetId = -1;

	[SerializeField]
	private Message.Common_msg message;

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();

		if(IsValid)
		{
			fwk.SetBool(ANIMATOR_PARAM_LEFT , false);
			fwk.SetBool(ANIMATOR_PARAM_RIGHT , true);
			ChangeBeltConveyorDirection();
		}
		else
		{
			fwk.SetBool(ANIMATOR_PARAM_LEFT , true);
			fwk.SetBool(ANIMATOR_PARAM_RIGHT , false);
		}
	}

	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);
		
		InGameManager.PlacementObject stageObject = baseData as InGameManager.PlacementObject;
		if(stageObject.generateData == null)
		{
			string s = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HARDCODE_PLACEOBJ_SWITCH_BELT_CONVEYOR_ERR_STAGE_OBJECT_MASTER);
			return;
		}
		
		//操作を反転させるベルトコンベアのオブジェクトを取得
		targetId = stageObject.generateData.atk;
		int red_canceled = stageObject.generateData.def;

		// The enum member name is built from def, so def 2 gives BELT_CONVEYOR_CHANGE_2; a def
		// with no matching member makes Enum.Parse throw.
		message = (Message.Common_msg)System.Enum.Parse(typeof(Message.Common_msg), "BELT_CONVEYOR_CHANGE_" + red_canceled);
	}
	
	protected override void OnLogicChange ()
	{
		logicChangeCount++;
		// Skips the first call, which comes from the initial Validate or Invalidate in
		// SwitchBase.Start when that runs; this class's Start already handles the starting
		// direction.
		if(logicChangeCount <= 1)
		{
			return;
		}

		IsTargetable = false;
		IsAttackable = false;

		if(IsValid)
		{
			fwk.SetBool(ANIMATOR_PARAM_LEFT,false);
			fwk.SetBool(ANIMATOR_PARAM_RIGHT,true);
		}
		else
		{
			fwk.SetBool(ANIMATOR_PARAM_LEFT,true);
			fwk.SetBool(ANIMATOR_PARAM_RIGHT,false);
		}

		// Re-enables targeting and attacks after ANIM_LENGTH seconds of WaitForSeconds, which
		// follows Unity's scaled time rather than DeltaTime3D.
		StartCoroutine("OnCompleteAnim");

		ChangeBeltConveyorDirection();

		Singleton<UIManager>.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(message));
	}
	
	private IEnumerator OnCompleteAnim()
	{
		//操作不可として、アニメーションが終わったら操作を行えるようにする
		yield return new WaitForSeconds(ANIM_LENGTH);
		IsTargetable = true;
		IsAttackable = true;
	}
	
	private void ChangeBeltConveyorDirection()
	{
		//変更設定をしたベルトコンベアを探して、操作を反転させる
		foreach(StageObject obj in Singleton<StageManager>.I.stageObjects)
		{
			BeltConveyor target = obj as BeltConveyor;
			if(target == null)
			{
				continue;
			}

			if(target.objectId != targetId)
			{
				continue;
			}

			// Negating forward reverses the belt's facing, so two flips restore the original
			// direction.
			target.myTransform.forward = -target.myTransform.forward;
		}
	}
}
