/*
 * Holds the stage while a talk is read by other players. Start stops the local player's charge and
 * current action and hides the virtual stick. When CoopManager is valid and not single play, it
 * shows a reading-talk wait dialog, and in a coop session it turns off self kick. Update moves
 * straight to the Playing state when CoopManager reports a single player; otherwise the state
 * stays until something else changes it, and OnExit closes the wait dialog.
 */
using UnityEngine;

public class StageManagerStateTalkWaiting : StageManagerStateBase
{

	public StageManagerStateTalkWaiting(StageManager sm) : base(sm) { }

	public override int GetID()
	{ return (int)StageManager.StateID.TalkWaiting; }

	/// <summary>ステート開始時処理(1回)</summary>
	public override void Start()
	{
		// プレイヤーの攻撃を止める.
		if (CharacterManager.I.myChara != null)
		{
			UserController uc = CharacterManager.I.myChara.controller as UserController;
			uc.ResetCharge(false);
			CharacterManager.I.myChara.ForceCancelAction();
		}
		InGameManager.I.virtualStick.SetVirtualStickDisp(false);
		
		if (Singleton<CoopManager>.IsValid() && !Singleton<CoopManager>.I.IsSinglePlay) {
			UI_WaitStatusDialog.OpenWaitStatusDialog(UI_WaitStatusDialog.WaitStatus.READING_TALK);
		}
		if( Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop ) {
			Singleton<CoopManager>.I.IsEnableSelfKick = false;
		}
	}

	/// <summary>更新処理</summary>
	public override IState Update()
	{
		//シングルプレイだったらTalkWaitでネットワーク操作を防ぐ必要ないので、すぐにPlayState
		if (Singleton<CoopManager>.I.IsSinglePlayer()) {
			return new StageManagerStatePlaying(StageManager.I);
		}

		return this;
	}

	/// <summary>ステート終了前処理(1回)</summary>
	public override void OnExit(IState prev_state)
	{
		UI_WaitStatusDialog.CloseWaitStatusDialog();
	}

}
