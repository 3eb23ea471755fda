/*
 * Handles the player side of summoned monsters, weapon sub-type changes (including the orb
 * transformation's visuals and co-op sync), and skill-charge start and end for orb and rod
 * weapons. Many public entry points take an object[] and cast each element by position, so a
 * caller must pass boxed values of exactly the expected types in the expected order. Sub-type
 * changes share several fields: CurrentWeaponSubType, WeaponTypeOrbChangeNo, WeaponTypeOrbLevel
 * and metamorphoseTransformTimer. Charge handling owns chargeWeaponBulletController,
 * m_ChargeEffect and revivalField. Each enter step clears what it replaces, and OnSkillChargeExit
 * releases all three.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class Player : Character
{
	 /// <summary>
	 /// Builds spawn data for a summoned monster from the player's own skills. It takes the first
	 /// hit whose effect is SummonsMonster, and the hit after it supplies the stat percentages.
	 /// Returns null when no equipped skill carries such a hit.
	 /// </summary>
	 public InGameManager.Enemy CreateSummonsMonsterEnemyData()
	 {
		// Six candidate skills: the four action slots at indexes 0 to 3, then the card's two extra
		// skill ids.
		int[] skillIds = new int[6];
		int s = 0;
		// The loop leaves s at 4, so the two extra ids land at indexes 4 and 5.
		for(s=0;s<4;++s){ skillIds[s] = GetSlotActionSkillId(s); }
		skillIds[s++] = (int)unit.Card.asExtId1;
		skillIds[s++] = (int)unit.Card.asExtId2;
		
		bool sne = Singleton<InGameManager>.I.IsSneaking;
		for( int idx = 0; idx < skillIds.Length; ++idx )
		{
			int skillId = skillIds[idx];
			// A negative id marks an empty slot. Ids missing from the tables are also skipped, not
			// treated as errors.
			if( skillId < 0 ) { continue; }
			if( !ActionSkillTable.Datas.ContainsKey( skillId ) ) { continue; }
			ActionSkillTable.Data sData = ActionSkillTable.Datas[ skillId ];
			
			foreach( int attackId in sData.attackIds )
			{
				if( !AttackTable.Datas.ContainsKey( attackId ) ) { continue; }
				AttackTable.Data atk = AttackTable.Datas[ attackId ];
				
				foreach( AttackTable.HitData hit in atk.hitDatas )
				{
					if( hit.effect != (int)Refer.Status.SummonsMonster ) { continue; }
					// The stat percentages are read from the hit at index orderId + 1. A summon
					// hit whose list is too short for that index is skipped.
					if( atk.hitDatas.Count <= hit.orderId + 1 ) { continue; }
					
					InGameManager.Enemy data = new InGameManager.Enemy();
					// num0 is the monster id and num2 is a percentage scale. For example, num2 =
					// 150 gives a scale of 1.5.
					data.param.monsterId = hit.num0;
					data.param.scale     = hit.num2 * 0.01f;
					data.param.level     = unit.Level;
					
					AttackTable.HitData hp = atk.hitDatas[ hit.orderId + 1 ];
					// Each stat is the player's stat times a percentage. For example, HP 2000 with
					// value 75 gives 2000 * 75 * 0.01 = 1500 through Util.Ftoi. Agility is copied
					// unscaled.
					data.param.hp        = ( Util.Ftoi( ((float)unit.HP   ) * ((float)hp.value ) * 0.01f ));
					data.param.atk       = ( Util.Ftoi( ((float)unit.Atk  ) * ((float)hp.num0  ) * 0.01f ));
					data.param.def       = ( Util.Ftoi( ((float)unit.Def  ) * ((float)hp.num1  ) * 0.01f ));
					data.param.hit       = ( Util.Ftoi( ((float)unit.Hit  ) * ((float)hp.num2  ) * 0.01f ));
					data.param.agi       = ( unit.Agi );
					
					data.data.boss       = 0;
					data.data.group      = -1;
					data.data.usingType  = 1;
					
					// Current and max HP are both set to the computed value, so the monster spawns
					// at full health on team 0.
					data.questData.hp    = data.param.hp;
					data.questData.maxHp = data.param.hp;
					data.questData.teamID= 0;
					
					// When the game manager reports sneaking, the first score key/value pair is
					// overwritten with the fixed values below.
					if( sne == true )
					{
						data.param.scoreKey1 = 11;
						data.param.scoreVal1 = 0;
					}
					
					// The first matching hit wins. Later hits, attacks and skills are never
					// examined.
					return data;
				} 
			}
		}
		return null;
    }
	
    /// <summary> 召還アイテム召還モンスターの振る舞いを切り替える.</summary>
    public void ChangeSummonHelperMonsterEnable(object[] args)
    {
		// Does nothing when no InGameManager instance exists.
		if( Singleton<InGameManager>.IsValid() == false ) return;
		Singleton<InGameManager>.I.ChangeSummonHelperMonsterEnable();
    }

	
	/// <summary> 召喚モンスターを召喚する. </summary>
    public void SummonsMonsterPopTrigger(object[] args)
    {
        // Without a SummonsMonster status there is nothing to summon, so the call is silently
        // ignored.
        CharacterStatusSummonsMonster status = GetStatus(Refer.Status.SummonsMonster) as CharacterStatusSummonsMonster;
        if (status == null) return;

        // Argument layout is distance, yaw, rotateY, all boxed floats. Unboxing any other type
        // throws InvalidCastException.
        float distance = (float)args[0];
        float yaw      = (float)args[1];
        float rotateY  = (float)args[2];
        // The spawn point is distance units from the player along its facing turned by yaw. For
        // example, distance 2 and yaw 90 put the monster 2 units to the player's right.
        Vector3 pos = myTransform.position + myTransform.rotation * Quaternion.Euler(0f, yaw, 0f) * Vector3.forward * distance;
        // The monster's facing is the player's facing turned by rotateY, independent of yaw.
        Quaternion rot = myTransform.rotation * Quaternion.Euler(0f, rotateY, 0f);
        status.Summons(pos, rot);
    }


    /// <summary> ターゲットの指定位置から弾を射出する. </summary>
    public void SummonsMonsterPositionShoot(object[] args)
    {
        CharacterStatusSummonsMonster status = GetStatus(Refer.Status.SummonsMonster) as CharacterStatusSummonsMonster;
        if (status == null) return;

        // The bullet starts from the summoned monster's position, but the player stays the shooter
        // and the owner of the attack value.
        Character target = status.UsingMonster;
        if (target == null) return;

		// currentAttack supplies the hit data, so without an active attack nothing is fired.
		if( currentAttack == null ) { return; }
		
        Vector3 pos = target.myTransform.position;
		
        // Argument layout is hit index, speed, bullet type, height offset, aim mode, extra yaw and
        // bullet id.
        int hID = (int)args[0];
        float spd = (float)args[1];
        int shoot = (int)args[2];
        float addY = (float)args[3];
        int trgt_ = (int)args[4];
        float yaw = (float)args[5];
        int bulId = (int)args[6];
		
		// The skill id comes from the player's current action state. It stays -1 when the player
		// is not in an action.
		int sklId = -1;
        if( StateContext != null && StateContext.CurrentState != null )
		{
			CharacterStateAction act = StateContext.CurrentState as CharacterStateAction;
			if( act != null )
			{
				 sklId = act.SkillId;
			}
		}
		
        pos.y += addY;
        int atk = GetAttackValue(currentAttack.hitDatas[hID]);
        // The base aim points straight down. Aim mode 1 adds the player's yaw, 2 the player's
        // reverse yaw, 3 the monster's yaw and 4 the monster's reverse yaw. Any other mode adds
        // nothing before the extra yaw is applied.
        Quaternion aimAngle = Util.LookRotation(Vector3.down);
        switch (trgt_)
        {
            case 1: aimAngle.eulerAngles += Vector3.up * (myTransform            .localEulerAngles.y        ); break;
            case 2: aimAngle.eulerAngles += Vector3.up * (myTransform            .localEulerAngles.y + 180f ); break;
            case 3: aimAngle.eulerAngles += Vector3.up * (target.myTransform     .localEulerAngles.y        ); break;
            case 4: aimAngle.eulerAngles += Vector3.up * (target.myTransform     .localEulerAngles.y + 180f ); break;
        }
        aimAngle.eulerAngles += Vector3.up * yaw;
        BulletController bullet = Shoot(currentAttack.hitDatas[hID], shoot, spd, pos, aimAngle, atk, this.Hit, myTransform, false);
		
		// Tagging the collision with the skill id attributes the bullet's hits to the skill the
		// player is performing.
		if( bullet.attackCollision != null )
		{
			bullet.attackCollision.skillId = sklId;
		}
		
		// A negative bullet id leaves the bullet's own id unchanged.
		if( 0 <= bulId )
		{
			bullet.bulletId = bulId;
		}
	}


    /// <summary> 召喚モンスターに任意の行動を取らせる. </summary>
    public void ForceSummonMonsterAction(object[] args)
    {
        CharacterStatusSummonsMonster status = GetStatus(Refer.Status.SummonsMonster) as CharacterStatusSummonsMonster;
        if (status == null) return;

        // Only acts when the summon in use is a SummonsMonster. The player's current target, if
        // any, is handed to it first.
        SummonsMonster monster = status.UsingMonster as SummonsMonster;
        if (monster != null)
        {
            int skillSlot = (int)args[0];
			if( targetObject != null )
			{
				monster.targetObject = targetObject;
            }
            bool isExec = false;
			// The skill id expected in the given slot, used to confirm that the forced action
			// actually started.
			int skillId = monster.GetEnemySkillId( skillSlot );
			int i = 0;
            // Forces the skill up to five times. It stops as soon as the monster's state is an
            // action with the expected skill id. If no attempt succeeds, it gives up silently.
            for (i = 0; !isExec && i < 5; ++i)
            {
                monster.ForcePlayActionSkill( skillSlot );
				isExec = monster.StateContext.CurrentState is CharacterStateAction;
				if( isExec ) { isExec = (monster.StateContext.CurrentState as CharacterStateAction).SkillId == skillId; } 
            }
        }
    }

    /// <summary> 召喚モンスターの相対位置を改変する </summary>
    public void SetSummonMonsterRelativePosition(object[] args)
    {
        // Argument layout is x, y, z, same-rotation flag and duration. These are forwarded
        // unchanged to the typed overload.
        SetSummonMonsterRelativePosition((float)args[0], (float)args[1], (float)args[2], (bool)args[3], (float)args[4]);
    }

    /// <summary> 召喚モンスターの相対位置を改変する </summary>
    public void SetSummonMonsterRelativePosition(float x, float y, float z, bool bSameRot, float time)
    {
        SummonsMonster monster = GetSummonMonster();

        if (monster != null)
        {
            Vector3 pos = new Vector3(x, y, z);
            // The offset is applied at once, even when a duration is given, so the monster jumps
            // to the spot on this frame.
            SetRerativePosition(monster.myTransform, pos, bSameRot);

            // A positive duration keeps re-applying the offset each frame through the coroutine.
            // Otherwise the obstacle check runs immediately.
            if (time > 0f)
            {
                StartCoroutine(SetSummonMonsterRelativePositionCoroutine(monster, pos, bSameRot, time));
            }
            else
            {
                SetSafePosition(monster);
            }
        }
    }

    IEnumerator SetSummonMonsterRelativePositionCoroutine(SummonsMonster monster, Vector3 pos, bool bSameDir, float time)
    {
        // Captures the player's state so the hold ends as soon as the player leaves the state that
        // started it.
        IState state = StateContext.CurrentState;

        // The test is time >= 0, so a frame that brings time to exactly zero still runs one more
        // iteration.
        while (time >= 0f && state == StateContext.CurrentState)
        {
            yield return null;
            SetRerativePosition(monster.myTransform, pos, bSameDir);
            // Counts down with TimeManager's DeltaTime3D rather than Unity's frame time.
            time -= Singleton<TimeManager>.I.DeltaTime3D;
        }

        // The obstacle check runs once the hold ends, whether time ran out or the state changed.
        SetSafePosition(monster);
    }

    // 相対位置セット
    // プレイヤーの相対座標
    void SetRerativePosition(Transform trn, Vector3 pos, bool bSameRot)
    {
        // The offset is rotated by the player's local rotation and added to its local position.
        // For example, (0,0,1) puts the monster one unit in front of the player.
        pos = myTransform.localRotation * pos + myTransform.localPosition;
        trn.localPosition = pos;
        // The monster's rotation is always copied from the player.
        trn.localRotation = myTransform.localRotation;
    }

    // 召喚モンスターの新しい位置に障害物があるかチェックして、障害物があったらプレイヤーの位置に戻す
    void SetSafePosition(SummonsMonster monster)
    {
        // Sweeps a sphere of the monster's radius horizontally from the player, raised by that
        // radius, toward the monster over the same horizontal distance.
        float monsterRadius = monster.characterController.radius;
        Vector3 playerCenter = myTransform.position;
        playerCenter.y += monsterRadius;
        Vector3 listDir = monster.myTransform.localPosition - myTransform.localPosition;
        listDir.y = 0f;
        float castDistance = listDir.magnitude;
        // Tests only the Stage, StageCharaHit and StageObject layers.
        int layerMask = (1 << LayerMask.NameToLayer("Stage")) | (1 << LayerMask.NameToLayer("StageCharaHit")) | (1 << LayerMask.NameToLayer("StageObject"));
        RaycastHit hit;

        if (Physics.SphereCast(playerCenter, monsterRadius, listDir, out hit, castDistance, layerMask))
        {
            // Any hit on the way snaps the monster back onto the player's local position.
            monster.myTransform.localPosition = myTransform.localPosition;
        }
    }


	/// <summary> 達成タップ数をチェックしてアクション成功を通知する </summary>
	public void CheckTapNumAction(object[] args)
	{
		// The forced skill plays only once tapSuccessNumInOneSkill has reached successNum. For
		// example, successNum 3 with 2 taps does nothing.
		int successNum = (int)args[0];
		int skillNo    = (int)args[1];
		
		if( successNum <= tapSuccessNumInOneSkill)
		{
			PlayForceActionSkillByOAT(skillNo, false);
		}
	}

	/// <summary> Operable状態の範囲を作ったり壊したりする算</summary>
	public void OperableRushStart(object[] args)
	{
		// Argument layout is control flag, rush flag, jump/look flag and uniform move value.
		// OperableRushStop reverses each of these settings.
		bool bSetCanUserControll     = (bool)args[0];
		bool bMoveDir                = (bool)args[1];
		bool bEnableJump             = (bool)args[2];
		float FormedMove             = (float)args[3];
		// IsOperableSkill is set unconditionally, while user control is granted only when the
		// first argument is true.
		IsOperableSkill = true;
		if( bSetCanUserControll )
		{
			SetCanUserControll();
		}
		IsOperableRush = bMoveDir;
		CanTouchAndLookTarget(bEnableJump);
		SetMoveUniformly(FormedMove);
	}

	/// <summary> Operable状態の範囲を作ったり壊したりする算</summary>
	public void OperableRushStop()
	{
		// Clears every setting made by OperableRushStart, including the uniform move, which is set
		// back to 0.
		IsOperableSkill = false;
		ResetCanUserControll();
		IsOperableRush = false;
		CanTouchAndLookTarget(false);
		SetMoveUniformly(0f);
	}

	/// <summary> 武器を変更する. </summary>
	public override bool ChaingeSubWeaponType(int no) { return ChaingeSubWeaponType( no, true, 0, 0f ); }

	/// <summary> 武器を変更する.(rplayのため).</summary>
	public bool ChaingeSubWeaponType2(object[] args) {	return ChaingeSubWeaponType((int)args[0], true, (int)args[1], (float)args[2], (bool)args[3], (bool)args[4]); }

	/// <summary> 武器を変更する. </summary>
	public override bool ChaingeSubWeaponType(int no, bool isSync, int level = 0) { return ChaingeSubWeaponType(no, isSync, level, 0f ); }

	/// <summary> 武器を変更する. </summary>
	public bool ChaingeSubWeaponType(int no, bool isSync, int level, float enableTime, bool bBackNo = true, bool bBackLevel = true)
	{
		// Core sub-type change, which every overload reaches. It returns false without changing
		// anything when the unit or card is missing or changes are forbidden.
		if( IsEnabledChangeSubWeaponType() == false )
		{// 武器変更オーブ　に変更不可属性があったら処理を打ち切る
			return false;
		}

		int subType = unit.Card.GetWeaponSubType(no);
		
		// bWeaponType9 is true for the Orb weapon type, whose sub-type change is a transformation
		// with a change number and level.
		bool  bWeaponType9 = ( GetWeaponType() == (int)Refer.WeaponType.Orb );
		// Requesting the current sub-type is rejected, except for an orb weapon whose number or
		// level differs. For example, orb no 2 at level 1 asked for no 2 at level 2 proceeds.
		if( CurrentWeaponSubType == subType )
		{
			if(( bWeaponType9 == false ) ||
				( WeaponTypeOrbChangeNo == no && WeaponTypeOrbLevel == level ) )
			{ return false; }
		}

		if( bWeaponType9 == true )
		{// WeaponType が 9 の武器（武器変更武器）
			// With bBackNo or bBackLevel false, a request that would lower the stored number or
			// level is refused.
			if( bBackNo == false && no < WeaponTypeOrbChangeNo ) { return false; }
			if( bBackLevel == false && level < WeaponTypeOrbLevel ) { return false; }
			
			metamorphoseTransformTimer = enableTime;

			// The visuals switch before WeaponTypeOrbChangeNo and WeaponTypeOrbLevel are stored,
			// so the same-request check above sees the previous values until this call finishes.
			ChaingeOrbSubWeaponType((Refer.ChangerSubType)subType, level);
			
			WeaponTypeOrbChangeNo = no;
			WeaponTypeOrbLevel = level;
			
			if( subType != 0 ){ CurrentVoiceType = unit.Card.voiceType; } else { CurrentVoiceType = 0; }
		}
		
		//	武器変更中は強制的所持武器のチャージを開放させる
		if( CurrentWeaponSubType == (int)Refer.ChangerSubType.Bow )
		{
			// CurrentWeaponSubType still holds the previous sub-type here. This cleanup, which
			// resets the bow charge and removes AttackInsideRectField, therefore runs when leaving
			// the Bow sub-type.
			UserController controller = this.controller as UserController;
			if( controller != null )
			{
				controller.ResetCharge(false);
			}
			CharacterStatus status = GetStatus(Refer.Status.AttackInsideRectField);
			if( status != null )
			{
				RemoveStatus(Refer.Status.AttackInsideRectField);
			}
		}

		if( IsBerserker() == true )
		{
			// IsHoldingWeaponBerserker also reads the previous sub-type: the force-target
			// component ends when leaving the Human sub-type and is set up otherwise.
			if( IsHoldingWeaponBerserker() == true )
			{
				if(forceTargetComponent != null )
				{
					forceTargetComponent.End();
				}
			}
			else
			{
				if(forceTargetComponent != null )
				{
					forceTargetComponent.Setup();
				}
			}
		}

		// Committed only after all the checks above, which depend on the old value.
		CurrentWeaponSubType = subType;
		
		// The packet carries the change number and level, not the resolved sub-type, with
		// playEffect false.
		if( CoopManager.IsSynchronize == true )
		{
			if( isSync == true )
			{
				Coop_Model_WeaponSubType param = new Coop_Model_WeaponSubType();
				param.playEffect = false;
				param.wst = no;
				param.level = level;
				param.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_WeaponSubType>( param );
			}
		}

		// Every status is notified before the OnChangeSubWeaponType event fires.
		ForEachStatus( s => {
			s.OnChangeSubWeaponType();
		});
		
		Util.SafeInvoke(OnChangeSubWeaponType, this, no, level) ;

		return true;
	}


	private bool IsEnabledChangeSubWeaponType()
	{
		if (null == unit || null == unit.Card) { return false; }

		if (m_IsForbiddenChangeSubWeaponType) { return false; }

		return true;
	}


	/// <summary> 武器を１つ前に変更する.(rplayのため). </summary>
	public void ChaingePrevSubWeaponTypePlayEffect() 
	{
		// Re-applies the number and level returned by GetPrevChangeData with argument 1, playing
		// the effect and syncing.
		int sub, lv;
		GetPrevChangeData( 1, out sub, out lv );
		ChaingeSubWeaponTypePlayEffect( sub, true, lv ); 
	}
	/// <summary> 武器を変更してエフェクトを再生する. </summary>
	public override bool ChaingeSubWeaponTypePlayEffect(int no) { return ChaingeSubWeaponTypePlayEffect(no, true, 0 ); }

	/// <summary> 武器を変更してエフェクトを再生する. </summary>
	public override bool ChaingeSubWeaponTypePlayEffect(int no, bool isSync, int level = 0)
	{
		// The plain change runs with sync off, because this method sends its own packet marked
		// playEffect true. Sending both would duplicate the change on peers.
		bool isChanged = ChaingeSubWeaponType(no, false, level);
		
		if (false == isChanged) { return false; }

		EffectManager.Effect effectKind = EffectManager.Effect.ChangeOrbRelease;
		
		// The release effect is parented to the player so it follows the player's movement.
		EffectController effectController = Singleton<EffectManager>.I.Create(effectKind,myTransform);
		effectController.Parent = myTransform;
		effectController.PlayDefault();
		
		
		if( CoopManager.IsSynchronize == true )
		{
			if( isSync == true )
			{
				Coop_Model_WeaponSubType param = new Coop_Model_WeaponSubType();
				param.playEffect = true;
				param.wst = no;
				param.level = level;
				param.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_WeaponSubType>( param );
			}
		}
		return true;
	}

	protected void ChaingeOrbSubWeaponType(Refer.ChangerSubType type, int level)
	{

		// The human body and weapon models are shown only for the None sub-type. The metamorphose
		// model is shown for every other sub-type.
		if (null != humanTransform) { humanTransform.gameObject.SetActive((Refer.ChangerSubType.None == type)); }

		// 武器の表示を非表示にする
		if (EquipWeapon != null)
		{
			if (null != EquipWeapon.model) { EquipWeapon.model.SetActive((Refer.ChangerSubType.None == type)); }
			if (null != EquipWeapon.model2) { EquipWeapon.model2.SetActive((Refer.ChangerSubType.None == type)); }
			EquipWeapon.ChangeSubWeaponType(type);
		}

		if (null != metamorphoseTransform)
		{
			bool bActive = (Refer.ChangerSubType.None != type);
			metamorphoseTransform.gameObject.SetActive(bActive);
			// Activates the level parts up to the requested level after the root is switched.
			SetVisibleMetamorphose(level);

			// Statuses anchor to Head in human form or Head_m when transformed, falling back to
			// the root transform when the bone is missing.
			statusTransform = SearchTransform(((int)type == 0) ? "Head" : "Head_m", false);

			if (null == statusTransform) { statusTransform = myTransform; }

			// Each status moves and replays its effect for the new form. Rule statuses with an
			// effect are also lowered by 0.5 while transformed.
			foreach (CharacterStatus status in GetStatusList())
			{
				if (null != status)
				{
					status.SetChangeEffectPosition((Refer.ChangerSubType.None != type));
					status.Replay();
					//	武器変更によるマントエフェクトの表示位置調整
					CharacterStatusRule rule = status as CharacterStatusRule;
					if (null != rule)
					{
						if(rule.effect != null)
						{
							if ((int)type != 0)
							{
								rule.effect.LocalPosition = Vector3.up * -0.5f;
							}
						}
					}
				}
			}
		}
		// Exactly one of the two shadow roots is visible: the one passed true for human form and
		// the one passed false for the transformed form.
		SetShadowRootVisible( true, Refer.ChangerSubType.None == type );
		SetShadowRootVisible( false, (Refer.ChangerSubType.None != type) );
		// Character height switches between 1.0 in human form and 1.5 transformed.
		Height = ((int)type == 0) ? 1.0f : 1.5f;
	}

	/// <summary>変身時の見た目を切り替える</summary>
	/// <param name="bVisible"> 変身時の見た目を表示.</param>
	public void SetVisibleMetamorphose(bool bVisible)
	{
		if (null != metamorphoseTransform)
		{
			// Toggles the root and every level part together, unlike the level overload below.
			metamorphoseTransform.gameObject.SetActive(bVisible);
			if (null != metamorphoseTransformLevel)
			{
				for (int i = 0; i < metamorphoseTransformLevel.Count; ++i)
				{
					metamorphoseTransformLevel[i].gameObject.SetActive(bVisible);
				}
			}

		}
	}

	/// <summary> 変身時のレベル毎の見た目を切り替える </summary>
	/// <param name="AddLevel"> レベルによる強化の見た目を切り替え </param>
	public void SetVisibleMetamorphose(int AddLevel)
	{
		for (int i = 0; null != metamorphoseTransformLevel && i < metamorphoseTransformLevel.Count; ++i)
		{
			// Shows the first AddLevel parts and hides the rest. For example, AddLevel 2 with four
			// parts shows parts 0 and 1. Zero or less hides all.
			metamorphoseTransformLevel[i].gameObject.SetActive(i < AddLevel);
		}
	}
	/// <summary> 変身時のレベルのMaxを返す。 </summary>
	public int	GetMetamorphoseLevelMax()
	{
		// The part count is the highest level that can be shown. It is 0 when no list is assigned.
		if( metamorphoseTransformLevel != null){ return metamorphoseTransformLevel.Count; }
		return 0;
	}

	//オーブチェンジ中かどうか
	/// <summary> オーブ変更中かdevil orbの変身中か </summary>
	public override bool IsChangingChanger()
	{
		// True only for weapon type 9 while a non-None sub-type is active.
		return (GetWeaponType() == 9) && (CurrentWeaponSubType != (int)Refer.ChangerSubType.None);
	}

	/// <summary> バーサーカー護石を装備し所持武器兵器位置武器か判定 </summary>
	public override bool IsHoldingWeaponBerserker()
	{
		return (GetWeaponType() == (int)Refer.WeaponType.Berserker) && (CurrentWeaponSubType == (int)Refer.ChangerSubType.Human);
	}
	
	/// <summary> 武器がバーサーカーか判定 </summary>
    public bool IsBerserker() { return ( GetWeaponType() == (int)Refer.WeaponType.Berserker ); }
	
	/// <summary> 武器がAixセーバーか判定 </summary>
    public bool IsAixSaber() { return ( GetWeaponType() == (int)Refer.WeaponType.Sword ) &&
										( IsAdvancedJob() ); }
	
	/// <summary> 武器が大剣か判定 </summary>
    public bool IsSwordMaster() { return ( GetWeaponType() == (int)Refer.WeaponType.BigSword ) &&
										( IsAdvancedJob() );  }
	
	/// <summary> 武器が上級槍か判定 </summary>
    public bool IsAdvancedLancer() { return ( GetWeaponType() == (int)Refer.WeaponType.Spear ) &&
											( IsAdvancedJob() );  }

	/// <summary> SkillCharge入る </summary>
	public void OnSkillChargeEnter(bool isSync = true )
	{
		//	SkillChargeのフラグチェック
		if (false == CanSpecialAttack(Refer.SpecialActionType.InSkillChargeAttack) ) { return; }

		// Reached only when the charge special attack is available. Orb splits on human form
		// (sub-type 0) versus transformed, Rod opens the revival field, and other weapon types
		// only send the packet.
		switch ((Refer.WeaponType)GetWeaponType())
		{
			case Refer.WeaponType.Orb: if ( CurrentWeaponSubType == 0 ) {	OnSkillChangerEnterOrb(); } else { OnSkillChangerEnterOrbChainging(); } break;
			case Refer.WeaponType.Rod:          OnSkillChangerEnterRod();          break;
		}
		
		// Announces the charge start to peers when co-op sync is on and isSync is true.
		if( CoopManager.IsSynchronize == true )
		{
			if( isSync == true )
			{
				Coop_Model_SkillCharge param = new Coop_Model_SkillCharge();
				param.isEnter = true;
				param.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_SkillCharge>( param );
			}
		}
	}

	/// <summary> SkillCharge Orb開始 </summary>
	private void OnSkillChangerEnterOrb()
	{
		// Any earlier charge bullet is removed first, so at most one is kept.
		if( null != chargeWeaponBulletController )
		{
			chargeWeaponBulletController.RemoveBullet();
			chargeWeaponBulletController = null;
		}

		//	Chargeからの発射はSkillIdのエフェクトを使用する
		int skillId = GetSpecialAttackSkillIdFromType( Refer.SpecialActionType.InSkillChargeAttack );

		// Each missing table entry ends the charge silently. Only the skill's first attack id and
		// that attack's first hit are used.
		if (false == ActionSkillTable.Datas.ContainsKey(skillId))
		{
			return;
		}

		ActionSkillTable.Data skill = ActionSkillTable.Datas[ skillId ];

		if (null == skill) { return; }

		if (false == AttackTable.Datas.ContainsKey(skill.attackIds[0]))
		{
			return;
		}

		AttackTable.Data attackTable = AttackTable.Datas[skill.attackIds[0]];

		if (null == attackTable) { return; }

		// Bullet type and speed come from card defaults for the current sub-type. A negative
		// bullet id aborts, and the speed is a percentage, so 500 gives 5.
		int   shoot = unit.Card.GetDefaultData(Refer.DefaultSettingOther.SkillChargeShotBulletId,CurrentWeaponSubType);
		if( shoot < 0 ) { return; }
		float spd   = unit.Card.GetDefaultData(Refer.DefaultSettingOther.SkillChargeShotBulletSpeed,CurrentWeaponSubType) * 0.01f;
		
		// A positive orbMoveSpeed in the global player info replaces the card speed. Negative
		// speeds are clamped to 0.
		if( Singleton<GlobalDataManager>.IsValid() && Singleton<GlobalDataManager>.I.m_Player != null && Singleton<GlobalDataManager>.I.m_Player.info != null && Singleton<GlobalDataManager>.I.m_Player.info.orbMoveSpeed > 0f )
		{
			spd = Singleton<GlobalDataManager>.I.m_Player.info.orbMoveSpeed;
		}

		if( spd < 0f ) { spd = 0f; }

		// The bullet starts 0.6 units above the player, and the player's name is passed to Shoot.
		chargeWeaponBulletController = Shoot(attackTable.hitDatas[0], shoot, spd, 0f, name, Vector3.up * 0.6f, GetAttackValue(attackTable.hitDatas[0]), Hit, false );
		if( null == chargeWeaponBulletController ) { return; }

		if (null != chargeWeaponBulletController.attackCollision)
		{
			chargeWeaponBulletController.attackCollision.skillId = skill.skillId;
		}

		// When the bullet is destroyed, the weapon is set up again and its appearance effect
		// replayed, which undoes the re-parenting below.
		chargeWeaponBulletController.SetDestroyCallBack(() => { PostSetupWeapon(); EquipWeapon.ReplayAppearanceEffect(); });
		
		Vector3 bulPos = chargeWeaponBulletController.myTransform.position;
		//	Chargeから発射したので、キャラクター座標に戻す
		bulPos.y = myTransform.position.y + 0.6f;
		chargeWeaponBulletController.myTransform.position = bulPos;

		
		if (null != EquipWeapon)
		{
			if( null != EquipWeapon.model)
			{
				// The weapon model is re-parented to the bullet at its origin, so the thrown orb
				// is the weapon itself.
				EquipWeapon.model.transform.parent = chargeWeaponBulletController.myTransform;
				EquipWeapon.model.transform.localPosition = Vector3.zero;
			}
		}

		// An existing charge effect is destroyed before a new one is created, so only one exists.
		// The new effect ignores the player's rotation.
		if( null != m_ChargeEffect )
		{
			Singleton<EffectManager>.I.Destroy( m_ChargeEffect, true );
			m_ChargeEffect = null;
		}

		m_ChargeEffect = Singleton<EffectManager>.I.Create( EffectManager.Effect.ChargeOrbHuman, myTransform );
		if (null != m_ChargeEffect)
		{
			m_ChargeEffect.Parent = myTransform;
			m_ChargeEffect.LocalPosition = Vector3.zero;
			m_ChargeEffect.isDependRotation = false;

		}
	}
	
	/// <summary>
	/// Transformed-orb variant: same lookups, but no global speed override, a zero offset, and the
	/// bullet is not stored. Its collision skips SP gain and ignores damage.
	/// </summary>
	private void OnSkillChangerEnterOrbChainging()
	{
		//	Chargeからの発射はSkillIdのエフェクトを使用する
		int skillId = GetSpecialAttackSkillIdFromType( Refer.SpecialActionType.InSkillChargeAttack );

		if (false == ActionSkillTable.Datas.ContainsKey(skillId))
		{
			return;
		}

		ActionSkillTable.Data skill = ActionSkillTable.Datas[ skillId ];

		if (null == skill) { return; }

		if (false == AttackTable.Datas.ContainsKey(skill.attackIds[0]))
		{
			return;
		}

		AttackTable.Data attackTable = AttackTable.Datas[skill.attackIds[0]];

		if (null == attackTable) { return; }

		int   shoot = unit.Card.GetDefaultData(Refer.DefaultSettingOther.SkillChargeShotBulletId,CurrentWeaponSubType);
		if( shoot < 0 ) { return; }
		float spd   = unit.Card.GetDefaultData(Refer.DefaultSettingOther.SkillChargeShotBulletSpeed,CurrentWeaponSubType) * 0.01f;

		if( spd < 0f ) { spd = 0f; }

		BulletController bullet = Shoot(attackTable.hitDatas[0], shoot, spd, 0f, name, Vector3.zero, GetAttackValue(attackTable.hitDatas[0]), Hit, false );
		if( null == bullet ) { return; }

		if (null != bullet.attackCollision)
		{
			bullet.attackCollision.skillId = skill.skillId;
			bullet.attackCollision.isForcedCutSpAdd = true ;
			bullet.attackCollision.attack.IsIgnoreDamage	= true ;
		}
	}

	/// <summary> SkillCharge Rod開始 </summary>
	/// Createのみ
	private void CreateRivivalField()
	{
		//	根性発動フィールド
		if( GetWeaponType() != (int)Refer.WeaponType.Rod ) { return; }
		
		// Returns without a field when the weapon is not a Rod or no InGameManager exists.
		if( Singleton<InGameManager>.IsValid() == false ){ return; }
		
		int skillId = GetSpecialAttackSkillIdFromType( Refer.SpecialActionType.InSkillChargeAttack );
		
		if (false == ActionSkillTable.Datas.ContainsKey(skillId)){ return; }

		ActionSkillTable.Data skill = ActionSkillTable.Datas[ skillId ];
		if (null == skill) { return; }

		if (false == AttackTable.Datas.ContainsKey(skill.attackIds[0])){ return; }

		AttackTable.Data attackTable = AttackTable.Datas[skill.attackIds[0]];
		if (null == attackTable) { return; }
		
		//	つくっちゃう
		if( revivalField == null )
		{
			// Created only once. Later calls reuse the instance and run Setup again with the first
			// hit of the charge attack.
			revivalField = new CharacterRevivalField();
		}
		
		//	パラメータ初期化
		revivalField.Setup( this, attackTable.hitDatas[0] );
	}
	
	//	根性発動フィールド用	Reviveによる残HP表示用関数
	public int GetRevivalLimit()
	{
		//	nullならcreateされていないので、作っちゃう
		if( revivalField == null ){ CreateRivivalField(); }
		
		// Builds the field on first use and returns -1 when it cannot be built.
		return (revivalField == null)?-1:revivalField.RevivalLimit;
	}
	
	
	private void OnSkillChangerEnterRod()
	{
		// Nothing happens unless the global player info enables isRodSpecialAction2.
		if( !Singleton<GlobalDataManager>.I.m_Player.info.isRodSpecialAction2 ) { return; }

		if( revivalField == null ){ CreateRivivalField(); }

		//	フィールド開始
		if( revivalField != null )
		{
			// FieldStart runs before the effect is created.
			revivalField.FieldStart();

			//	エフェクト発動
			revivalField.CreateEffect();
		}
	}

	/// <summary> SkillCharge終了 </summary>
	/// <param name="isDestroyEffect">エフェクトを破棄するかどうか</param>
	public void OnSkillChargeExit(bool isSync = true, bool isDestroyEffect = true )
	{

		// Clears the charge bullet, the charge effect (unless told to keep it) and the revival
		// field.
		if (null != chargeWeaponBulletController)
		{
			chargeWeaponBulletController.RemoveBullet();
			chargeWeaponBulletController = null;
		}

		if( isDestroyEffect && null != m_ChargeEffect )
		{
			Singleton<EffectManager>.I.Destroy( m_ChargeEffect, true );
			m_ChargeEffect = null;
		}
		
		if( revivalField != null)
		{
			// The sync flag is passed on so the field's end follows the same sync rule.
			revivalField.FieldEnd(isSync);
		}
		
		if( CoopManager.IsSynchronize == true )
		{
			if( isSync == true )
			{
				// No exit packet is sent when the player is dead.
				if( IsDead() == false )
				{
					Coop_Model_SkillCharge param = new Coop_Model_SkillCharge();
					param.isEnter = false;
					param.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
					Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_SkillCharge>( param );
				}
			}
		}
	}
	
	protected void PlayEffectActionOfCharge(object[] args)
	{
		// Argument layout is effect index, bone, offset, hit flag and charge mode. Fewer than five
		// arguments does nothing.
		if (args.Length < 5) { return; }

		if( this.StateContext == null || this.StateContext.CurrentState == null){ return;}
		int idx = (int)args[0];
		string bone = (string)args[1];
		Vector3 offset = (Vector3)args[2];
		bool bHit = (bool)args[3];
		int actionChargeMode = (int)args[4];
		
		PlayerStateAction act = StateContext.CurrentState as PlayerStateAction;
		if( act != null )
		{
			// Charge mode -1 matches any mode. Otherwise the effect plays only when the current
			// action's charge mode is equal to it.
			if (actionChargeMode != -1)
			{
				if (act.ActionChargeMode != actionChargeMode)
				{
					return;
				}
			}
			
			EffectController effectController = PlayEffect(idx, bone, offset );
			
			if( bHit && effectController != null)
			{
				ActionObjectTable actionTable = act.ActionObjectTable;
				if( null != actionTable )
				{//	勝手に消されないために
					// Registering the effect with the action's object table keeps it from being
					// removed on its own.
					actionTable.AddActionEffectController(effectController);		//	マージ追加
				}
			}
		}
	}
	
	/// <summary>
	/// 次に拡張できる様に今回はattackTable側でいじります
	/// </summary>
	protected void CreateAttackAction( object[] args )
	{
		if( currentAttack == null ) { return; }
		
		if( this.StateContext == null || this.StateContext.CurrentState == null){ return;}
		// Argument layout is hit index, position, box size, bone, hit-stop time and charge level,
		// with an optional seventh status id. An out-of-range hit index does nothing.
		int hitCount = (int)args[0];
		Vector3 position = (Vector3)args[1];
		Vector3 hitBoxSize = (Vector3)args[2];
		string bone = (string)args[3];
		float timeStop = (float)args[4];
		int chargeLevel = (int)args[5];

		int chargeStatusEffectID = 0;
		if( currentAttack.hitDatas.Count <= hitCount ) { return; }			
		if( args.Length > 6 )
		{
			chargeStatusEffectID   = (int)args[6];
		}
		
		Refer.Status chargeStatus = Refer.Status.None;
		// Only ids from 1 to 289 are read as a status the player must currently have, and the box
		// is skipped when that status is missing. Zero means no requirement.
		if( 0 < chargeStatusEffectID && chargeStatusEffectID < 290 )
		{//	ここのみStatusObj
			chargeStatus = (Refer.Status)chargeStatusEffectID;
			if( GetStatus( chargeStatus ) == null ) { return; }
		}
		
		PlayerStateAction act = StateContext.CurrentState as PlayerStateAction;
		if( act == null ) { return; }

		// Charge level -1 creates the box at any charge mode.
		if( chargeLevel == -1 || act.ActionChargeMode == chargeLevel )
		{
			AttackCollision atkColl = AttackCollision.CreateAttackBoxCollision
			(
				this, gameObject, currentAttack, hitCount,
				hitBoxSize, position, bone, timeStop
			);
			
			if( atkColl != null )
			{
				ActionSkillTable.Data skl = act.Skill;
				if( skl != null )
				{
					// The box inherits the action skill's sure-hit and hit-rolling flags and its
					// skill id.
					atkColl.attack.IsSurehit = skl.isCertainlyHit;
					atkColl.attack.IsHitRolling = skl.isHitRolling;
					atkColl.skillId          = skl.skillId;
				}
			}
		}
	}
	
	private bool CanSpecialAttack(Refer.SpecialActionType type)
	{
		// Local players ask their UserController. Players without one use card cancel times. Other
		// players with a controller also ask it.
		bool ret = false;
		UserController userController = controller as UserController;
		//ユーザーキャラは OAT + UserController の情報を使用する
		if(IsOriginal == true)
		{
			ret = userController != null && userController.CanSpecialAttack(type);
		}
		//離脱非同期プレイヤーキャラは UserController が居ないため CardModel.Param を確認する
		else if(userController == null)
		{
			// The None type is never available.
			if(type == Refer.SpecialActionType.None) return ret;
			
			float cancelTime = (float)0;
			CardModel.Param.ExtendData extendData = GetExtendData();

			//拡張データを確認出来る場合は拡張データを使用する
			if(extendData != null && 0 < extendData.attack.specialAttackCancelTime.Count && IsCarryingStyleChange() == false)
			{
				int specialIdx = extendData.GetSpecialAttackIdx((int)type);
				if (extendData.attack.specialAttackCancelTime.Count > specialIdx && specialIdx >= 0)
				{
					cancelTime = extendData.attack.specialAttackCancelTime[specialIdx];
				}
			}
			//確認できない場合はデフォルトデータを参照する
			else
			{
				// Default data is indexed from 0, so the type value minus one is used.
				int idx = (int)type - 1;
				cancelTime = unit.Card.GetDefaultDataSpecialAttackCancelTime(idx, CurrentWeaponSubType);
			}
			// Any positive cancel time counts as available.
			ret = cancelTime > (float)0;
		}
		else
		{
			ret = userController.CanSpecialAttack(type);
		}
		return ret;
	}
	/// <summary> チャージ可能な最大段階を返す </summary>
	private Refer.SpecialActionType GetMaxChargeType()
	{
		Refer.SpecialActionType type = Refer.SpecialActionType.None;
		// Returns the last type of the unbroken run of available types starting at Attack1. The
		// first unavailable type stops the walk.
		for (int i = (int)Refer.SpecialActionType.Attack1; i <= (int)Refer.SpecialActionType.Charge3; ++i)
		{
			Refer.SpecialActionType check = (Refer.SpecialActionType)i;

			if (CanSpecialAttack(check))
			{
				type = check;
			}
			else
			{
				break;
			}
		}
		//弓兵でチャージ変更の影響がなく、かつ何らかの効果のチャージが有効な場合
		if (unit.Card.weaponClass == (int)Refer.WeaponType.Bow && HasReleaseChargeLevelForBow == false && type != Refer.SpecialActionType.None)
		{
			int typeBow = (int)type - 1;
			if (typeBow >= (int)Refer.SpecialActionType.Attack1 && typeBow <= (int)Refer.SpecialActionType.Charge3)
			{
				type = (Refer.SpecialActionType)typeBow;
			}
		}
		return type;
	}


	/// <summary> 指定したタイプのチャージ可能な技を返す </summary>
	private List<int> GetPlayableSpecialActionSkillIds(Refer.SpecialActionType[] sptArr)
	{
		List<int> legalSkillIdList = new List<int>();
		// A null or empty array yields an empty list.
		if (null == sptArr || sptArr.Length < 1)
		{
			return legalSkillIdList;
		}

		// サブアタックはAttackが強い前提
		for (int i = sptArr.Length - 1; i >= 0; i--)
		{
			Refer.SpecialActionType type = sptArr[i];

			if (CanSpecialAttack(type))
			{
				int skillId = GetSpecialAttackSkillIdFromType(type);
				if (skillId > 0 && false == legalSkillIdList.Contains(skillId))
				{
					legalSkillIdList.Add(skillId);
				}
			}
		}

		return legalSkillIdList;

	}
	
	//	skillDamageUpのために
	protected override void ActionSkillReStart(  )
	{
		// The damage-up tracker is told of the restart before the base logic runs.
		if( SkillDamageUpDashTime != null ) { SkillDamageUpDashTime.OnActionSkillRestart(); }
		base.ActionSkillReStart();
	}

	protected override void ActionSkillFinish(ActionSkillTable.Data skill)
	{
		// The damage-up tracker is told of the finish before the base logic runs.
		if(SkillDamageUpDashTime != null ) { SkillDamageUpDashTime.OnActionSkillFinish(); }
		base.ActionSkillFinish(skill);
	}
}
