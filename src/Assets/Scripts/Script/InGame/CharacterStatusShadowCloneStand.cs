/*
 * Keeps a shadow-clone stand component alive on the owner for a set time and drives it from the
 * owner's status events. Setup reads hit.num0 as the funnel effect id, and the finish effect is
 * the next id. It reads hit.num1 as a packed value, with the high bits as OptionFlag switches and
 * the low bits as the duration. The stand is created on the first Setup and reused on later ones.
 * Warp, predation, stage-change and skill-finish notifications are passed to the stand when it
 * exists. When the timer ends, the finish effect plays and the component destroys itself, and
 * OnDestroy then destroys the stand.
 */
using System.Collections.Generic;
using UnityEngine;

/////////////////////////////////////////////////
/// <summary>
/// ステータス効果:影武者(フォースファンネル)
/////////////////////////////////////////////////
public class CharacterStatusShadowCloneStand : CharacterStatus
{
	/////////////////////////////////////////////////
	/// <summary>
	/// 効果フラグ
	/// </summary>
	private enum OptionFlag
	{
		/// <summary>
		/// SafetyKnockDown is read inverted in Setup: CheckRemoveStandForKnockDown receives true
		/// only when this bit is clear. The other flags are passed on as true when their bit is
		/// set.
		/// </summary>
		SafetyKnockDown	=	0x00100000,	// [ダウン時の安全装置あり/なし]
		DisableOverlap	=	0x00200000,	// [重ね掛け可/不可]
		LinkCombo		=	0x00400000,	// [分身経由の攻撃誘発可/不可]
		LinkSpecialAction =	0x00800000,	// [必殺攻撃誘発可/不可]
		Latent			=	0x01000000,	// [潜伏状態にしない/する]

		/// <summary>
		/// BitMask covers bits 20 to 30, and FlipBitMask is every other bit. For example, num1 =
		/// 0x00400000 + 30 turns LinkCombo on and gives an effect time of 30.
		/// </summary>
		BitMask			=	0x7FF00000,	// フラグ部分
		FlipBitMask		=	~BitMask,	// 効果時間部分
	};

	// ファンネルエフェクトID
	private int funnelEffectId;
	// 終了エフェクトID
	private int finishEffectId;
	// 効果時間
	private float effectTime;

	/// <summary>
	/// Null before the first Setup and after DestroyShadowClone, so every method that forwards to
	/// it checks for null first.
	/// </summary>
	protected ShadowCloneStand stand;
	// 初回アニメーション再生フラグ
	private bool initFlag;

	// ステータス重ね掛けを許可するか？
	protected bool isEnableOverlap;

	// 飛び道具
	protected List<BulletController> warpBulletsForHit;
	
	public CharacterStatusShadowCloneStand() :
		base()
	{

	}

	/// <summary>
	///	影武者の行動に応じた技を返す
	/// </summary>
	public int GetActionSkillId()
	{
		// Returns -1 when there is no stand.
		return (stand != null) ? stand.GetActionSkillId() : (-1);
	}

	/////////////////////////////////////////////////
	/// <summary>
	///
	/// Setup
	///
	/// </summary>
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		//	num0
		//		ファンネルエフェクトID
		//	num1
		//		フラグ部分(OptionFlag)以外：効果時間
		int fid = hit.num0;
		funnelEffectId = fid;
		finishEffectId = fid + 1;
		// Clears the flag bits and keeps the rest as the duration. For example, 0x00200000 + 15
		// gives 15.
		effectTime = (hit.num1 & ~(int)OptionFlag.BitMask);
		// Overlap is allowed when DisableOverlap is clear or no stand exists yet, so the flag only
		// affects a repeat Setup.
		isEnableOverlap = ((hit.num1 & (int)OptionFlag.DisableOverlap) == 0) || (null == stand);

		// Saves the running timer so a non-overlapping reapplication can restore it after
		// base.Setup.
		float tmp = timer;
		base.Setup(owner, hit, 0);
		statusId = (int)Refer.Status.Shadow_Clone_Stand;

		if (isEnableOverlap == false)
		{	// 重ね掛け不可の場合はタイマーを維持する
			timer = tmp;
		}

		// On first use the stand is created, and its action animation is left to the next Update
		// through initFlag. On a repeat Setup the existing stand replays the animation at once.
		if (stand == null)
		{
			stand = CreateStand();
			stand.Setup(0, owner, funnelEffectId, finishEffectId, hit);
			initFlag = true;
		}
		else
		{	// 再設定
			stand.PlayActionSkillAnimation(hit);
			initFlag = false;
		}
		// These switches are applied on every Setup, so a reapplication can change them.
		stand.CheckRemoveStandForKnockDown(((hit.num1 & (int)OptionFlag.SafetyKnockDown) == 0));
		stand.SetLinkCombo(((hit.num1 & (int)OptionFlag.LinkCombo) != 0));
		stand.SetLinkSpecialAction(((hit.num1 & (int)OptionFlag.LinkSpecialAction) != 0));
		stand.SetLatent(((hit.num1 & (int)OptionFlag.Latent) != 0));
	}

	/// <summary>
	/// 描画ワープが始まった通知
	/// </summary>
	public override void OnStartWarpEffect() 
	{
		base.OnStartWarpEffect();
		if (stand != null)
		{
			stand.OnStartWarpEffect();
		}
	}


	/// <summary>
	/// 描画ワープ完了通知
	/// </summary>
	public override void OnCompleteWarpEffect()
	{
		base.OnCompleteWarpEffect();
		if (stand != null)
		{
			stand.OnCompleteWarpEffect();
		}
	}

	/// <summary>
	/// 砲撃ワープが始まった通知
	/// </summary>
	public override void OnStartCannonWarp()
	{
		base.OnStartCannonWarp();
		if (stand != null)
		{
			stand.OnStartCannonWarp();
		}
	}


	/// <summary>
	/// 砲撃ワープ完了通知
	/// </summary>
	public override void OnCompleteCannonWarp()
	{
		base.OnCompleteCannonWarp();
		if (stand != null)
		{
			stand.OnCompleteCannonWarp();
		}
	}

	/// <summary>
	/// 捕食が始まった通知
	/// </summary>
	public override void OnStartPredation()
	{
		base.OnStartPredation();
		if (stand != null)
		{
			// Predation reuses the stand's cannon-warp start handler; OnEndPredation uses the
			// matching complete handler.
			stand.OnStartCannonWarp();
		}
	}

	/// <summary>
	/// 捕食が完了した
	/// </summary>
	public override void OnEndPredation()
	{
		base.OnEndPredation();
		if (stand != null)
		{
			stand.OnCompleteCannonWarp();
		}
	}

	public override void OnStartStageChange()
	{
		base.OnStartStageChange();
		if (stand != null)
		{
			stand.OnStartStageChange();
		}
	}

	public override void OnEndStageChange()
	{
		base.OnEndStageChange();
		if (stand != null)
		{
			stand.OnEndStageChange();
		}
	}

	protected virtual ShadowCloneStand CreateStand()
	{
		return owner.gameObject.AddComponent<ShadowCloneStand>();
	}

	protected override float GetDefaultTime()
	{
		return effectTime;
	}

	/// <summary>
	/// The raw duration is passed through owner.GetBuffTime before use.
	/// </summary>
	protected override float GetEffectTime()
	{
		float effectTime = GetDefaultTime();
		return owner.GetBuffTime(effectTime);
	}

	public bool IsStandAttack(int attackId, int orderId)
	{
		return (stand != null) ? stand.IsStandAttack(attackId, orderId) : false;
	}

	///	<summary>
	///	アクションスキル終了時
	///	</summary>
	public override bool OnActionSkillFinish(ActionSkillTable.Data skill)
	{
		// Ignores the base result and always returns true after returning the stand to idle.
		base.OnActionSkillFinish(skill);
		if (stand != null)
		{
			stand.PlayIdleAnimation();
		}
		return true;
	}

	protected override void Update()
	{
		// Plays the stand's first action animation with the stored hit one Update after it was
		// created.
		if (initFlag)
		{
			stand.PlayActionSkillAnimation(hit);
			initFlag = false;
		}

		CheckWarpBullets();

		base.Update();
	}

	protected override void UpdateTimer()
	{
		// Replaces the base countdown and uses DeltaTime3D. At zero it plays the finish effect
		// before Destroy, because OnDestroy removes the stand.
		timer -= TimeManager.I.DeltaTime3D;
		if (timer <= 0f)
		{
			if (stand != null)
			{
				stand.PlayFinishEffect();
			}
			Destroy(this);
		}
	}

	protected override void OnDestroy()
	{
		DestroyShadowClone(0);

		base.OnDestroy();
	}

	public override bool IsBad()
	{
		return false;
	}

	/// <summary>
	/// Applies a network message. Destroy removes the stand, and Attack and Guard are played on the
	/// stand only if it exists.
	/// </summary>
	public void ReservePacket(Coop_Model_ShadowCloneStandCrush model)
	{
		if (model.type == Coop_Model_ShadowCloneStandCrush.Type.Destroy)
		{
			DestroyShadowClone(model.bodyId);
		}
		else if (model.type == Coop_Model_ShadowCloneStandCrush.Type.Attack)
		{
			if (stand != null)
			{
				stand.PlayForceAttack(model.comboNum, model.specialAttackId);
			}
		}
		else if (model.type == Coop_Model_ShadowCloneStandCrush.Type.Guard)
		{
			if (stand != null)
			{
				stand.PlayGuard(model.guardMotionId, false);
			}
		}
	}


	/// <summary>
	///
	/// DestroyShadowClone
	///
	/// 影武者を破棄する
	/// </summary>
	private void DestroyShadowClone(int id)
	{
		// A negative id does nothing; any other id destroys the single stand this status holds.
		if (id < 0)
		{
			return;
		}
		Destroy(stand);
		stand = null;

	}

	/// <summary>
	///
	/// Attack
	///
	/// </summary>
	public virtual void Attack(CharacterStateAction.SKILL_TYPE skillType, int skillId = -1)
	{
		if (stand != null)
		{
			stand.PlayAttack(skillType);
		}
	}

	/// <summary>
	///
	///
	///	ファンネルキャンセル
	///
	/// </summary>
	public void AttackCancel()
	{
		if (stand != null)
		{
			stand.BulletCancel();
		}
	}

	/// <summary>
	///
	/// StandAnimation
	///
	/// </summary>
	public void StandAnimation(string animationName)
	{
		if (stand != null)
		{
			stand.PlayActionSkillAnimation(animationName);
		}
	}

	public void ChangeAppearance(string animationName, int statusId)
	{
		if (stand != null)
		{
			stand.ChangeAppearance(animationName, statusId);
		}
	}

	/// 
	///	エフェクト取得
	/// 
	public Transform GetStandTransform()
	{
		// Returns null when either the stand or its effect controller is missing.
		if ((stand == null) || (stand.standEffectController == null))
		{
			return null;
		}
		return stand.standEffectController.myTransform;
	}

	//	影武者飛び道具ヒット処理：追加
	public void AddWarpBulletForHit(BulletController bc)
	{
		// Bullets are tracked only while a stand exists, and the list is created on first use.
		if (stand == null || bc == null)
		{
			return;
		}

		if (warpBulletsForHit == null)
		{
			warpBulletsForHit = new List<BulletController>();
		}
		warpBulletsForHit.Add(bc);
	}

	//	影武者飛び道具ヒット処理：対象へワープする
	private void WarpStandToBullet(BulletController bc)
	{
		if (stand == null)
		{
			return;
		}

		// Makes the stand visible again before moving it to the bullet's transform.
		stand.SetLatent(false);
		stand.WarpToTransform(bc.myTransform);
	}

	//	影武者飛び道具ヒット監視：フレーム毎に監視
	private void CheckWarpBullets()
	{
		if (warpBulletsForHit == null)
		{
			return;
		}

		//	ヒットした弾があれば、即時、対象へ移動する
		BulletController bc = null;
		// The first tracked bullet whose hit has ended warps the stand and clears the whole list,
		// so at most one warp happens. Null entries are skipped.
		for (int i = 0; i < warpBulletsForHit.Count; i++)
		{
			bc = warpBulletsForHit[i];
			if (bc != null && bc.IsHitEnd())
			{
				WarpStandToBullet(bc);
				warpBulletsForHit.Clear();
				return;
			}
		}
	}
}
