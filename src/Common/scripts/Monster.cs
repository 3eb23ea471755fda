/*
 * Handles a monster's combat, camera, animation-naming and network-sync behaviour on top of the
 * shared Character base. Incoming hits go through Damage, which gates them and then hands off to
 * the base class. The base pipeline calls back into the overrides here for damage data, defence,
 * evaluation and the final damage value. Motion, action and motion-list names are built from
 * numeric ids and cached in per-instance dictionaries. Move-action speed and rotation are set
 * locally by the owning instance, and by a coop packet on the other instances. Several in-game
 * singletons are read or changed along the way.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class Monster : Character, ICatchable {
	#region Override Functions
	/**
	 * スロー演出をするか.
	 */
	protected virtual bool IsSlowCamera() {
		// Chaseを持っていると演出しない.
		if (HasBehaviour (MonsterBehaviour.BehaviourType.Chase)) {
			// The checks run in order, and the first one that fails rejects the slow-motion
			// effect.
			return false;
		}
		
		// ボス戦か.
		if (Singleton<StageManager>.IsValid () && !Singleton<StageManager>.I.Map.IsBoss) {
			return false;
		}
		
		// 協力プレイ中は無し.
		if (Singleton<CoopManager>.IsValid () && Singleton<CoopManager>.I.IsCoop) {
			return false;
		}
		
		// ボス戦前カメラ固定ステージか.
		if (Singleton<CameraManager>.IsValid ()) {
			FieldCamera camera = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera> ();
			if (camera != null && camera.IsCameraFixStage ()) {
				return false;
			}
		}
		
		// 一定時間で倒す.
		if (Singleton<InGameManager>.IsValid ()) {
			// 一度は演出したので演出しない.
			if (Singleton<InGameManager>.I.isPlayedSlowCamera) {
				return false;
			}

			if (Singleton<InGameManager>.I.IsTimeAttack) {
				return false;
			}

			if (Singleton<InGameManager>.I.IsTowerAttack && Singleton<InGameManager>.I.HasTowerAttackTimeLimit) {
				return false;
			}

			if (Singleton<InGameManager>.I.IsTowerTimeAttack && Singleton<InGameManager>.I.HasTowerAttackTimeLimit) {
				return false;
			}

			if (Singleton<InGameManager>.I.IsRacing && Singleton<InGameManager>.I.HasRacingTimeLimit) {
				return false;
			}
			
			// 死亡演出持ち以外の雑魚を屠っているか?
			List<InGameManager.Enemy> enemies = Singleton<InGameManager>.I.stages [Singleton<InGameManager>.I.currentStageId].enemies;
			for (int i = 0; i < enemies.Count; ++i) {
				InGameManager.Enemy enemy = enemies [i];
				if (enemy.IsAlive && enemy.data.appear != 6) {
					return false;
				}
			}
		}

		//全滅数は無関係（庇うモンスター用）
		if ( Singleton<CharacterManager>.IsValid() ) {

			// Any remaining enemy character that is not in use, not dead, has Hp above zero and is
			// not excluded with ExcludeType.ALL also blocks the effect.
			for (int i = 0; i < Singleton<CharacterManager>.I.characters.Count; ++i) {
				Character chara = Singleton<CharacterManager>.I.characters [i];
				if(chara == null) continue;
				if(!chara.IsEnemy()) continue;
				if(chara.IsUsing) continue;
				if(chara.IsDead()) continue;
				if(chara.Hp <= 0) continue;
				if(chara.stageEnemyData != null && chara.stageEnemyData.data.excludeType == (int)Refer.ExcludeType.ALL) continue;
				return false;

			}
		}
		
		// 対象となる。
		return true;
	}
	
	public override void Death() {
		// A monster with the Chase behaviour does not die here; it only raises the "Death" message
		// trigger.
		if (HasBehaviour (MonsterBehaviour.BehaviourType.Chase)) {
			OnMessageTrriger ("Death");
			return;
		}
		// Returning early while already in the death state stops the release, behaviour and
		// callback steps from running twice.
		if ( this.IsDeathState() == true) {
			return;
		}
		StopBgmStoppableFromAction();
		ReleaseAllCatchCharacter (false);
		DeadBehaviour ();
		base.Death ();
		// The callback is cleared after it is invoked, so a later Death call cannot fire it again.
		Util.SafeInvoke (eei);
		eei = null;
	}
	public virtual int GetEnemySkillId_Death() {
		//モンスターが唯一もつ、固有の死亡アクションのスキルID
		return monsterData.deathSkillId;
	}

	/**
	 * ユーザー操作のプレイヤーの攻撃時にカメラをスロー演出にする.
	 */
	private void CallCameraSlowMotion(StageObject attacker) {
		// Only a hit from a player driven by the local user starts the effect, and only when the
		// camera is not already in a forced move.
		if (attacker == null) {
			return;
		}
		Player player = attacker as Player;
		if (player == null) {
			return;
		}
		if (player.controller == null) {
			return;
		}
		if (!player.controller.IsUser ()) {
			return;
		}
		FieldCamera fieldCamera = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera> ();
		if (fieldCamera.IsForced) {
			return;
		}
		fieldCamera.isIgnoreShake = true;
		// Time is slowed to 0.2 here, and EndSlowmotion later sets it back to 1.0.
		Singleton<TimeManager>.I.SetTimeScale( 0.2f );
		Vector3 direction = myTransform.position - player.myTransform.position;
		// For a direction of (1,0,0), Atan2(0,-1) is π, which gives -180°, and adding 90 gives an
		// azimuth of -90°. For (0,0,1), Atan2(1,-0) is π/2, which gives -90°, and adding 90 gives
		// 0°.
		float azimuth = Mathf.Rad2Deg * -Mathf.Atan2( direction.z, -direction.x );
		fieldCamera.ForcedPolar( new Polar( CameraSlowMotonPolarD, 70.0f, azimuth + 90.0f ), 0.5f );
		fieldCamera.lookMode = FieldCamera.LookMode.LookTarget;
		fieldCamera.ForcedLookTarget = this;
		// The coroutine runs on CameraManager, not on this monster, so destroying the monster does
		// not stop the camera and time scale from being restored.
		Singleton<CameraManager>.I.StartCoroutine( EndSlowmotion() );
		// Setting this flag makes IsSlowCamera reject any later request in the same game.
		Singleton<InGameManager>.I.isPlayedSlowCamera = true;
	}

	private IEnumerator EndSlowmotion() {
		// Undoes every change made in CallCameraSlowMotion once the wait has ended.
		yield return new WaitForSeconds( 0.5f );
		Singleton<TimeManager>.I.SetTimeScale( 1.0f );
		FieldCamera fc = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>();
		fc.ReturnPolarFromForced( 0.5f );
		fc.lookMode = FieldCamera.LookMode.PolarCenter;
		fc.ForcedLookTarget = null;
		fc.isIgnoreShake = false;
	}

	/**
	 * ダメージを食らったときのリアクション.
	 *
	 */
	protected override void OnDamageReaction( DamageData damage) {
		base.OnDamageReaction( damage);
		// While TimeStop is active, the state change and the AI wake-up below are skipped, and
		// only the base reaction runs.
		if (IsStatusActive (Refer.Status.TimeStop)) {
			return;
		}
		// A hit forces an immobile monster back into the idle state.
		if (StateContext.CurrentState is CharacterStateImmobile) {
			StateContext.SetState (new CharacterStateIdle (this), true);
		}
		EnemyAIController ai = controller as EnemyAIController;
	
		if( ai != null){
			ai.isStopThinking = false;
		}
	}

	/// <summary>
	/// Teardown mirrors Death. It stops the BGM, clears behaviours and releases caught characters
	/// before the base destroy runs.
	/// </summary>
	protected override void OnDestroy() {
		StopBgmStoppableFromAction();
		DestroyBehaviour ();
		ReleaseAllCatchCharacter (false);
		//gameObjectが破棄される
		if( Singleton<InGameEventObserver>.IsValid() ) {
			Singleton<InGameEventObserver>.I.NotifyEvent( new InGameEventDestroyedMonster(this) );
		}
		// Unsubscribes the parameter-change handler so the destroyed object stops receiving it.
		eej -= OnParameterChangedImpl;
		base.OnDestroy();

		//destroyActionの呼び出しは末尾にしておく。（モンスターの破棄によってstageeventがたおした紋をカウントするため）
		eeh();
	}

	public override void PlayMotionIdle() {
		base.PlayMotionIdle();
		currentAnimationName = GetMotionName((int) DefaultMotionId.Idle);
		Motion.CrossFade( animation, currentAnimationName, -1);
	}

	public override void PlayMotionIdleCharge() {
		this.PlayMotionIdle();
	}

	public override void PlayMotionIdleStun() {

		base.PlayMotionIdleStun();
		currentAnimationName = GetMotionName((int) DefaultMotionId.IdleStan);
		Motion.CrossFade( animation, currentAnimationName, -1);
	}

	public override void PlayMotionWalk() {
		base.PlayMotionWalk();
		string motionName = GetMotionName((int) DefaultMotionId.Walk);
		// If the walk clip is missing, the current animation is left playing and
		// currentAnimationName keeps its old value.
		if(animation.GetClip(motionName) != null) {
			currentAnimationName = motionName;
			Motion.CrossFade(animation, currentAnimationName, -1);
		}
	}
	public override void PlayMotionRun() {

		// Monsters that cannot run fall back to the walk motion and skip the base run handling.
		if (!CanRunning ()) {
			PlayMotionWalk();
			return;
		}


		base.PlayMotionRun();
		currentAnimationName = GetMotionName(8);
		Motion.CrossFade( animation, currentAnimationName, -1);
	}
	public override void PlayMotionDamage() {
		base.PlayMotionDamage();
		currentAnimationName = GetMotionName((int) DefaultMotionId.Damage);
		animation.CrossFade( currentAnimationName);
	}

	public override void PlayMotionGuard() {
		base.PlayMotionDamage();
		currentAnimationName = GetMotionName(9);
		animation.Play( currentAnimationName);
	}

	public void PlayMotionDirect(DefaultMotionId id) {
		base.PlayMotionDirect((int)id);
	}

	protected override string GetMotionName( int id) {
		string motionName = string.Empty;
		// Each id is built once and then served from motionNameDictionary. Changing sizeType or
		// ModelType later does not refresh names that are already cached.
		if (motionNameDictionary.TryGetValue (id, out motionName)) {
			return motionName;
		}
		motionName = this.GenerateMotionName (id);
		
		motionNameDictionary.Add (id, motionName);

		return motionName;
	}

	protected virtual string GenerateMotionName( int id) {
		return GenerateMotionName (sizeType, ModelType, id);
	}

	/// <summary>
	/// For sizeType 2, modelType 3 and id 5, the value is 10000000 + 2000000 + 3000 + 5 = 12003005,
	/// giving "anm_12003005". The "00000000" format zero-pads the number to eight digits.
	/// </summary>
	protected static string GenerateMotionName( SizeType sizeType, int modelType, int id) {
		// 1 000 0000,
		// 1 002 0000,
		// 1 003 0000,
		// 1 004 0000,
		return "anm_" + (10000000 + ((int) sizeType * 1000000) + (modelType * 1000) + id).ToString ("00000000");
	}

	protected string GetActionName(int id) {
		string actionName = string.Empty;
		if (actionNameDictionary.TryGetValue (id, out actionName)) {
			return actionName;
		}

		// Built like motion names but from MonsterType. For sizeType 1, MonsterType 4 and id 2,
		// the result is "act_11004002".
		actionName = "act_" + (10000000 + ((int) sizeType * 1000000) + (MonsterType * 1000) + id).ToString ("00000000");

		actionNameDictionary.Add (id, actionName);
		return actionName;
	}

	protected string GetMotionNameWithMotionList(int index) {
		string motionName = string.Empty;
		if (motionNameWithMotionListDictionary.TryGetValue (index, out motionName)) {
			return motionName;
		}

		// The empty result is not cached when the data is missing, so a later call tries again.
		// The index must lie inside the monster's motion list, or the list indexer throws.
		if (stageEnemyData == null) {
			return motionName;
		}
		if (!Singleton<GlobalDataManager>.I.monsterMotions.ContainsKey ((int)stageEnemyData.param.monsterId)) {
			return motionName;
		}
		List<string> monsterMotion = Singleton<GlobalDataManager>.I.monsterMotions [(int)stageEnemyData.param.monsterId];
		motionName = "anm_" + monsterMotion [index];

		motionNameWithMotionListDictionary.Add (index, motionName);

		return motionName;
	}

	public void CreatePoisonAngleArea(object[] args) {
		// Each argument must be a boxed float. Unboxing a boxed int or double throws
		// InvalidCastException.
		float inner = (float)args[0];
		float outer = (float)args[1];
		float height = (float)args[2];
		poisonArea = CreateAngleArea (inner, outer, height, Color.red);
	}

	public void AttackPoison(int attackId) {
		if(poisonArea != null) {
			// Victims are collected before the attack component is added, so the hit applies to
			// whoever is inside the area at this moment.
			List<Character> victims = poisonArea.GetCharactersInside(poisonArea.FilterOwner);
			AttackCollision areaAtk = poisonArea.gameObject.AddComponent<AttackCollision>();
			areaAtk.SetupAttacker(this);
			areaAtk.attack.IsFlying = true;
			areaAtk.SetCollisionData( 1f, AttackValue, Hit);
			if(currentAttack != null) {
				// attackId indexes the current attack's hit data. Without a current attack, the
				// collision keeps whatever hit data it already had.
				areaAtk.hit = currentAttack.hitDatas[attackId];
			}
			foreach(Character victim in victims) {
				victim.BeHurt(victim.GetWeakPointTransform(this).gameObject, areaAtk);
			}
			// The area is removed after the hit, and poisonArea must be created again before the
			// next poison attack.
			EraseAngleArea(poisonArea, 0.5f);
		}
	}

	public AngleArea CreateAttackArea(object[] args) {
		float inner = (float)args[0];
		float outer = (float)args[1];
		float height = (float)args[2];
		Vector3 color = (Vector3)args[3];
		// Only one effect area exists at a time; the previous one is destroyed before the new one
		// is created.
		if(null != effectArea) {
			GameObject.Destroy(effectArea.gameObject);
		}
		// The Vector3 supplies the red, green and blue values, and alpha is fixed at 1.
		effectArea = CreateAngleArea(inner, outer, height, new Color(color.x, color.y, color.z, 1f));
		
		return effectArea;
	}

	#endregion

	#region Damage Related Functions
	/**
	 * この場にいないキャラは攻撃出来ない。
	 */
	public override int Damage( DamageData damage) {
		// Hits on an invisible monster, or during an active QTE without its damage flag, return 0
		// before the base damage runs.
		if( !IsVisible ) {
			return 0;
		}


		if ( behaviourQTE != null && behaviourQTE.IsActiveQTE && !behaviourQTE.IsDamageFlag) {
			// QTE実行中ならゲーム側からの攻撃禁止
			return 0;
		}

		if (HasBehaviour (MonsterBehaviour.BehaviourType.Chase)) {
			// 競争の騎乗兵器以外は無効化.
			MountableBallista ballista = damage.Attacker as MountableBallista;
			// Under Chase, any attacker that is not a MountableBallista is turned into a guarded
			// hit with zero damage and zero element damage, and plays the ineffective sound.
			if (ballista == null) {
				Singleton<SoundManager>.I.Play( SoundManager.SE.ineffective, false, 0);
				damage.IsGuard = true;
				damage.DamageValue = 0;
				damage.ElementDamageValue = 0;
			}
		}

        // The base damage always runs once the early-exit checks have passed. The steps after it
        // only cause side effects and never change result.
        int result = base.Damage( damage);

		EnemyAIController ai = controller as EnemyAIController;
		if( ai != null){
			ai.isStopThinking = false;
		}

		if( damage.Attacker == null){
			return result;
		}
		
		Character chara = damage.Attacker as Character;
		if( chara == null){
			return result;
		}
		// With hate diffusion on, every enemy with the same group and spawn id is woken and gains
		// hate toward the attacker.
		if( isDiffuseHate){
			List<Character> enemies = Singleton<CharacterManager>.I.GetEnemies(false);
			for( int i = 0 ; i < enemies.Count; ++ i){
				Character enemy = enemies[ i];
				if( enemy == null){
					continue;
				}
				if( stageEnemyData == null){
					continue;
				}
				if( stageEnemyData.data.group != enemy.stageEnemyData.data.group){
					continue;
				}
				if( stageEnemyData.data.spawnId != enemy.stageEnemyData.spawnPointId){
					continue;
				}
				EnemyAIController chara_ai = enemy.controller as EnemyAIController;
				if( chara_ai == null){
					continue;
				}
				chara_ai.isStopThinking = false;
				enemy.AddHate( chara, 0, 1);
			}
		}

		// プレイヤーからのダメージのみ対応.
		Player player = chara as Player;
		if (player == null) {
			return result;
		}
		if (player.controller == null) {
			return result;
		}
		if (!player.controller.IsUser ()) {
			return result;
		}

		// The camera zoom below applies only to user hits that are not with a bow or rod, are not
		// normal attacks, and are not the listed pursuit or back-step skills.
		if (player.EquipWeapon == null)	{
			return result;
		}
		if ((player.EquipWeapon.type == Refer.WeaponType.Bow) || (player.EquipWeapon.type == Refer.WeaponType.Rod))	{
			return result;
		}

		if (InGameUtility.IsNormalAttack (damage.SkillId)) {
			return result;
		}

		if( InGameUtility.IsSpecialActionTypeSkillId( damage.SkillId, Refer.SpecialActionType.MovePursuit4)
			|| InGameUtility.IsSpecialActionTypeSkillId( damage.SkillId, Refer.SpecialActionType.MovePursuit5)
			|| InGameUtility.IsSpecialActionTypeSkillId( damage.SkillId, Refer.SpecialActionType.MovePursuit6)
			|| InGameUtility.IsSpecialActionTypeSkillId( damage.SkillId, Refer.SpecialActionType.BackStep)	){
			return result;
		}

		if (Singleton<GlobalDataManager>.I.m_Config.cameraAttackHitZoomIn 
			&& Singleton<GlobalDataManager>.I.m_Config.cameraZoom) {
			FieldCamera fieldCamera = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera> ();
			if (!fieldCamera.IsCameraFixStage ()) {
				// The distance grows by 3.0 on each qualifying hit, so a series of hits adds up.
				fieldCamera.hitAttractionDistance +=3.0f;
			}
		}

		return result;
	}

	/**
	 * 属性吸収分は属性ダメージを無効にして回復する.
	 */
	protected override int EvaluateDamageData( DamageData damage) {
		// With an absorbed value of 30, element damage is set to 0 before the base evaluation, and
		// afterwards the monster heals 30 unless it is now in the Dead state.
		DamageDataParamCheckDamageData( damage);
		int absorbValue = damage.ElementAbsorptValue;
		if (absorbValue > 0) {
			damage.ElementDamageValue = 0;
		}
		int result = base.EvaluateDamageData( damage);
		if (absorbValue > 0 && StateContext.CurrentState.GetID () != CharacterState.StateId.Dead) {
			EvaluateHeal( absorbValue, true, false, false, false, null, null, false);
		}
		return result;
	}

	protected virtual bool BackAttack( Player p, AttackTable.HitData hitData) {
		// A back attack is only possible when the monster has no target. A hit whose weak type is
		// DAMAGE is never treated as one.
		if (TargetObject == null) {		// ターゲットが居ない時だけ可能性があります。（移動アクション攻撃の場合等）
			if( hitData != null && hitData.type == (int) Refer.WeakType.DAMAGE) {
				return false;
			}
			if (CharacterUtility.IsBack (p, this)) {
				// 背後攻撃。
				GameObject backAttackFont = (GameObject)Instantiate(Resources.Load("Common/Prefabs/BackAttackFont"));
				backAttackFont.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot;

				// The font position maps the point above the monster from the 3D camera to screen
				// space, then into world space for the 2D camera. z is set to 0 so the font sits
				// on the UI plane.
				Vector3 fontPos = Singleton<CameraManager>.I.root2D.camera.ScreenToWorldPoint( Singleton<CameraManager>.I.root3D.camera.WorldToScreenPoint( GetCenterPosition() + (Vector3.up * Height)));
				fontPos.z = 0;
				backAttackFont.transform.position = fontPos;

				return true;
			}
		}
		return false;
	}
	
	protected override DamageData CreateDamageData( GameObject hitObj, AttackCollision ac, bool isBackAttack) {
		if( ac != null) {
			Player attackerPlayer = ac.Attacker as Player;
			if( attackerPlayer != null) {
				// The |= keeps a back-attack flag that was already true when passed in.
				isBackAttack |= BackAttack( attackerPlayer, ac.hit);
			}

			CharacterStatusDefenceChangeDamageBarrier buff = GetDefenceChangeDamageBarrier();
			if (buff != null) {
				// An active damage barrier receives its own copy of the damage data, built with
				// the barrier's defence.
				buff.BarrierOnDamage(ac.CreateDamageData(buff.Defence, isBackAttack));
			}
		}
		
		return base.CreateDamageData( hitObj, ac, isBackAttack);
	}
				
	protected override Defence GetDefence() {
		Defence defence = this.defence;
		// A defence data parameter for the current key replaces the base defence.
		DefenceDataParam defenceDataParam = GetDefenceDataParam(defenceDataParamCurrentKey);
		if(defenceDataParam != null) {
			defence = defenceDataParam.Defence;
		}
		
		// weakResistThreshold is cleared only when the defence object differs from the one
		// returned last time.
		if(recentDefence != defence) {
			recentDefence = defence;
			// レアリティが変わったら、エフェクトに関する情報をリセット.
			weakResistThreshold = null;
		}
		return defence;
	}
	#endregion

	#region Weak And Resist Setting Fuctions
	/** 危険状態の武器属性ビットマスク値を更新. */
	public void SetupDeadlyWeaponAtb() {
		deadlyWeaponAtb = 0;
		for (int i = 0; i < (int)Refer.WeaponAttribute.Num; i++) {
			int guardValue = GetGuardValue((Refer.WeaponAttribute)i);
			// If attributes 0 and 3 have guard values of 20 or less, the mask becomes 0b1001,
			// which is 9. Bit i stands for attribute i, so only the first 32 attributes get bits
			// of their own.
			if (guardValue <= 20) {
				// 危険な武器属性.
				deadlyWeaponAtb |= (1 << (i & 31));
			}
		}
	}

	/** ダメージ無効状態の武器属性ビットマスク値を更新. */
	public void SetupNoDamageWeaponAtb() {
		noDamageWeaponAtb = 0;
		for (int i = 0; i < (int)Refer.WeaponAttribute.Num; i++) {
			int guardValue = GetGuardValue((Refer.WeaponAttribute)i);
			// Same layout as deadlyWeaponAtb, but a bit is set only when the guard value is -50 or
			// lower.
			if (guardValue <= -50) {
				// ダメージ無効な武器属性.
				noDamageWeaponAtb |= (1 << (i & 31));
			}
		}
	}
	#endregion

	#region ParameterSetting Functions
	protected override void UpdateParameter() {
		UpdateParameter(0.0f, 0.0f, 0.0f);
	}
	 
	protected void UpdateParameter(float atkUpRate, float defUpRate, float hitUpRate) {
		// 攻撃、防御、命中力はレアリティに依存などする、可能性もあるので。
		// レアリティで補正を掛けることも出来る。
		float attackUpAdjustRate = atkUpRate + this.BuffParams.addParam.atkUpRate;
		float defenseUpAdjustRate = defUpRate + BuffParams.addParam.defUpRate;
		float hitUpAdjustRate = hitUpRate + BuffParams.addParam.hitUpRate;

		AttackValue = (int)baseAttackValue + this.GetStatusUpValue ((int)baseAttackValue, Refer.Status.AtkUp) 
											+ this.GetStatusUpValue ((int)baseAttackValue, Refer.Status.AtkDown) 
											+ this.GetStatusUpValue ((int)baseAttackValue, Refer.Status.DebuffAtkDown,Refer.Status.WeakDebuff) 
											+ Util.Ftoi ((int)baseAttackValue * attackUpAdjustRate);

		// While SuperiorFaint is active, defence is 0 and no defence modifiers apply.
		if (GetStatus(Refer.Status.SuperiorFaint)){
			defence.DefenseValue = 0;
		}
		else{
			defence.DefenseValue = (int)baseDefenseValue + this.GetStatusUpValue((int)baseDefenseValue, Refer.Status.DefUp) 
														+ this.GetStatusUpValue((int)baseDefenseValue, Refer.Status.DefDown)
			                                            + this.GetStatusUpValue((int)baseDefenseValue, Refer.Status.DebuffDefDown,Refer.Status.WeakDebuff) 
														+ Util.Ftoi((int)baseDefenseValue * defenseUpAdjustRate);
		}
		Hit = (int)baseHit + this.GetStatusUpValue((int)baseHit, Refer.Status.HitUp) 
						   + this.GetStatusUpValue((int)baseHit, Refer.Status.WeakDebuff)
						   + Util.Ftoi((int)baseHit * hitUpAdjustRate);

		Agi = (int)baseAgi;
		// キャラ毎に個別に処理を追加するならば.
		if (HasDefenceDataParam ()) {
			// The local defence hides the field of the same name. The computed defence value is
			// copied into the data parameter's defence, and this call can also clear
			// weakResistThreshold.
			Defence defence = GetDefence ();
			if (defence != null) {
				// dataの防御力の情報をdefenceに反映させる.
				// アサシンが迷宮で持つ可能性がある機能.
				defence.DefenseValue = this.defence.DefenseValue;
			}
		}

	}
	protected void UpdateWeakResistTimer() {
		if( weakResistDrawInterval > 0) {
			// The interval counts down by the 3D delta time and stops at zero. For example, 0.1
			// minus 0.3 is clamped to 0.
			weakResistDrawInterval -= Singleton<TimeManager>.I.DeltaTime3D;
			if( weakResistDrawInterval < 0) {
				weakResistDrawInterval = 0;
			}
		}
	}

	// ダメージ計算.
	protected override int CalculateDamage(DamageData damage) {
		int calculatedDamage = base.CalculateDamage(damage);

		// Damage from an advanced-job attacker keeps the base result, as do perfect blocks,
		// invalid normal damage and fixed damage.
		if (!damage.IsAttackerAdvancedJob()) {
			if (damage.IsBlockTypePerfect || damage.IsInvalidNormalDamage || damage.IsFixDamage) {
				return calculatedDamage;
			}

			// 通常の物理攻撃ダメージ補正計算.
			// 投擲遠隔ダメージ補正(スキル).
			float correction = 1;
			float bombDistanceCorrection = damage.GetDistanceAmplificationSkillCorrection();
			correction += bombDistanceCorrection;
			bool isUseBombDistanceCorrect = (bombDistanceCorrection > 0.0f);
			calculatedDamage = CalculateCorrectionDamage(damage, calculatedDamage, correction);

			// 弓の通常攻撃ダメージ補正(永続).
			if (!isUseBombDistanceCorrect) {
				correction = GetBowDistanceCorrection(damage);
				calculatedDamage = CalculateCorrectionDamage(damage, calculatedDamage, correction);
			}

			// 剣兵の通常攻撃ダメージ補正(永続).
			correction = GetSwordHitNumCorrection(damage);
			calculatedDamage = CalculateCorrectionDamage(damage, calculatedDamage, correction);

			// 属性キラー.
			float damageAddRate = damage.CalculateRaceKillerDamageAddRate(this);
			int result = (int)(calculatedDamage * damageAddRate);
			// With a damage of 100 and a rate of -1.5, result is -150. That is below -99, so it is
			// clamped to -99 and the damage becomes 1. With a rate of 0.2, the damage becomes 120.
			if (damageAddRate < 0.0f && result < (-calculatedDamage + 1) ) {
				// 減算値だった場合に0に丸め込まれないように調整.
				result = (-calculatedDamage + 1);
			}
			calculatedDamage = calculatedDamage + result;

			// The receive-damage rate is applied last, after every other correction.
			calculatedDamage = Util.Ftoi(calculatedDamage * ReceiveDamageUpRate());
		}

		return calculatedDamage;
	}
	#endregion
	
	#region Coop Functions
	public override bool HandleCoopEvent( Coop_Model_Base model) {
		// Returns true when the packet was handled here, and false when this instance is not in a
		// state to apply it. Packet types not listed go to the base class.
		switch( model.packet_type) {
		case PACKET_TYPE.MONSTER_STATE_MOVE_ACTION_MOVE_SYNC:
			if (StateContext.CurrentState != null && StateContext.CurrentState.GetID () == CharacterState.StateId.MonsterStateMoveAction) {
				MonsterStateMoveAction moveActionState = StateContext.CurrentState as MonsterStateMoveAction;
				if (moveActionState != null) {
					// Speed and rotation are applied only when MoveActionMove has set IsSync and
					// is waiting for them, and IsSync is cleared once they are applied.
					if (moveActionState.IsSync) {
						Coop_Model_MonsterMoveActionMoveSync syncModel = model as Coop_Model_MonsterMoveActionMoveSync;
						moveActionState.IsSync = false;
						moveActionState.moveSpeed = syncModel.MoveSpeed;
						moveActionState.moveRotation = Quaternion.Euler (0, syncModel.MoveRotation, 0);
					} else {
						return false;
					}
				}
			}
			break;
		case PACKET_TYPE.DEFENCE_CHANGE_BARRIER_DAMAGE:
			// This packet is accepted as handled without doing anything.
			break;
		case PACKET_TYPE.SET_PARENT_MONSTER:
			Coop_Model_SetParentMonster setParentMonsterModel = model as Coop_Model_SetParentMonster;
			if (setParentMonsterModel != null) {
				Monster parentMonster = Singleton<StageManager>.I.GetStageObject(setParentMonsterModel.ParentMonsterObjectId) as Monster;
				Transform parentTransform = null;
				if (parentMonster != null && !string.IsNullOrEmpty(setParentMonsterModel.ParentMonsterTransformName)) {
					parentTransform = parentMonster.SearchTransform(setParentMonsterModel.ParentMonsterTransformName, false);
				}
				if(setParentMonsterModel.PopEffectId > 0){
					Singleton<EffectManager>.I.Create(setParentMonsterModel.PopEffectId , myTransform);
				}
				// SetParentMonster is called even when the parent object or the named transform is
				// not found, in which case it receives null.
				SetParentMonster(parentMonster, parentTransform);
			}
			break;
		case PACKET_TYPE.CHARACTER_DEAD:
			// A death packet is applied only when this instance is standalone.
			if (!IsStandalone) {
				return false;
			}
			Death();
			break;
		case PACKET_TYPE.MONSTER_PARAMETER_INT:
			Coop_Model_MonsterParameterInt paramModelInt = model as Coop_Model_MonsterParameterInt;
			if (paramModelInt != null) {
				SetParameter<int>(paramModelInt.Key, paramModelInt.IntegerValue);
			}
			break;
		case PACKET_TYPE.MONSTER_PARAMETER_BOOL:
			Coop_Model_MonsterParameterBool paramModelBool = model as Coop_Model_MonsterParameterBool;
			if (paramModelBool != null) {
				SetParameter<bool>(paramModelBool.Key, paramModelBool.BoolValue);
			}
			break;
		case PACKET_TYPE.MONSTER_CATCH:
			Coop_Model_MonsterCatch catchModel = model as Coop_Model_MonsterCatch;
			if (catchModel != null) {
				// The stored catch-success skill id is read and then reset by OnActionEndRelease.
				m_catchSuccessSkillId = catchModel.CatchSuccessActionSkillId;
			}
			break;
		default:
			return base.HandleCoopEvent (model);
		}
		return true;
	}
	#endregion

	#region Visible Functions
	/**
	 * ヒット判定のON/OFF.
	 */
	public override void SetHitMode( bool bHit) {
		if( bHit) {
			// The layer and the "HitForOtherChara" child change together. That child must exist,
			// or FindChild returns null and SetActive throws.
			gameObject.layer = LayerMask.NameToLayer( "Monster");
			transform.FindChild("HitForOtherChara").gameObject.SetActive(true);
		}else{
			gameObject.layer = LayerMask.NameToLayer( "CharacterIgnore");
			transform.FindChild("HitForOtherChara").gameObject.SetActive(false);
		}

	}
	public override bool IsHitMode() {
		// Hit mode is read back only from the layer, not from the child object.
		return gameObject.layer == LayerMask.NameToLayer( "Monster");
	}
	#endregion

	#region State Functions

	public virtual MonsterStateMoveAction MoveAction( int skillId) {
		// Invalid skill ids leave the current state unchanged and return null.
		if (!IsValidSkill (skillId)) {
			return null;
		}
		MonsterStateMoveAction state = new MonsterStateMoveAction (this);
		state.Setup (skillId);
		StateContext.SetState (state, true);
		return state;
	}

	public void MoveActionMove( float speed, float angle) {
		// 移動アクション中じゃないと意味が無いので.
		if (StateContext.CurrentState == null || 
		    StateContext.CurrentState.GetID () != CharacterState.StateId.MonsterStateMoveAction) {
			return;
		}
		// ちゃんとした型じゃないとダメ.
		MonsterStateMoveAction state = StateContext.CurrentState as MonsterStateMoveAction;
		if (state == null) {
			return;
		}
		// The owning or standalone instance applies the move itself and broadcasts it for bosses
		// when syncing. Other instances only set IsSync and wait for the packet that
		// HandleCoopEvent applies.
		if (IsOriginal || IsStandalone) {
			state.moveSpeed = speed;
			state.moveRotation = Quaternion.Euler (0, angle, 0);
			// 何かしらの理由でマルチプレイになったボスは移動中を同期しておく.
			if (CoopManager.IsSynchronize && stageEnemyData != null && stageEnemyData.data.IsBoss ()) {
				Coop_Model_MonsterMoveActionMoveSync model = new Coop_Model_MonsterMoveActionMoveSync ();
				model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId (this);
				model.MoveSpeed = speed;
				model.MoveRotation = angle;
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_MonsterMoveActionMoveSync> (model, true, null);
			}
		} else {
			state.IsSync = true;
		}
	}

	public void MoveActionMoveOrdering(object[] args) {
		// The arguments must be boxed floats in the order speed, then angle.
		float speed = (float) args[0];
		float angle = (float) args[1];
		MoveActionMove (speed, angle);
	}

	public void MoveActionRandomMove(float minSpeed, float maxSpeed, float minAngle, float maxAngle) {
		// UnityEngine.Random.Range with float bounds includes both ends.
		float speed = UnityEngine.Random.Range (minSpeed, maxSpeed);
		float angle = UnityEngine.Random.Range (minAngle, maxAngle);
		MoveActionMove (speed, angle);
	}

	public void MoveActionRandomMoveOrdering(object[] args) {
		float minSpeed = (float) args[0];
		float maxSpeed = (float) args[1];
		float minAngle = (float) args[2];
		float maxAngle = (float) args[3];
		MoveActionRandomMove (minSpeed, maxSpeed, minAngle, maxAngle);
	}

	protected virtual void OnActionEndRelease(ActionSkillTable.Data skill) {
		// Both stored ids are read and reset to -1 first, so each pair is used by only one action
		// end.
		int catchSkillId = m_catchSkillId;
		int catchSuccessSkillId = m_catchSuccessSkillId;
		m_catchSkillId = -1;
		m_catchSuccessSkillId = -1;
		if (skill != null &&
			skill.skillId > -1 &&
			catchSkillId > -1 &&
			catchSuccessSkillId > -1) {
			bool isCatchActionSkillId = (catchSkillId == skill.skillId);
			bool isSkillStateAndCatchSuccess = (StateContext != null &&
			                                    StateContext.CurrentState != null &&
			                                    StateContext.CurrentState.GetID () == CharacterState.StateId.Skill);
			if (isSkillStateAndCatchSuccess) {
				CharacterStateAction stateAction = (StateContext.CurrentState as CharacterStateAction);
				isSkillStateAndCatchSuccess = (catchSuccessSkillId == stateAction.SkillId);
			}
			// Caught characters stay held only when the ending skill is the catch skill and the
			// current Skill state is running the catch-success skill. In every other case they are
			// released.
			if (isCatchActionSkillId) {
				if (isSkillStateAndCatchSuccess) {
					// 捕獲するスキル？
					// かつ ステート＝捕獲成功したスキル = レリーズしない
					return;
				}
			}
		}
		ReleaseAllCatchCharacter (false);
	}

	public virtual void OnPreModeChange(int id) {

	}

	public virtual void OnModeChange(int id) {
		this.OnModeChangeImpl(id);
	}

	public virtual int GetCurrentMode() {
		return -1;
	}

	public virtual void OnWarpStartAnimationBegin() {

	}

	public virtual void OnWarpStartAnimationFinish() {

	}

	public virtual void OnWarpEndAnimationBegin() {

	}

	public virtual void OnWarpEndAnimationFinish() {
		// Clears the warp action once the end animation finishes.
		if (m_WarpAction != null) {
			m_WarpAction = null;
		}
	}

	#endregion

	public void SetShowRender(bool isEnable) {
		Renderer[] array = myTransform.GetComponentsInChildren<Renderer>();
		foreach (Renderer r in array) {
			//Effectの親が監視エリアの場合はスキップ.
			if (r.transform.GetComponentInParent<AngleArea>() != null) {
				continue;
			}
			//Effectはスルー.
			if (r.transform.GetComponentInParent<EffectController>() != null) {
				continue;
			}
			r.enabled = isEnable;
		}
	}

	public override List<Character> GetCharactersInsideSensorArea() {
		if (SensorArea == null) {
			// An empty list is returned instead of null. The filter leaves out the owner's own
			// game object.
			return new List<Character>();
		}
		return SensorArea.GetCharactersInside((owner, chara) => { return owner.gameObject != chara.gameObject; });
	}

	public ActionSkillTable.Data GetEnemyActionSkillDataWithEnemySkillNo(int no) {
		// 敵側に設定したスキルIDを取得
		int skillId = GetEnemySkillId (no);
		// アクションスキルテーブルを探す。
		if (ActionSkillTable.Datas.ContainsKey (skillId)) {
			// Returns null when the slot's skill id has no entry in ActionSkillTable, including
			// the 0 returned for an invalid slot.
			return ActionSkillTable.Datas [skillId];
		}
		// 一致データなし
		return null;
	}

	public int GetEnemySkillId(int no) {
		// Slot numbers outside SKILL1 to SKILL12, a missing GlobalDataManager or missing monster
		// data all give 0.
		if (no < (int)Refer.EnemySkillNo.SKILL1 || (int)Refer.EnemySkillNo.SKILL12 < no) {
			return 0;
		}
		if (!Singleton<GlobalDataManager>.IsValid ()) {
			return 0;
		}
		QuestGenerateModel.Monster monsterData = GetMonsterDataForSkillList ();
		if (monsterData == null) {
			return 0;
		}
		int skillId = 0;

		switch (no) {
		case (int)Refer.EnemySkillNo.SKILL1:
			skillId = monsterData.skillId1;
			break;
		case (int)Refer.EnemySkillNo.SKILL2:
			skillId = monsterData.skillId2;
			break;
		case (int)Refer.EnemySkillNo.SKILL3:
			skillId = monsterData.skillId3;
			break;
		case (int)Refer.EnemySkillNo.SKILL4:
			skillId = monsterData.skillId4;
			break;
		case (int)Refer.EnemySkillNo.SKILL5:
			skillId = monsterData.skillId5;
			break;
		case (int)Refer.EnemySkillNo.SKILL6:
			skillId = monsterData.skillId6;
			break;
		case (int)Refer.EnemySkillNo.SKILL7:
			skillId = monsterData.skillId7;
			break;
		case (int)Refer.EnemySkillNo.SKILL8:
			skillId = monsterData.skillId8;
			break;
		case (int)Refer.EnemySkillNo.SKILL9:
			skillId = monsterData.skillId9;
			break;
		case (int)Refer.EnemySkillNo.SKILL10:
			skillId = monsterData.skillId10;
			break;
		case (int)Refer.EnemySkillNo.SKILL11:
			skillId = monsterData.skillId11;
			break;
		case (int)Refer.EnemySkillNo.SKILL12:
			skillId = monsterData.skillId12;
			break;
		}
		return skillId;
	}

	public int GetEnemySkillNo(int skillId) {
		if (!Singleton<GlobalDataManager>.IsValid ()) {
			return -1;
		}

		QuestGenerateModel.Monster monsterData = GetMonsterDataForSkillList ();
		if (monsterData == null) {
			return -1;
		}
		int skillNo = -1;

		// Every slot is checked and a later match overwrites an earlier one. If the same id sits
		// in slots 2 and 5, SKILL5 is returned, and -1 means no slot matched.
		if (monsterData.skillId1 == skillId) 	{
			skillNo = (int)Refer.EnemySkillNo.SKILL1;
		}
		if (monsterData.skillId2 == skillId) 	{
			skillNo = (int)Refer.EnemySkillNo.SKILL2;
		}
		if (monsterData.skillId3 == skillId) 	{
			skillNo = (int)Refer.EnemySkillNo.SKILL3;
		}
		if (monsterData.skillId4 == skillId) 	{
			skillNo = (int)Refer.EnemySkillNo.SKILL4;
		}
		if (monsterData.skillId5 == skillId) 	{
			skillNo = (int)Refer.EnemySkillNo.SKILL5;
		}
		if (monsterData.skillId6 == skillId) 	{
			skillNo = (int)Refer.EnemySkillNo.SKILL6;
		}
		if (monsterData.skillId7 == skillId) 	{
			skillNo = (int)Refer.EnemySkillNo.SKILL7;
		}
		if (monsterData.skillId8 == skillId) 	{
			skillNo = (int)Refer.EnemySkillNo.SKILL8;
		}
		if (monsterData.skillId9 == skillId) 	{
			skillNo = (int)Refer.EnemySkillNo.SKILL9;
		}
		if (monsterData.skillId10 == skillId) 	{
			skillNo = (int)Refer.EnemySkillNo.SKILL10;
		}
		if (monsterData.skillId11 == skillId) 	{
			skillNo = (int)Refer.EnemySkillNo.SKILL11;
		}
		if (monsterData.skillId12 == skillId) 	{
			skillNo = (int)Refer.EnemySkillNo.SKILL12;
		}

		return skillNo;
	}

	/**
	 * スキルリストに飛ばすデータの取得
	 */
	protected virtual QuestGenerateModel.Monster GetMonsterDataForSkillList() {
		// List.Find returns null when no generated monster has this MonsterId, and the callers
		// turn that into 0 or -1.
		return Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.monsters.Find (o => o.id == this.MonsterId);
	}
}
