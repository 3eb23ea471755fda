/*
 * Runs a character's death, from choosing the dead state to recording the kill for the stage and
 * quest. It also answers death and knockdown state queries, and supplies score values from stage
 * enemy data. It handles sound, voice, scale and effect playback, and sets up toon shaders and
 * outlines. Death() sets a death state through StateContext. StateDeathEnter and StateDeathExit do
 * the per-state work, and IsDeadComplete combines the current state with the IsCompleteDead flag.
 * Flags on stageEnemyData (isOnceDead, isDeathRecorded, isItemDroped) keep repeated calls from
 * recording or dropping twice, and playingEffects tracks every effect this character started so it
 * can be stopped later.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//* キャラクターの基底クラス。プレイヤーやエネミーはこれを継承して作る
public partial class Character : StageObject
{
	/// <summary>
	/// 死亡処理(本体).
	/// キャラ毎に死亡時の演出等を組む場合はoverrideして使用する.
	/// </summary>
	public override void Death()
	{
		// The controller hears of the death first, before targets are dropped and the base death
		// runs.
		if(controller != null)
		{
			controller.Death();
		}

		LostTarget();

		base.Death();

		// Monsters pick their state from the death skill id: a value of 0 or below means no death
		// skill and gives CharacterStateDead, while a positive id gives a death-action state.
		Monster mine = this as Monster;
		if(mine != null)
		{
			int skillId = mine.GetEnemySkillId_Death();
			if (skillId <= 0)
			{
				StateContext.SetState(new CharacterStateDead(this));
			}
			else
			{
				MonsterStateDeathAction actionState = new MonsterStateDeathAction(mine);
				// The skill id is given to the state before it is handed to StateContext.
				actionState.Setup(skillId);
				StateContext.SetState(actionState);
			}
		}
		else
		{
			// Only IsOriginal or IsStandalone characters pass true as the second SetState
			// argument; every other character passes false.
			var sync = false;
			if (IsOriginal || IsStandalone)
			{
				sync = true;
			}
			StateContext.SetState(new CharacterStateDead(this), sync);
		}

		// The death event needs a recorded last attacker; with none it is skipped.
		if (m_LastAttacker != null)
		{
			OnDeathEvent(m_LastAttacker);
		}

		UpdateDeathStatistics();

		// 影響範囲を削除
		if (effectArea != null)
		{
			// The field is cleared after erasing so that a later Death call skips this block.
			EraseAngleArea(effectArea, 0f);
			effectArea = null;
		}
		StopEffect(EffectManager.Effect.AlwaysHitAttackWarning);
		StopEffect(defaultEffectController);
		defaultEffectController = null;

		// StopCoroutine with a string stops only coroutines that were started by that same string
		// name.
		StopCoroutine("UpdateAlwaysHitAttackColor");

		// Passing true also collects inactive children, so disabled attack collisions are released
		// as well.
		var attacks = GetComponentsInChildren<AttackCollision>(true);
		foreach (var e in attacks)
		{
			e.Release();
		}

		DeathEnemyRecode();
	}

	/// <summary>
	/// Does nothing unless stageEnemyData is set. It marks the enemy as dead once, both on its own
	/// data and on the matching entry of the current stage, and then records the kill for results
	/// and quest events one time only.
	/// </summary>
	public void DeathEnemyRecode()
	{
		// ステージ情報が登録されていない限りは通過しない.
		if (stageEnemyData != null)
		{
			stageEnemyData.isOnceDead = true;

			// The key check guards the dictionary lookup when the current stage id is not
			// registered.
			if(Singleton<InGameManager>.I.stages.ContainsKey(Singleton<InGameManager>.I.currentStageId))
			{
				InGameManager.Stage stage = Singleton<InGameManager>.I.stages[Singleton<InGameManager>.I.currentStageId];
				if(stage != null)
				{
					// Matches by data id; Find returns only the first enemy with that id.
					InGameManager.Enemy exEnemy = stage.enemies.Find(o => o.data.id == stageEnemyData.data.id);
					if(exEnemy != null)
					{
						exEnemy.isOnceDead = true;
					}
				}
			}

			// isDeathRecorded is set before anything else, so a second Death call cannot add the
			// id again or raise the quest event twice.
			if (!stageEnemyData.isDeathRecorded && IsEnableReflectedResultValue())
			{
				stageEnemyData.isDeathRecorded = true;
				// once selects the quest callback. Example: a valid enemy whose id is not yet in
				// destroyEnemyIds gives once = true and OnEnemyDeathOnce.
				bool once = false;
				// 倒した敵の情報を加算する (復活しないIDを登録する)
				if (InGameUtility.IsValidAddDestroyedEnemy(stageEnemyData.data) &&
					Singleton<InGameManager>.I.result.destroyEnemyIds.FindIndex(o => o.value == stageEnemyData.data.id) == -1)
				{
					once = true;
				}

				// The mode check runs only when the first test failed. In score-attack mode,
				// appear values 7 or 8 give once; in destroy-count mode every enemy does.
				if(!once && Singleton<InGameManager>.IsValid())
				{
					if(Singleton<InGameManager>.I.IsScoreAttack || Singleton<InGameManager>.I.IsDestroyNum)
					{
						if(stageEnemyData.data.appear == 7 || stageEnemyData.data.appear == 8)
						{
							once = true;
						}
						else if(Singleton<InGameManager>.I.IsDestroyNum)
						{
							once = true;
						}
					}
				}

				// The id is added whatever once is, so a later kill of the same id fails the
				// FindIndex test above.
				Singleton<InGameManager>.I.result.destroyEnemyIds.Add(stageEnemyData.data.id);

				if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.QuestTypeEventController != null)
				{
					if (once)
					{
						Singleton<InGameManager>.I.QuestTypeEventController.OnEnemyDeathOnce(this);
					}
					else
					{
						Singleton<InGameManager>.I.QuestTypeEventController.OnEnemyDeath(this);
					}
				}
			}

			if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.InGameUI.exCameraButton != null)
			{
				// If the field camera is forced to look at this dying character, the extra camera
				// button is switched off.
				if (Singleton<InGameManager>.I.FieldCamera.IsForceLookTargetObject(this)) {
					Singleton<InGameManager>.I.InGameUI.exCameraButton.SetActiveButton(false);
				}
			}
		}
	}

	public void StateDeathEnter()
	{
		// Items drop before Hp is zeroed and before abnormal statuses and actions are cancelled.
		DropItems(items.ToArray());
		ChaingeSubWeaponTypePlayEffect(0, true, 0);
		
		PlayVoice(SoundManager.VoiceType.Die);
		Hp = 0;

		if (controller != null)
		{
			controller.Dead();
		}
		RecoverAllAbnormalStatus();
		ForceCancelAction();

		// A hook that does nothing in the base class, for subclasses to reset their death
		// position.
		this.ResetDeathStartPosition();
	}

	public virtual void ResetDeathStartPosition()
	{

	}

	public bool IsCompleteDead
	{
		get { return isCompleteDead; }
		set { isCompleteDead = value; }
	}

	public void StateDeathExit()
	{
		// The guard makes OnCompleteDead run only once, even if the exit is entered again.
		if (!IsCompleteDead)
		{
			Hp = 0;
			IsCompleteDead = true;
			OnCompleteDead();
		}
		// With BasedOnRenderers, Unity stops animating the character while its renderers are off
		// screen.
		animation.cullingType = AnimationCullingType.BasedOnRenderers;
	}

	public override bool IsDead()
	{
		// A missing context or state counts as dead here, while IsDeathState() returns false in
		// the same case.
		if (StateContext == null) return true;
		if (StateContext.CurrentState == null) return true;
		return IsDeathState( StateContext.CurrentState );
	}

	/**
	 * @brief	死んだ時に発射するハングアート弾の処理
	 * @return	ハングアート特殊弾の判定してたか
	 */
	protected override bool DeadDropBullet( DamageData damage )
	{
		// Falls back to prevDamageData when no damage is passed. It returns true once every gate
		// passes, whether or not any drop entry matched.
		if( IsEnabledDeadDropBullet == false )	return false;

		DamageData damageData = damage;
		if( damageData == null ) {
			damageData = prevDamageData;
		}
		if( damageData == null )	return false;
		//* ダメージをもらった時にスキル発動者がセットされていない場合は通過しない
		if( damageData.SkillId < 0 )	return false;

		//* プレイヤー以外によるダメージの時は通過しない
		Player targetPlayer = damageData.Attacker as Player;
		if (targetPlayer == null) return false;

		bool isCoopMyPlayer = false;
		//* 協力モード時
		if ( CoopManager.IsSynchronize )
		{
			//* 自身以外のプレイヤーによるダメージの時は通過しない.
			if ( !targetPlayer.IsOriginal ) return false;
			// In co-op, only hits from the original player get this far, and this flag is then
			// passed into each queued shot.
			isCoopMyPlayer = true;
		}

		//* ダメージを与えたプレイヤーが持っているデス時ダメージ情報と同じ物かのチェック
		for( int i=0; i<targetPlayer.DeathDropBulletHitDatas.Count; i++ )
		{
			Player.DeathDropBulletData dropData = targetPlayer.DeathDropBulletHitDatas[ i ];
			// An entry matches only when both the skill id and the hit id (orderId) are equal, and
			// each matching entry queues its own shot.
			if( damageData.SkillId != dropData.m_skillId )	continue;
			if( damageData.HitId != dropData.m_baseHitData.orderId )	continue;

			targetPlayer.DeathDropBulletShoots.Add( 
													new Player.DeathDropBulletShoot( 
																					dropData,
																					isCoopMyPlayer,
																					myTransform.position,
																					myTransform,
																					prevActionUpToTheEnd
																					) 
													);
		}
		return true;
	}

	public bool IsDeathState()
	{
		if (StateContext == null) return false;
		return IsDeathState( StateContext.CurrentState );
	}

	public bool IsDeathState(IState state)
	{
		if (state == null) return false;
		int stateId = state.GetID();
		// The monster death-action state counts as death just as the plain dead state does.
		if( stateId == (int)Character.StateID.Dead )	return true;
		if( stateId == (int)Character.StateID.DeathAction )	return true;
		return false;
	}

	public virtual bool IsDeadComplete()
	{
		// True only when the character is in a death state and StateDeathExit has set
		// IsCompleteDead; a missing context counts as complete.
		if (StateContext == null) return true;
		if (StateContext.CurrentState == null) return true;

		if (!IsDeathState()) 
			return false;
		else 
			return IsCompleteDead;
	}

	protected override void DropItems(Item[] items)
	{
		// Characters without stage data always drop. Stage enemies drop only once, and never when
		// their appear value is 7 or 8.
		if (stageEnemyData != null)
		{
			// 既に発生済の場合は再び発生しない。
			if (stageEnemyData.isItemDroped || stageEnemyData.data.appear == 7 || stageEnemyData.data.appear == 8)
			{
				return;
			}
		}

		base.DropItems(items);

		if (stageEnemyData != null)
		{
			// The flag is set after the base drop, so the next call returns early.
			stageEnemyData.isItemDroped = true;
		}
	}

	public override bool CheckScoreValueType1(int value_type)
	{
		
		if (stageEnemyData != null)
		{
			// The score key must equal value_type; otherwise the base class answers.
			if ((int)stageEnemyData.param.scoreKey1 == value_type)
			{
				return true;
			}
		}
		return base.CheckScoreValueType1(value_type);
	}

	public override int GetScoreValue1_1(int value_type)
	{
		if (stageEnemyData != null)
		{
			if ((int)stageEnemyData.param.scoreKey1 == value_type)
			{
				return (int)stageEnemyData.param.scoreVal1;
			}
		}
		return base.GetScoreValue1_1(value_type);
	}
	public override int GetScoreValue1_2(int value_type)
	{
		if (stageEnemyData != null)
		{
			if ((int)stageEnemyData.param.scoreKey1 == value_type)
			{
				return (int)stageEnemyData.param.scoreVal1_2;
			}
		}
		return base.GetScoreValue1_2(value_type);
	}

	public override int GetScoreValue2()
	{
		// scoreVal2 is returned whatever the key is, and 0 is returned when there is no stage
		// data.
		if (stageEnemyData != null)
		{
			return (int)stageEnemyData.param.scoreVal2;
		}
		return 0;
	}
	public override float GetTimeAttackScoreValue()
	{
		if (CheckScoreValueType1(1))
		{
			// Key 1 values are scaled by 0.001. For example, scoreVal1 of 1500 gives 1.5, and
			// below a scoreVal1_2 of 2000 gives -2.0.
			return 0.001f * GetScoreValue1_1(1);
		}
		return base.GetTimeAttackScoreValue();
	}
	
	public override float GetTimeAttackMinusScoreValue()
	{
		if (CheckScoreValueType1(1))
		{
			return -0.001f * GetScoreValue1_2(1);
		}
		return base.GetTimeAttackMinusScoreValue();
	}

	virtual	public bool		IsEnablePush()
	{
		return true;
	}

	protected virtual	bool	IsEnableRotate()
	{
		// Time stop blocks rotation; every other case allows it.
		if (IsStatusActive(Refer.Status.TimeStop)) return false;
		return true;
	}

	virtual	public	CharacterState	DamageKnockBack(Vector3 velocity)
	{
		// The damage state moves for 0.25 s at twice the speed of the impulse. For example,
		// velocity (3,0,4) has a magnitude of 5, so the speed is 10 and the direction is
		// (0.6,0,0.8). A zero velocity normalizes to a zero direction.
		var state = new CharacterStateDamage(this);
		state.moveTime = 0.25f;
		state.moveSpeed = velocity.magnitude * 2.0f;
		state.moveDirection = velocity.normalized;

		StateContext.SetState(state);
		return state;
	}

	virtual	public	CharacterState	DamageBlast( Vector3 velocity )
	{
		var state = new CharacterStateDamageBlast(this);
		state.Velocity = velocity;

		StateContext.SetState(state);
		return state;
	}

	virtual public CharacterState DamageUpper()
	{
		var state = new CharacterStateDamageUpper(this);
		StateContext.SetState(state);
		return state;
	}
	
	public bool	IsKnockDownState()
	{
		// Only DamageBlast, DamageUpper and ExtremeKnockDown count as knockdown.
		if (StateContext.CurrentState == null) return false;
		var stateId = (StateID)StateContext.CurrentState.GetID();
		if (stateId != StateID.DamageBlast && stateId != StateID.DamageUpper && stateId != StateID.ExtremeKnockDown)
		{
			return false;
		}
		return true;
	}

	public bool	IsActionState()
	{
		if (StateContext.CurrentState == null) return false;
		var stateId = (StateID)StateContext.CurrentState.GetID();
		return (stateId == StateID.Action);
	}

	//* サウンドとして再生するバージョン
	public void PlayBGM(object[] args)
	{
		// args[0] must be the string name and args[1] the bool loop flag, or the casts throw.
		if (!Singleton<SoundManager>.IsValid()) return;

		var name = (string)args[0];
		var loop = (bool)args[1];
		Singleton<SoundManager>.I.Play(name, loop, null);
	}

	//* 通常の音声としてのBGM変更
	public void PlayBGM(string bgmName, bool isLoop)
	{
		if (!Singleton<SoundManager>.IsValid()) return;
		Singleton<SoundManager>.I.Play(bgmName, isLoop, null);
	}

	//* BGMを一度だけ再生する => ループフラグをオフにしてその後BGMのフェードアウト的な事をする
	public void PlayBGMOneShot(string bgmName)
	{
		if (!Singleton<SoundManager>.IsValid()) return;
		// The extra true argument separates this one-shot call from PlayBGM; looping is always
		// off.
		Singleton<SoundManager>.I.Play(bgmName, false, null, true);
	}

	//* スキルとかステージギミックとかで決め打ちで音声を再生したい時に使う。
	//* キャラ固有の音声を再生したい場合はまた別途汎用処理を作る
	virtual public void PlayVoiceNum(int num)
	{
		// Numbers that are not defined in VoiceType are ignored without error.
		if (System.Enum.IsDefined(typeof(SoundManager.VoiceType), num) == false) return;
		PlayVoice((SoundManager.VoiceType)num);
	}

	//* idではなくindexで再生ボイスをチョイスする。各ボイスのランダム選択則特殊処理用
	virtual public void PlayVoiceRandomNum(object[] args)
	{
		// args must hold at least five ints. Negative entries are skipped, and one of the rest is
		// chosen at random. For example, {3,-1,5,-1,-1} gives [3,5], and Range(0,2) returns 0 or 1
		// because the integer maximum is exclusive.
		List<int> valueList = new List<int>();
		for(int i = 0; i < 5; i++)
		{
			int voiceType = (int)args[i];
			if(voiceType >= 0)
			{
				valueList.Add(voiceType);
			}
		}
		if(valueList.Count <= 0)
		{
			return;
		}
		
		int lotIndex = UnityEngine.Random.Range(0, valueList.Count);
		if (lotIndex >= valueList.Count)
		{
			return;
		}
		PlayVoiceNum(valueList[lotIndex]);
	}

	//* 個性ボイスの後に本体ボイスを再生するのでvirtual
	virtual	public	void	PlayVoice(SoundManager.VoiceType type)
	{
	}

	virtual public void PlayVoice(int cardId, SoundManager.VoiceType type)
	{
		
	}

	// スケール変更コンポーネントを取得
	CharacterScaleComponent GetCharacterScaleComponent(string nodeName)
	{
		// Searches by node name and takes the first match. If none is found, a new component is
		// added to this GameObject and set up for that node.
		CharacterScaleComponent component = null;
		for (int i=0; i<m_characterScaleComponents.Count; i++)
		{
			CharacterScaleComponent scaleComponent = m_characterScaleComponents[i];
			if (scaleComponent.NodeName == nodeName)
			{
				component = scaleComponent;
				break;
			}
		}

		// 見つからなければ生成する
		if (component == null)
		{
			component = this.gameObject.AddComponent<CharacterScaleComponent>();
			component.Setup(this, nodeName);
		}

		return component;
	}

	void SetCharacterScale(string nodeName, float time, Vector3 scale)
	{
		var par = GetCharacterScaleComponent(nodeName);
		par.Set(time, scale);
	}

	public void SetCharacterScaleOrdering(object[] args)
	{
		// The argument order is the node name, then the time as a float, then the scale as a
		// Vector3.
		string dst_node = (string)args[0];
		float time = (float)args[1];
		var scale = (Vector3)args[2];
		SetCharacterScale(dst_node, time, scale);
	}

	void InitCharacterScale()
	{
		for (int i=0; i<m_characterScaleComponents.Count; i++)
		{
			m_characterScaleComponents[i].Init();
		}
	}

	protected override void OnDestroy()
	{
		// Base cleanup runs first, then the state context is destroyed. The name overhead is
		// released only inside the hpBar branch.
		base.OnDestroy();
		if (StateContext != null) StateContext.OnDestroy();

		if (hpBar != null)
		{
			// Outside play mode, DestroyImmediate is used, because Destroy is not allowed in the
			// editor.
			if (!UnityEngine.Application.isPlaying)
			{
				UnityEngine.Object.DestroyImmediate(hpBar.gameObject);
				if (nameOverhead != null)
				{
					UnityEngine.Object.DestroyImmediate(nameOverhead.gameObject);
					nameOverhead = null;
				}
			}
			else
			{
				UnityEngine.Object.Destroy(hpBar.gameObject);
				if (nameOverhead != null)
				{
					UnityEngine.Object.Destroy(nameOverhead.gameObject);
					nameOverhead = null;
				}
			}
			hpBar = null;
		}

		if (Singleton<InGameManager>.IsValid() && null != Singleton<InGameManager>.I.InGameUI)
		{
			Singleton<InGameManager>.I.InGameUI.MiniMap.RemoveCharacter(this);
		}

		if (ShadowRoot != null)
		{
			UnityEngine.Object.Destroy(ShadowRoot);
			ShadowRoot = null;
		}

		if (ShadowRootSub != null)
		{
			UnityEngine.Object.Destroy(ShadowRootSub);
			ShadowRootSub = null;
		}

		if (m_JustDodgeCollider != null)
		{
			UnityEngine.Object.Destroy(m_JustDodgeCollider);
			m_JustDodgeCollider = null;
		}
		DestroyRegistIcon();

		// Stopping every tracked effect comes last and also empties playingEffects.
		StopEffectAll();
	}

	//* argsの値はEffectManager.Effectの値を直接int型へキャスティングしたものを渡す
	virtual protected void PlayEffectAction(object[] args)
	{
		// With fewer than three entries the call is ignored. The entries are the id as an int, the
		// node name as a string, and the offset as a Vector3.
		if (args.Length < 3) return;

		var id = (int)args[0];
		var node = (string)args[1];
		var offset = (Vector3)args[2];
		PlayEffect(id, node, offset);
	}

	protected void StopEffectAction(int id)
	{
		StopEffect(id);
	}

	public void	PlayEffectWithStringArgs(string args)
	{
		// Expects "id,node,x,y,z". For example, "12,Head,0,1.5,0" plays effect 12 on Head with
		// offset (0,1.5,0).
		var arr = args.Split(',');
		PlayEffect( (EffectManager.Effect)int.Parse(arr[0]),
					arr[1],
					new Vector3( float.Parse(arr[2]), 
								 float.Parse(arr[3]), 
								 float.Parse(arr[4])
								)
					);
	}

	public void PlayEffect(object[] args)
	{
		var fx = (int)args[0];
		var node = (string)args[1];
		EffectController ec = PlayEffect(fx, node, Vector3.zero);
	}

	//* stateで登録したノードにエフェクトを出す作業をwrapping
	public EffectController PlayEffect(EffectManager.Effect effect, string parent_node_name, Vector3 offset)
	{
		return PlayEffect((int)effect, parent_node_name, offset);
	}

	//* effect 再生
	//* id			: 再生するエフェクトのid
	//* parent_node	: エフェクトの配置位置の基準
	//* offset		: エフェクトの表示座標 
	public virtual EffectController PlayEffect(int id, string parent_node_name = null, Vector3 offset = default(Vector3))
	{
		Transform parent_node = null;
		// A null or empty name, or a name found neither by SearchTransform nor in
		// externalTransforms, leaves the parent null, so the next overload uses myTransform.
		if (!string.IsNullOrEmpty(parent_node_name))
		{
			parent_node = SearchTransform(parent_node_name);
			if (parent_node == null)
				if (externalTransforms.ContainsKey(parent_node_name))
					parent_node = externalTransforms[parent_node_name];
		}
		return PlayEffect(id, parent_node, offset);
	}
	public virtual EffectController PlayEffect(int id, Transform parent_node, Vector3 offset)
	{
		// Ghost時はエフェクトを出さないように
		if (IsGhost && !IsFriendshipGhost)
		{
			return null;
		}

		if (!Singleton<EffectManager>.IsValid()) return null;
		if (parent_node == null) parent_node = this.myTransform;

		EffectController ec = Singleton<EffectManager>.I.Create(id, parent_node);
		// プールにいい感じのがなかったら null 
		if (ec == null)
		{
			return null;
		}

		// 親に設定
		ec.Parent = parent_node;
		// The local position, rotation and scale are reset so the effect sits exactly on the
		// parent node.
		ec.LocalPosition = Vector3.zero;
		ec.LocalRotation = Quaternion.identity;
		ec.LocalScale = Vector3.one;

		// Tracking lets StopEffect, StopEffectAll and OnDestroy release it later.
		playingEffects.Add(ec);
		return ec;
	}

	//* stateで指定したエフェクトを止める
	public void StopEffect(EffectManager.Effect effect)
	{
		StopEffect((int)effect);
	}

	//* 指定idのエフェクトを止める
	public void StopEffect(int id)
	{
		if (!Singleton<EffectManager>.IsValid()) return;

		// Removes only the first tracked effect with this id; any others with the same id keep
		// playing.
		int index = playingEffects.FindIndex((EffectController e) => { return e.Id == id;});

		// 見つからなかった
		if (index < 0) return;

		EffectController e2 = playingEffects[index];
		playingEffects.RemoveAt(index);
		if (e2 != null)
		{
			Singleton<EffectManager>.I.Destroy(e2, true);
		}
	}

	public void StopEffect(EffectController ef)
	{
		// The controller leaves the list even when the manager is gone, but it is destroyed only
		// while the manager is valid.
		playingEffects.Remove(ef);
		if (!Singleton<EffectManager>.IsValid()) return;
		Singleton<EffectManager>.I.Destroy(ef, true);
	}

	public void StopEffectAll()
	{
		if (Singleton<EffectManager>.IsValid())
		{
			foreach(EffectController e in playingEffects)
			{
				Singleton<EffectManager>.I.Destroy(e, true);
			}
		}
		// The list is cleared even when the manager is gone.
		playingEffects.Clear();
	}

	public bool	IsPlayEffect(EffectManager.Effect effect)
	{
		return IsPlayEffect((int)effect);
	}
	public bool IsPlayEffect(int id)
	{
		if (!Singleton<EffectManager>.IsValid()) return false;

		EffectController e = playingEffects.Find((EffectController e2) => { return e2.Id == id;});
		// False when no tracked effect has the id.
		if (e)
		{
			return true;
		}
		return false;
	}

	
	virtual public	float	GetOperableRushSpeed()
	{
		return BeforeSetSpeed;
	}

	virtual public float GetWalkSpeed()
	{
		return WalkSpeed;
	}

	virtual public float GetRunSpeed()
	{
		return RunSpeed;
	}

	virtual public float GetDashSpeed()
	{
		return DashSpeed;
	}
	
	//* アクション中に回頭したいかどうか
	public void SetLookTargetForAction(bool isLook)
	{
		// This has an effect only while the current state is a CharacterStateAction; in any other
		// state it does nothing.
		if (StateContext != null)
		{
			IState state = StateContext.CurrentState;
			if (state != null)
			{
				CharacterStateAction action = state as CharacterStateAction;
				if (action != null)
				{
					action.isLookTarget = isLook;
				}
			}
		}
	}

	public void SetReverceTargetRotateForAction(bool isReverce)
	{
		if (StateContext == null) return;
		if (StateContext.CurrentState == null) return;
		CharacterStateAction action = StateContext.CurrentState as CharacterStateAction;
		if (action == null) return;
		action.isTargetReverceRotate = isReverce;
	}

	public void SetLookTargetForActionSemiAuto(bool isLook)
	{
		// The manual-direction flag is set before the look setting is applied.
		m_IsManualDirection = true;
		SetLookTargetForAction(isLook);
	}
	
	//* ターゲットセンサーのエリアを一時的に拡大
	public void SetSensorUp(float expandRange)
	{
		// The range is stored and the sensor area is rebuilt. ResetSensorUp only zeroes the value
		// and does not rebuild.
		sensorUpValueForAction = expandRange;

		SetupSensorArea();
	}

	public void ResetSensorUp()
	{
		sensorUpValueForAction = 0.0f;
	}

	//* 現在アーティファクト発動予定スキルIDを取得する
	public virtual int GetNormalAttackSkillId(int index)
	{
		return 0;
	}

	public virtual int GetRollingSkillId()
	{
		return 0;
	}

	public override void SetupDefaultShader()
	{
		base.SetupDefaultShader();
		// Reading renderer.material gives each renderer its own material instance, so these
		// settings affect only this character.
		foreach (Renderer renderer in toonRenderers)
		{
			if (renderer == null) continue;
			renderer.material.shader = GetDefaultShader(renderer.material);

			// for IgnoreProject
			InitToonMaterial(renderer.material);
		}
		isUpdateOutline = true;

	}

	protected void InitToonMaterial(Material mat)
	{
		mat.SetColor("_OutlineColor", defaultOutlineColor);
		mat.SetInt("_OutlineZTest", GetOutlineZTestSetting());
	}

	int GetOutlineZTestSetting()
	{
		// ZTest is Less while a mountable float ring or boat exists, and NotEqual otherwise.
		if (Singleton<InGameManager>.IsValid())
		{
			if (Singleton<InGameManager>.I.existMountableFloatRing || Singleton<InGameManager>.I.existMountableBoat)
			{
				return (int)UnityEngine.Rendering.CompareFunction.Less;
			}
		}

		return (int)UnityEngine.Rendering.CompareFunction.NotEqual;
	}

	public override void ResetColor()
	{
		foreach (Renderer renderer in toonRenderers)
		{
			if (renderer == null) continue;
			if (renderer.material == null)
			{
				continue;
			}
			// Black add and white multiply are the neutral colors, so any tint is removed.
			renderer.material.SetColor("_AddColor", Color.black);
			renderer.material.SetColor("_MulColor", Color.white);
			renderer.material.shader = GetDefaultShader(renderer.material);
			renderer.material.SetColor("_OutlineColor", defaultOutlineColor);
		}
	}

	virtual public Shader	GetDefaultShader()
	{
		// Returns null when CharacterManager is not valid.
		if (!Singleton<CharacterManager>.IsValid()) return null;
		return Singleton<CharacterManager>.I.outlineShader;
	}

	Shader	GetDefaultShader(Material material)
	{
		// アウトラインシェーダのチェック ( プレイモードによるシェーダ差し替え時に差し替えミスが発生する為色々チェックを入れています )

		// マテリアルで使われているシェーダ
		Shader materialShader = material.shader;
		string materialShaderName = materialShader.name;

		// それぞれに設定されている必要なアウトラインシェーダ
		Shader requiredShader = GetDefaultShader();

		// 必要なシェーダが標準のアウトラインシェーダと異なる場合はそれを返す
		if( (requiredShader != Singleton<CharacterManager>.I.outlineShader) &&
			!material.name.Contains( "ignore" ) )
		{
			return requiredShader;
		}

		// ゲーム開始時にShaderがなく "Diffuse" の場合に差し替える
		if( materialShaderName == "Diffuse" )
		{
			return requiredShader;
		}

		bool isNotDefaultShader = ( ( material.HasProperty( "_OutlineZTest" ) == false ) &&
									( materialShaderName.Contains( "Z-Test" ) == false ) &&
									( materialShader.name.Contains( "SilhouettedToonShareHouseArea" ) == false )
									);
		isNotDefaultShader |= ( ( material.HasProperty("_StencilID") == false ) );

		// 必要なシェーダが正しく設定されていない場合はシェーダ名から取得し直す
		if( isNotDefaultShader )
		{
			Shader findShader = Shader.Find( materialShaderName );
			if( findShader != null )
			{
				return findShader;
			}

			// シェーダ名からShader.Findで取得できなかった場合はマテリアルのものをそのまま返す(FallBack対策)
			return materialShader;
		}

		return materialShader;
	}

	// シルエット表現
	public void SetupUnlitShader()
	{
		// Every non-null renderer gets the same unlit shader.
		Shader shader = Shader.Find("Mobile/Unlit Mul Color");

		foreach (Renderer renderer in toonRenderers)
		{
			if (renderer == null) continue;
			renderer.material.shader = shader;
		}
	}

	virtual public void SetVisible(bool isVisible)
	{
		foreach(Renderer renderer in toonRenderers)
		{
			if (renderer == null) continue;
			renderer.enabled = isVisible;
		}
	}
	public override void SetupTargetShader()
	{
		base.SetupTargetShader();
		foreach (Renderer renderer in toonRenderers)
		{
			if (renderer == null) continue;
			// The outline turns red to mark the character as the target.
			renderer.material.SetColor("_OutlineColor", Color.red);
		}
	}

	public override void SetupManualTargetShader()
	{
		base.SetupTargetShader();
		foreach (Renderer renderer in toonRenderers)
		{
			if (renderer == null) continue;
			renderer.material.SetColor("_OutlineColor", Color.red);
		}
	}
}
