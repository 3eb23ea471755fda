/*
 * Runs a timed super mode for a player on top of the mode-change status. Setup does nothing if the
 * mode is already playing; otherwise it sets end-effect ids from hit.num0 and registers stat
 * boosts with bad-status immunity. When the timer runs out while the owner is idle, the boosts are
 * swapped for a penalty that blocks both action skills, the mode ends and the end effect plays.
 * The status destroys itself once paramDownTimer has also run out in idle, and OnDestroy removes
 * whatever is registered under its id.
 */
using UnityEngine;

public class CharacterStatusSuperParamUp : CharacterStatusModeChange
{
	float paramDownTimer = 0;
	bool endFlag = false;
	// 終了時エフェクト
	public EffectController endEffectCon = null;
	int endEffectId = -1;
	int finishEndEffectId = -1;
	
	public CharacterStatusSuperParamUp(){}

	public override void Setup( Character owner, AttackTable.HitData hit )
	{
		if( this.playFlag ) {
			return;
		}
		base.Setup( owner, hit );

		this.statusId = (int)Refer.Status.SuperParamUp;
		this.endEffectId = hit.num0 + 2;
		this.finishEndEffectId = hit.num0 + 3;


		Player player = owner as Player;
		if( player != null ) {
			// 0~99なら割合、残りは固定値x1000
			int durationValue = hit.num1 % 1000;
			int paramDownValue = Util.Ftoi( hit.num1 * 0.001f);
			if (durationValue > 100) {
				this.timer = durationValue -100;
			} else {
				this.timer = (int)player.MaxSp * durationValue * 0.01f ;
			}
			this.paramDownTimer = paramDownValue;

			// ステータスアップ
			BuffParamData.Param param = new BuffParamData.Param();
			// statVal1 is a percent for attack, defense and hit, and statVal2 is a percent for
			// move and attack speed; for example, 20 becomes 0.2.
			param.atkUpRate = ( hit.statVal1 * 0.01f);
			param.defUpRate = ( hit.statVal1 * 0.01f);
			param.hitUpRate = ( hit.statVal1 * 0.01f);
			param.spdUpRate = ( hit.statVal2 * 0.01f);
			param.atkSpdUpRate = ( hit.statVal2 * 0.01f);
			param.invalidBadStatus = true;
			player.BuffParams.RegisterParam((int)this.statusId, param );
		}
	}

	protected override void UpdateTimer()
	{
		Character.StateID currentState = (Character.StateID)this.owner.StateContext.CurrentState.GetID();

		if (this.endFlag) {
			this.paramDownTimer -= Singleton<TimeManager>.I.DeltaTime3D;
			// パラメータ低下が全て消えたら消してしまう.
			if (this.paramDownTimer <= 0 && currentState==Character.StateID.Idle) {
				Destroy (this);
			}
			return;
		}

		timer -= Singleton<TimeManager>.I.DeltaTime3D;
		// Ending waits for the idle state, so the timer may stay at or below zero for a while
		// before the swap happens.
		if (timer <= 0 && currentState == Character.StateID.Idle && null!=owner) {

			this.endFlag = true;

			Player player = owner as Player;
			if( player!=null) {
				// The boost is removed first so that the penalty can be registered under the same
				// status id.
				player.BuffParams.RemoveParam((int)this.statusId);
				// パラメータ低下
				BuffParamData.Param param = new BuffParamData.Param();
				param.invalidActionSkill1 = true;
				param.invalidActionSkill2 = true;
				player.BuffParams.RegisterParam((int)this.statusId, param );
				// 変身終了時エフェクト発生
				if (Singleton<EffectManager>.IsValid() && this.finishEffectId > 0) {
					Singleton<EffectManager>.I.Create (this.finishEffectId, this.owner.transform);
					// Reset to -1 so the finish effect is created only once.
					this.finishEffectId = -1;
				}
				this.ChangeEnd ();
				// endFlag is already true here, so PlayEffect routes to PlayEndEffect.
				this.PlayEffect (this.esn);
			}
		}
	}

	// カットイン取得
	public override Refer.ActionSkillType GetCutInType(){
		// Once the mode has ended, no cut-in is reported and the style type drops to 0.
		if( this.endFlag ) {
			return Refer.ActionSkillType.None;
		}
		return Refer.ActionSkillType.SpecialCutIn1;
	}
	// 生成タイプの異常化を取得 (シャットダウン。等)
	public override int GetStyleType(){
		if( this.endFlag ) {
			return 0;
		}
		return 1;
	}

	protected override void OnDestroy()
	{
		Player player = this.owner as Player;
		if (null != player) {
			player.BuffParams.RemoveParam((int)this.statusId);
		}
		// ここで変身終了エフェクト発生(途中で変身解除の場合はこっち)
		if( Singleton<EffectManager>.IsValid() && this.finishEndEffectId > 0 && null != this.owner ) {
			Singleton<EffectManager>.I.Create( this.finishEndEffectId, this.owner.transform );
		}
		base.OnDestroy();
	}

	// 変身終了処理(基本はカットイン演出が終わったタイミング)
	protected override void ChangeEnd()
	{
		this.DestoryEffect();

		if( null != owner )
		{
			var player = owner as Player;
			if( null != player ) {
				player.CurrentVoiceType = this.backupVoiceType;
			}
		}
		base.ChangeEnd();
	}
	protected override void PlayEffect( int id )
	{
		if (this.endFlag) {
			this.PlayEndEffect ();
		} else {
			base.PlayEffect (id);
		}
	}
	// エフェクト削除関連
	protected override void DestoryEffect()
	{
		if (this.endEffectId > 0 && null != this.endEffectCon) {
			Singleton<EffectManager>.I.Destroy( this.endEffectCon, true );
			this.endEffectCon = null;
		}
		base.DestoryEffect ();
	}
	// エフェクト再生(変身終了時)
	void PlayEndEffect()
	{
		// 終了エフェクト
		if (null == this.endEffectCon || this.endEffectCon.IsDestroyed) {
			this.endEffectCon = Singleton<EffectManager>.I.Create (this.endEffectId, this.effectAttachTrans);
			if (null != this.endEffectCon) {
				this.endEffectCon.Parent = this.effectAttachTrans;
				this.endEffectCon.LocalPosition = Vector3.zero;
				this.endEffectCon.LocalScale = Vector3.one;
				this.endEffectCon.isDependRotation = false;
			}
		}
	}
}
