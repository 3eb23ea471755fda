/*
 * Base component for a timed condition on a Character. Setup stores the owner and hit data,
 * derives the countdown from the hit or a default, and spawns an effect on the owner when given a
 * positive id. Each Update, while the stage is in its playing state, lowers the countdown by the
 * owner's DeltaTime3D and adds the same amount to an elapsed-time counter. At zero, PreDestroy
 * raises EndStatus and the component destroys itself, and OnDestroy then notifies OnDestoyStatus,
 * releases the effect and removes the status from its owner. Subclasses override the virtual hooks
 * for game events, and End also broadcasts a coop packet when the owner is original or standalone.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>

/// キャラクターに付加するステータスの基本クラス

/// </summary>
public abstract partial class CharacterStatus : MonoBehaviour
{
	/// <summary>

	/// ステータスの有効時間

	/// </summary>
	public float timer;

	/// <summary>

	/// ステータス有効時間(経過)

	/// </summary>
	private float timeUp = 0f;

	/// <summary>

	/// ステータスの所有者

	/// </summary>
	public Character owner;

	/// <summary>

	/// エフェクトコントローラ

	/// </summary>
	public EffectController effect;
		
	/// <summary>

	/// ステータスＩＤ

	/// </summary>
	public int statusId;

	/// <summary>

	/// リアルステータスＩＤ(複合技用に設定)

	/// </summary>
	private int realStatausId = 0;

	/// <summary>

	/// 地面エフェクトか

	/// </summary>
	public bool groundEffect = false;

	/// <summary>

	/// 重複付与可能なバフステータスか

	/// </summary>
	public bool IsMultiBuffContained = false;

	/// <summary>

	/// 付加されたヒットデータ

	/// </summary>
	public AttackTable.HitData hit;
	
	/// <summary>

	/// 悪い状態時間変化割合

	/// </summary>
	protected float badStatusTimeUpRate = 0.0f;

	/// <summary>

	/// END時に削除しないようにするロック
	/// </summary>
	public bool IsLock = false;	

	/// <summary>

	/// ステート状態

	/// </summary>
	private StatusState statusState;

	/// <summary>

	/// エフェクト再生に使われるSkillのID

	/// </summary>
	protected int effectSkillId;

	/// <summary>

	/// エフェクト再生に使われるID

	/// </summary>
	protected int effectId = -1;

	/// <summary>

	/// ステータス破棄通知

	/// </summary>
	public System.Action<int> OnDestoyStatus = delegate(int id){ };

	/// <summary>

	/// ステータス付与者

	/// </summary>
	public StageObject StatusAdder{ get; protected set; }

	/// <summary>

	/// 終了コールバックイベント定義

	/// </summary>
	public event EndStatusHandler EndStatus;

	/// <summary>

	/// 付与者変更イベント定義

	/// </summary>
	public event ChangeStatusAdderHandler ChangeStatusAdder;

	/// <summary>

	/// ステータスＩＤ

	/// </summary>
	public int RealStatausId 
	{ 
		// Zero means unset, so the getter falls back to statusId. For example, statusId 12 with
		// realStatausId 0 reads 12, and after RealStatausId is set to 30 it reads 30.
		get{ return realStatausId == 0 ? statusId : realStatausId; }
		set{ realStatausId = value;}
	}

	/// <summary>

	/// ステータス終了ハンドラ

	/// </summary>

	public delegate void EndStatusHandler(StageObject owner, StageObject statusAdder, CharacterStatus status, float statusTime);

	/// <summary>

	/// 状態異常追加ハンドラ

	/// </summary>

	/// <param name="owner">Owner.</param>

	/// <param name="status">Status.</param>

	public delegate void ChangeStatusAdderHandler(StageObject owner, StageObject beforeStatusAdder, CharacterStatus status, float diffTime);

	/// <summary>

	/// ステート状態の種類

	/// </summary>

	protected enum StatusState
	{
		Valid,
		CoolDown,
	}

	/// <summary>

	/// Stateの状態

	/// </summary>

	protected StatusState CurrentStatusState
	{set{
			// The value is stored and the owner notified only on a real change, so assigning the
			// current state again raises nothing. With no owner the new state is stored without a
			// notification.
			if(statusState != value){
				statusState = value;
				if(owner != null){
					// The owner receives statusId cast to Refer.Status, not RealStatausId.
					owner.OnChangeStatusState((Refer.Status)statusId);
				}
			}
		}
		
		get{ return statusState;}
	}

	/// <summary>

	/// 有効な状態か

	/// </summary>

	public bool IsValidState()
	{
		return statusState == StatusState.Valid;
	}
	
	/// <summary>

	/// ステータス付与者を設定

	/// </summary>

	/// <param name="statusAdder">Status adder.</param>

	public void SetStatusAdder(StageObject statusAdder)
	{
		// 追跡先設定
		if(StatusAdder == null){
			// The status is registered with the quest playing data controller only while
			// StatusAdder is still null, and only when both the InGameManager and its controller
			// exist.
			if( Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.QuestPlayingDataCtrl != null ){
				Singleton<InGameManager>.I.QuestPlayingDataCtrl.AddSpeaker(this);
			}
		}

		// 状態異常の付与者に変更がありました
		if (StatusAdder != statusAdder && ChangeStatusAdder != null)
		{
			// On a change of adder, handlers receive the previous adder and the time accumulated
			// under it, and accumulation restarts at zero so elapsed time is reported per adder.
			// The first assignment from null also counts as a change. When no ChangeStatusAdder
			// handler is attached, timeUp keeps running.
			ChangeStatusAdder(owner, StatusAdder, this, this.timeUp);
			this.timeUp = 0f;
		}

		StatusAdder = statusAdder;
	}

	/// <summary>

	/// セットアップ

	/// </summary>

	/// <param name="owner">Owner.</param>

	/// <param name="hit">Hit.</param>

	public virtual void Setup(Character owner, AttackTable.HitData hit)
	{
		// The two-argument form passes effect id 0, so no effect is played. Unlike the longer
		// overloads, it clears the elapsed time afterwards.
		Setup(owner, hit, 0);
		this.timeUp = 0f;
	}

	/// <summary>

	/// 有効減少時間

	/// </summary>

	protected virtual float GetDefaultTime(){ return 10; }

	protected virtual float GetEffectTime()
	{
		// The default duration source is Num1 rather than statVal2.
		return GetEffectTime(true);
	}

	protected float GetEffectTime( bool isUseNum1 ) 
	{
		// With no hit data the subclass default applies, which is 10 in this base class.
		if(hit == null){
			return GetDefaultTime();
		}
		
		if( isUseNum1 ) {
			// Num1 == -1 is the only value that falls back to the default; 0 or any other value is
			// returned as is. For example, Num1 5 gives 5, while -1 gives GetDefaultTime(), which
			// is 10 in the base class.
			if(hit.Num1 == -1){
				return GetDefaultTime();
			}
			else{
				return hit.Num1;
			}
		}
		else{
			// For the statVal2 source, zero selects the default instead.
			if(hit.statVal2 == 0){
				return GetDefaultTime();
			}
			else{
				return hit.statVal2;
			}
		}
	}

	/// <summary>

	///	攻撃者からの悪い効果時間割合を取得する

	/// </summary>

	protected void SetBadStatusTimeUpRate(Character owner, StageObject attacker)
	{
		if( null != attacker )
		{
			// Only a Player attacker sets the base rate, and it replaces the stored value. The
			// owner's part is then added to whatever is stored.
			var player = attacker as Player ;
			if( null != player )
			{
				badStatusTimeUpRate = player.BadStatusTimeUpRate;
			}
		}

		if( null != owner )
		{
			badStatusTimeUpRate += owner.GetBadStatusTimeUpRate(this);
		}
	}

	/// <summary>

	/// セットアップ

	/// </summary>

	/// <param name="owner">Owner.</param>

	/// <param name="hit">Hit.</param>

	/// <param name="effectId">Effect identifier.</param>

	public virtual void Setup(Character owner, AttackTable.HitData hit, int effectId)
	{
		Setup(owner, hit, effectId, 0);
	}

	public virtual void Setup(Character owner, AttackTable.HitData hit, int effectId, int skillId)
	{
		// owner and hit are assigned before ResetTimer because GetEffectTime reads hit, and
		// subclass overrides read owner.
		this.owner = owner;
		this.hit = hit;
		this.effectSkillId = skillId;

		ResetTimer();

		// Only positive ids are stored and played. Zero or a negative id leaves effectId at its
		// previous value, which is -1 initially.
		if (effectId > 0)
		{
			this.effectId = effectId;
			PlayEffect(effectId);
		}
	}

	/// <summary>

	/// タイマーリセット

	/// </summary>

	protected virtual void ResetTimer()
	{
		timer = GetEffectTime();
	}

	/// <summary>

	/// エフェクト再生

	/// </summary>

	/// <param name="id">Identifier.</param>

	protected virtual void PlayEffect(int id)
	{
		// On an inactive object nothing is created. OnEnable later plays the stored effectId when
		// it is zero or more.
		if(!gameObject.activeInHierarchy){
			return ;
		}

		// A new controller is created only when none exists or the last one was destroyed, so
		// repeated calls do not stack effects.
		if(effect == null || effect.IsDestroyed ){
			// The effect is attached to the owner's statusTransform with zero local offset and
			// unit scale, and it does not follow rotation.
			Transform attachBone = owner.statusTransform;
			effect = Singleton<EffectManager>.I.Create(this.effectId, attachBone);
			if(effect != null){
				effect.Parent = attachBone;
				effect.LocalPosition   = Vector3.zero;
				effect.LocalScale      = Vector3.one;
				effect.isDependRotation= false;	
			}
		}
	}
	
	/// <summary>

	/// エフェクト再生(地面)

	/// </summary>

	/// <param name="id">Identifier.</param>

	protected void PlayEffectGround(int id)
	{
		if(!gameObject.activeInHierarchy){
			return ;
		}

		if(effect == null || effect.IsDestroyed ){
			Transform attachBone = owner.transform; // 地面表示なのでキャラクター中心座標に配置する
			effect = Singleton<EffectManager>.I.Create(this.effectId, attachBone);
			if(effect != null){
				// The effect is created at the owner's transform, then reparented to the target
				// cursor transform and scaled by the owner's radius. Setting groundEffect makes
				// Replay skip it.
				effect.Parent = owner.GetTargetCursorTransform();
				effect.LocalScale      = Vector3.one * owner.GetRadius();
				effect.isDependScale = false;
				effect.isDependRotation= false;	
				groundEffect = true;
			}
		}
	}

	/// <summary>

	/// エフェクト再生(地面また、スケール適用なし)

	/// </summary>

	/// <param name="id">Identifier.</param>

	protected void PlayEffectGroundNonScale(int id)
	{
		if(!gameObject.activeInHierarchy){
			return ;
		}

		if(effect == null || effect.IsDestroyed ){
			Transform attachBone = owner.transform;
			effect = Singleton<EffectManager>.I.Create(this.effectId, attachBone);
			if(effect != null){
				effect.Parent = owner.GetTargetCursorTransform();
				// Same placement as PlayEffectGround, but with unit scale instead of radius
				// scaling.
				effect.LocalScale      = Vector3.one;
				effect.isDependScale = false;
				effect.isDependRotation= false;	
				groundEffect = true;
			}
		}
	}

	/// <summary>
	/// アクションスキル再スタート
	/// </summary>
	public virtual void OnActionSkillRestart()
	{
		
	}

	/// <summary>
	/// アクションスキル開始
	/// </summary>
	public virtual void OnActionSkillStart()
	{

	}

	/// <summary>

	/// アクションスキル開始

	/// </summary>

	public virtual void OnActionSkillStart(int actionSkillId)
	{

	}

	/// <summary>

	/// アクションスキル終了

	/// </summary>

	/// <param name="skill">Skill.</param>

	public virtual bool OnActionSkillFinish(ActionSkillTable.Data skill)
	{
		// Returns false only for a non-null skill with allUnitFlag set; a null skill or a cleared
		// flag gives true.
		if(skill != null){
			if(skill.allUnitFlag){
				return false;
			}
		}

		return true;
	}

	/// <summary>

	/// アクションスキル以外のスキルが終了

	/// </summary>

	/// <param name="skill">Skill.</param>

	public virtual bool OnNotActionSkillFinish(ActionSkillTable.Data skill)
	{
		return true;
	}

	/// <summary>

	/// サブウェポンタイプ変更
	/// </summary>

	public virtual void OnChangeSubWeaponType()
	{

	}

	/// <summary>
	/// 有効化
	/// </summary>
	protected virtual void OnEnable()
	{
		// effectId starts at -1 and DeleteEffect restores -1, so a re-enable only recreates an
		// effect once Setup has stored a positive id.
		if(this.effectId >= 0){
			PlayEffect(this.effectId);
		}
	}

	public virtual void OnCompleteCharaChangeApper(){}

	public virtual void OnCompleteCharaChangeDisapper(){}

	public virtual void OnPuppetCharaChangePacketAppear(){}

	public virtual void OnPuppetCharaChangePacketDisppear(){}

	public virtual void OnStartWarpEffect(){}

	public virtual void OnCompleteWarpEffect(){}

	public virtual void OnStartCannonWarp(){}

	public virtual void OnCompleteCannonWarp(){}

	public virtual void OnStartPredation(){}

	public virtual void OnEndPredation(){}
		
	public virtual void OnStartStageChange(){}
		
	public virtual void OnEndStageChange(){}
	
	public virtual void OnHitAttack( StageObject other, DamageData damage){ }
		
	public virtual void OnKill( Character c ){ }
	
	public virtual bool IsForceDamageInSkill(){ return false; }
	
	public virtual bool OnDamageProcess( GameObject hitObj, StageObject attacker, AttackTable.HitData hit,
		StatusData status, DamageData damage ){ return true; }

	public virtual void OnEvaluateDamagedata(){}

	/// <summary>
	/// 無効化
	/// </summary>
	protected virtual void OnDisable()
	{
		// Disabling releases the effect, and OnEnable recreates it.
		DestoryEffect();
	}

	protected virtual void VisibleEffect()
	{
	}
	
	/// <summary>

	/// エフェクト破棄

	/// </summary>

	protected virtual void DestoryEffect()
	{
		if (effect != null)
		{
			Singleton<EffectManager>.I.Destroy(effect);
			effect = null;
		}
	}

	/// <summary>

	/// スタート

	/// </summary>

	protected virtual void Start()
	{
		
	}
	
	/// <summary>

	/// 毎フレーム更新

	/// </summary>

	protected virtual void Update()
	{
		// When a StageManager exists and is not in StageManagerStatePlaying, both the
		// always-effect and the timer pause. With no StageManager they run every frame.
		if (Singleton<StageManager>.IsValid() && !(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying))
		{
			return;
		}

		OnAlwaysEffect();
		UpdateTimer();
	}

	/// <summary>

	/// タイマー更新

	/// </summary>

	protected virtual void UpdateTimer()
	{
			// The owner must be set by Setup before the first Update. For example, a 10-second
			// timer with a DeltaTime3D of 0.02 reaches zero after 500 frames.
			timer -= owner.DeltaTime3D;
			this.timeUp += owner.DeltaTime3D;
			if (timer <= 0)
			{
				OnTimeupStatus();
			}
	}

	/// <summary>

	/// ステータスの寿命が終わったか

	/// </summary>

	public virtual bool OnTimeupStatus()
	{
		// PreDestroy runs first so EndStatus fires while the status is intact. Unity's Destroy
		// removes the component later in the frame, and OnDestroy then does the cleanup.
		PreDestroy();
		Destroy(this);
		return true;
	} 

	public virtual void MultiStatusUpdate(){ }

	/// <summary>

	/// 常時エフェクトを実施

	/// </summary>
	protected virtual void OnAlwaysEffect() {}
	
	/// <summary>

	/// 破棄前

	/// </summary>

	public virtual void PreDestroy()
	{
		// Statuses flagged IsMultiBuffContained never raise EndStatus. timeUp is reset so a second
		// call would report zero.
		if (this.EndStatus != null && !this.IsMultiBuffContained) {
			this.EndStatus(this.owner, this.StatusAdder, this, this.timeUp);
			this.timeUp = 0f;
		}
	}
	
	/// <summary>
	/// 破棄
	/// </summary>
	protected virtual void OnDestroy()
	{
		// Listeners are notified with statusId before the effect is released.
		this.OnDestoyStatus(this.statusId);

		if (this.effect != null)
		{
			// Effects flagged as unmanaged are not destroyed through EffectManager; only the
			// reference is cleared.
			if( effect.isManaged ){
				if( Singleton<EffectManager>.IsValid() ){ // 終了時はインスタンスcleanupされている可能性あり
					Singleton<EffectManager>.I.Destroy(this.effect);
				}
			}
			effect = null;
		}

		if(owner != null){
			// Removes this status from the owner's status records so the owner stops holding it.
			owner.RemoveStatus(this);
		}
	}

	/// <summary>

	/// ステータスの状態割合

	/// </summary>

	public virtual float GetRate()
	{
		return 0.0f;
	}

	/// <summary>

	/// ダメージ有効時間中か

	/// </summary>

	protected virtual bool IsDamagedState()
	{
		bool ret = true;

		// Owners that are not players always count as damaged. For players, ignoring status
		// damage, an invincible passive skill, or an action state running an action skill each
		// turn the result to false.
		Player p = owner as Player;
		if (p != null)
		{
			if (p.IsIgnoreStatusDamage || p.IsInvinciblePassiveSkill())
			{
				ret = false;
			}

			CharacterStateAction actionState = p.StateContext.CurrentState as CharacterStateAction;
			if (actionState != null && p.IsActionSkill(actionState.SkillId))
			{
				ret = false;
			}
		}

		return ret;
	}

	/// <summary>

	/// キャンセル可能か

	/// </summary>

	public virtual bool IsCancel()
	{
		return true;
	}

	/// <summary>

	/// 悪い状態か

	/// </summary>

	public virtual bool IsBad()
	{
		return true;
	}

	/// <summary>

	/// デバフか

	/// </summary>

	public virtual bool IsDebuff()
	{
		return false;
	}

	/// <summary>

	/// ルール違反か

	/// </summary>

	public virtual bool IsRule()
	{
		return false;
	}

	/// <summary>

	/// 置きエフェクトか

	/// </summary>

	public virtual bool IsPlaceEffect()
	{
		return false;
	}

	/// <summary>

	/// 終了

	/// </summary>

	public virtual void End()
	{
		// Only the owner side sends the end packet. The packet is addressed by the owner's stage
		// object id from StageManager.
		if (CoopManager.IsSynchronize){
			// オーナーのものだけ同期する：ステータスは常にオーナーだけで完結していて伝播しないため
			if( owner.IsOriginal || owner.IsStandalone ){
				Coop_Model_StatusEnd endStatus = new Coop_Model_StatusEnd( this.statusId );
				endStatus.dest_object_id = Singleton<StageManager>.I.GetStageObjectId( owner );
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_StatusEnd >( endStatus );
			}
		}

		PreDestroy();
		Destroy(this);
	}

	public virtual void End( Coop_Model_StatusEnd statusEndModel )
	{
		// The packet contents are ignored and the same End path runs, including the broadcast
		// check.
		End();
	}

	/// <summary>

	/// 付与開始通知

	/// </summary>

	public virtual void OnStartStatusOnce()
	{
		
	}

	/// <summary>

	/// ダメージを受けた
	///		[ret] : 0,1 
	///		1:ガードにされたが自身は無効にならない
	/// </summary>

	public virtual int OnDamage( DamageData damageData )
	{
		return 0;
	}

	/// <summary>

	/// カウンター情報

	/// </summary>

	/// <param name="damageData">DamageData.</param>

	public virtual void OnCounter( DamageData damageData )
	{

	}
	
	/// <summary>

	/// エフェクト一旦削除

	/// </summary>

	public virtual void DeleteEffect() 
	{
		DestoryEffect();
		// Setting effectId to -1 keeps OnEnable and PlayEffectByOwner from recreating the effect
		// until Setup stores a new positive id.
		effectId = -1;
		groundEffect = false;
	}
	
	/// <summary>

	/// エフェクト再出現

	/// </summary>

	public virtual void Replay() 
	{
		// Rebuilds only a live, non-ground effect with a positive id and an owner, because
		// PlayEffect would place a ground effect on the status bone.
		if(effect != null && effectId > 0 && owner != null && !groundEffect) {
			DestoryEffect();
			PlayEffect(effectId);
		}
	}

	///	<summary>
	///	エフェクトの出し方を変更する
	///	</summary>
	///	<param name="isChange">チェンジャーになっているかどうか.</param>
	public virtual void SetChangeEffectPosition(bool isChange)
	{ }

	/// <summary>

	/// カットインタイプ

	/// </summary>

	/// <returns>Refer.ActionSkillType.None</returns>

	public virtual Refer.ActionSkillType GetCutInType()
	{
		return Refer.ActionSkillType.None;
	}

	/// <summary>

	/// 同一のCharacter状態異常発動判別に使用

	/// </summary>

	public virtual int GetStyleType()
	{
		return 0;
	}

	/// <summary>

	/// ターゲット座標へ向かうかどうか

	/// </summary>

	/// <returns><c>true</c> if is used target direction; otherwise, <c>false</c>.</returns>

	public virtual bool CanUpdateRotation()
	{
		return true;
	}

	/// <summary>

	/// invokerの状態異常を変える(デバフ)

	/// </summary>

	public virtual bool ChangeTapActionObject()
	{
		return false;
	}

	/// <summary>

	/// ステータスに対してイベント発行

	/// </summary>

	/// <param name="model">Model.</param>

	public virtual bool OnCoopEvent(Coop_Model_CharacterStatusEvent model)
	{
		return false;
	}

	public void PlayEffectByOwner()
	{
		// The effect is created only for an id of zero or more, and the VisibleEffect hook is
		// called either way.
		if(this.effectId >= 0){
			PlayEffect(this.effectId);
		}
		VisibleEffect();
	}
	
	public void DestroyEffectByOwner()
	{
		DestoryEffect();
	}

	/// <summary>

	/// スキルの攻撃要求を追加できるか

	/// </summary>

	public virtual bool IsAddAttack(string targetKeys)
	{
		return true;
	}

	protected bool IsMatchKey(int targetId, string targetKeys)
	{
		// A null or empty key list matches any target.
		if (string.IsNullOrEmpty(targetKeys))
		{
			return true;
		}

		// Keys are comma separated and unparsable entries are skipped. Any parsed key below 1 is a
		// wildcard. For example, "x,0" matches every id, and "3,5" matches 5 but not 4.
		var keys = targetKeys.Split(',');
		foreach (var key in keys)
		{
			int currentKeyId = 0;
			if (!int.TryParse(key, out currentKeyId))
			{
				continue;
			}

			if (currentKeyId < 1)
			{
				return true;
			}

			if (targetId == currentKeyId)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>

	/// 攻撃要求を追加

	/// </summary>

	public void OnAddAttack(Character attacker, string[] attackIds, int attackEffectId, float waitSec, bool isForceEndStatus)
	{
		// The coroutine runs on this component, so destroying the status stops it partway.
		StartCoroutine(OnAddAttackImpl(attacker, attackIds, attackEffectId, waitSec, isForceEndStatus));
	}

	protected virtual IEnumerator OnAddAttackImpl(Character attacker, string[] attackIds, int attackEffectId, float waitSec, bool isForceEndStatus)
	{
		if (attackEffectId > 0)
		{
			EffectController ef = owner.PlayEffect(attackEffectId, string.Empty, Vector3.zero);
			if (ef != null)
			{
				ef.isManaged = false;
			}
		}

		// The attack data is copied before the delay, so the attacks use the attacker's current
		// attack even if it changes while waiting.
		AttackTable.Data attackData = new AttackTable.Data(attacker.currentAttack); // 現在のパワーで要求をかける

		// 疑似ディレイ
		float timer = waitSec;
		// The delay counts down with Time.deltaTime, not the owner's DeltaTime3D. A waitSec of 0
		// or less skips it.
		while (timer > 0)
		{
			timer -= Time.deltaTime;
			yield return null;
		}

		foreach (var id in attackIds)
		{
			// Each attack id waits for the end of a frame, so N ids take at least N frames.
			yield return new WaitForEndOfFrame();
			attacker.AttackToTarget(owner, id, attackData);
		}

		if(isForceEndStatus){
			// End runs after every attack is issued, so the forced end does not cut the list
			// short.
			End();
		}
	}

	/// <summary>	
	///  
	///	ステータス付与時のブロック
	///	</summary>
	///	<param name="blockStatusId">Block status identifier.</param>
	///	<param name="blockTime">Block time.</param>
	protected void SetStatusBlock(int blockStatusId, int blockTime)
	{
		// The implicit bool check treats a missing or destroyed owner as false. A blockTime of
		// zero or less adds nothing.
		if( !owner || blockTime <= 0 )
		{
			return;
		}
		// Builds a synthetic BlockStatus hit, with num0 as the blocked status id and num1 as the
		// duration. The owner then creates the matching status from it and adds it.
		QuestGenerateModel.Attack.HitInfo blockHitInfo = 
			new QuestGenerateModel.Attack.HitInfo{
			effect 	= (int)Refer.Status.BlockStatus,
			num1	= blockTime,
			num0	= blockStatusId,
		};
		AttackTable.HitData blockHit = new AttackTable.HitData(blockHitInfo);
		CharacterStatus blockStatus	  = owner.SetupStatusImpl( owner, blockHit );
		owner.AddStatus(blockStatus);
	}

	/// <summary>

	///	SeIdからSe名称を取得する

	/// </summary>

	/// <param name="seId">se識別子</param>

	public static string GetSeName(int seId)

	{

		// Ids of zero or less give null; otherwise "_0" is appended to the name from SoundManager.
		if (seId <= 0)

		{

			return null;

		}



		return SoundManager.GetSeName(seId) + "_0";

	}
	
	/// <summary>

	/// チャージ時提供処理用

	/// </summary>
	public virtual void OnChargeAttack(){}
	
	/// <summary>
	/// 効果音・ボイス再生条件一致判定

	/// </summary>

	/// <param name="param">Param.</param>

	public virtual bool CheckPlaySEVoiceCondition(int param)
	{
		return true;
	}

	/// <summary>

	/// ジャストガード成立時

	/// </summary>

	public virtual void OnSuccessJustGurd()
	{

	}

	public virtual void OnSuccessCounterSlash(){}
		
	/// <summary>

	///	ヘルパーと仲間全員にアタッチ

	/// </summary>

	public void SetReservePlayer()
	{
		if( owner == null )
		{
			return;
		}

		if( owner.IsEnemy() ) // ENEMYチームには掛けない
		{
			return;
		}

		// ヘルパーにかかった状態異常は除外する
		if( !Singleton<CoopManager>.IsValid() || 
			!Singleton<CoopManager>.I.IsCoop )
		{
			// Outside coop, statuses on a helper are not spread.
			if(Singleton<CharacterManager>.I.CheckHelper(owner)){
				return;
			}
		}
		
		// 自動発動中のスキルは除外する
		if( owner.IsAutoSupportSkillActive ){
			return;
		}

		Player player = owner as Player;
		if (player == null)
		{
			return;
		}

		List<Player> players = null;
		// Outside coop, InGameManager.players is copied into a new list. In 2p coop the list is
		// partyMembers when the owner's slot is this side's character, otherwise buddyMembers. In
		// other coop modes players stays null.
		if( !Singleton<CoopManager>.IsValid() || !Singleton<CoopManager>.I.IsCoop ){
			// プレイヤーのみ予約対象
			players = new List<Player>(Singleton<InGameManager>.I.players);
		}else{
			// 2pCOOしかしないので、slotNoみればいいよね
			if(Singleton<CoopManager>.I.IsCoop2p){
				if(Singleton<CoopManager>.I.IsMyChara(player.PlayerSlotNo)){
					players = Singleton<InGameManager>.I.partyMembers;
				}else{
					players = Singleton<InGameManager>.I.buddyMembers;

				}
			}
		}
		for (int i = 0; i < Util.Size(players); i++)
		{
			Player c = players[i];
			if( c == null )
			{
				continue ;
			}

			// 特定条件満たし中はステータスセットしない
			if( Singleton<CharacterManager>.IsValid() && 
				!Singleton<CharacterManager>.I.CheckReserve(owner, c, true ) )
			{
				continue;
			}

			// ステータス除外判定
			if (c.IsBlockStatus((Refer.Status)this.statusId))
			{
				continue;
			}

			// Each eligible player gets a new status built from this hit. It is dropped when
			// BlockGoodStatus rejects it, and otherwise passed to SetStatusList.
			CharacterStatus sameStatus = this.SetupReserveStatus(c);

			// 追加対象のステータスがソート後削除されるか
			if (c.BlockGoodStatus(sameStatus))
			{
				continue;
			}

			c.SetStatusList(sameStatus);
		}
	}

	/// <summary>

	/// help・仲間にセットアップすべきステータスを取得

	/// </summary>

	/// <returns>The setup status.</returns>

	/// <param name="character">Character.</param>

	protected virtual CharacterStatus SetupReserveStatus(Character character)
	{
		// The new status has this status's concrete type and hit data.
		return character.SetStatus(hit, this.GetType(), Refer.Status.None);
	}

	/// <summary>

	/// 特定条件下でステータスの編集を行うか

	/// </summary>

	/// <param name="args">Arguments.</param>

	public virtual bool IsChangeStatusAction(object[] args)
	{
		return true;
	}
}
