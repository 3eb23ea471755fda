/*
 * Puts a Player into an automatic-play mode for as long as the status lasts. Setup registers speed
 * and attack-speed buff rates under statusId. For the locally controlled character, when it is
 * original or standalone, Setup also disables the UserController, hides the virtual stick and adds
 * an AutoModeAIController. On the controlling side, Update checks IsEnd every frame and calls End.
 * End removes the buff, plays the end effect, restores the UserController and destroys the AI
 * controller. Warp, cannon warp, predation and stage change also call End, but only on an original
 * or standalone owner.
 */
using UnityEngine;

public class CharacterStatusAutoMode : CharacterStatus 
{
	private Player m_player = null;
	private bool m_isActive = false;
	private int m_endEffectId = -1;
	
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		var player = owner as Player;
		// Non-players are ignored, and m_isActive makes a second Setup on the same instance a
		// no-op, so the buff is not registered twice.
		if(player == null || m_isActive) { return; }
		m_player = player;

		base.Setup(owner, hit, hit.num2);
		// The end effect id follows the start effect id: num2 = 500 gives 501, and num2 = -1 gives
		// 0, which End skips because it only plays ids above zero.
		m_endEffectId = hit.num2 + 1;

		statusId = 201;
		if(Singleton<CharacterManager>.I.myChara == owner)
		{
			if(m_player.IsOriginal || m_player.IsStandalone)
			{
				//OrginalのAutoModeを作る.
				var uController = m_player.gameObject.GetComponent<UserController>();
				if(uController != null)
				{
					// Manual input is switched off and the stick hidden before the AI takes over;
					// End turns the controller back on.
					uController.enabled = false;
					Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp(false);
				}
				
				var factory = m_player.gameObject.AddComponent<AutoModeAIController>();
				if(factory != null)
				{
					factory.SetupAIController(AssetModel.AutoMode.GetAIAssetPath(hit.value));
					factory.SetSkillId(player.GetNormalAttackSkillId(0));
					// AttachOwner is called only when the new controller has no owner yet.
					if(factory.owner == null)
					{
						factory.AttachOwner();
					}
				}
			}
		}
		var param = new BuffParamData.Param();
		// Rates arrive as percentages, so statVal1 = 30 gives spdUpRate 0.3.
		param.spdUpRate = hit.statVal1 * 0.01f;
		param.atkSpdUpRate = hit.statVal2 * 0.01f;
		m_player.BuffParams.RegisterParam(statusId, param);
		m_isActive = true;
	}

	protected override void UpdateTimer()
	{
		//時限式だった場合は通常攻撃で時間をリフレッシュする(Timer終了で終了させる).
		if(timer > 0f && m_player.NonTargetingTimer > timer)
		{
			End();
		}
	}

	protected override void Update()
	{
		base.Update();
		// Coopの場合OriginalじゃないPlayerのUpdateはダミー処理.
		if(Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop && (!owner.IsOriginal && !owner.IsStandalone))
		{
			return;
		}
		// 各状態によって終了.
		if(IsEnd())
		{
			End();
		}
	}

	/// <summary>
	/// Any one of these conditions ends auto mode; the checks run in order and stop at the first
	/// one that holds.
	/// </summary>
	private bool IsEnd()
	{
		if(m_player.IsReturning) { return true; }
		if(m_player.IsAppearing) { return true; }
		if(m_player.IsRolling()) { return true; }
		if(m_player.IsResurrection()) { return true; }
		if(m_player.IsDead()) { return true; }
		if(m_player.isCarrying()) { return true; }
		// Base StateID.
		var state = m_player.StateContext.CurrentState;
		if(state is CharacterStateDown || state is CharacterStateDamageBlast || state is CharacterStateDamageUpper || state is CharacterStateInCapsule || state is PlayerStateExtremeKnockDown)
		{
			return true;
		}
		// ドドリ/追いかけっこストーリー中.
		if(Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsStartQuickTimeEvent()) { return true; }
		//その他デバフが掛かったときの強制停止
		return m_player.HaveBadStatus();
	}

	public override bool IsBad()
	{
		return false;
	}

	public override bool IsCancel()
	{
		return false;
	}

	public override void End()
	{
		if(m_player != null) 
		{
			m_player.BuffParams.RemoveParam(statusId);
		}
		if(Singleton<EffectManager>.IsValid() && m_endEffectId > 0 && owner != null)
		{
			Singleton<EffectManager>.I.Create(m_endEffectId, owner.transform);
		}
		DestoryEffect();
		// Uses the same original or standalone check as Setup before restoring input and removing
		// the AI controller.
		if(m_player.IsOriginal || m_player.IsStandalone)
		{
			var uController = m_player.gameObject.GetComponent<UserController>();
			if(uController != null)
			{
				uController.enabled = true;
				// Re-binds the controller to its owner after it was disabled for the AI.
				uController.AttachOwner();
			}
			Object.Destroy(m_player.gameObject.GetComponent<AutoModeAIController>());
		}
		base.End();
	}
	public override void OnStartWarpEffect()
	{
		OriginalEnd();
	}
	public override void OnStartCannonWarp()
	{
		OriginalEnd();
	}
	public override void OnStartPredation()
	{
		OriginalEnd();
	}
	public override  void OnStartStageChange()
	{
		OriginalEnd();
	}

	/// <summary>
	/// Only the original or standalone side ends the status on these transitions; these handlers
	/// leave other copies running.
	/// </summary>
	private void OriginalEnd()
	{
		if(m_player.IsOriginal || m_player.IsStandalone)
		{
			End();
		}
	}
}
