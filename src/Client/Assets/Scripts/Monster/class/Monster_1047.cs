/*
 * Runs a monster that switches between a shinobi mode and a katana mode, each shown by its own
 * weapon node. It can also exist as a shadow copy of another instance, inheriting the parent's
 * mode. The current mode and a pursue flag are mirrored into AI parameters; these are fetched in
 * Start and retried in Update until the AI runtime controller exists. Mode changes, pursue
 * triggers and target changes run only on the original or standalone instance. In synchronized
 * co-op, other instances report qualifying hits to the host, whose HandleCoopEvent sets the pursue
 * flag. CreateBreath starts and stops a repeating area-damage coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Assertions;

/// <summary>
/// MonsterID. 1047
/// 忍びと刀の2モードを切り替えるモンスター
/// </summary>
public class Monster_1047 : MiddleMonster
{
	private enum AIType
	{
		Main,   // メイン
		Shadow, // 残影
	}

	private enum ModeType
	{
		Mode_Shinobi,
		Mode_Katana,
		Max,
	}

	private enum ab
	{
		ModeChange,
		TatamiGaeshi = 3,
	}

	private enum SummonType
	{
		Shadow,		//	影
		Low1,		//	配下
		Low2,		//	配下
	}

	/// <summary>
	/// Indexed by mode: mode 0 (shinobi) shows weapon2, and mode 1 (katana) shows weapon1.
	/// </summary>
	private string[] weaponNames = new string[]
	{
		"weapon2",	// 忍び武器
		"weapon1",	// 刀
	};

	//---------------------------------------------------------------------
	#region // AI用パラメータ取得

	private AIRuntimeController aiRuntimeController;
	private Monster parentMonster;
	int modeTyep;
	private AISystem.IntParameter modeTypeParamater;
	private AISystem.BoolParameter pursueParamater;

	#endregion

	//---------------------------------------------------------------------
	#region // Property
	private bool IsShadowMonster
	{
		// An instance counts as a shadow copy once SetParentMonster has given it a Monster_1047
		// parent.
		get { return parentMonster != null; }
	}

	protected override void Start()
	{
		base.Start();
		var controller = this.controller as EnemyAIController;
		if (null != controller)
		{
			aiRuntimeController = controller.aiRuntimeController;
			if (null != aiRuntimeController)
			{
				modeTypeParamater = aiRuntimeController.controller.GetParameter<AISystem.IntParameter>("modeType");
				if (null != modeTypeParamater)
				{
					modeTypeParamater.Value = GetCurrentMode();
				}

				pursueParamater = aiRuntimeController.controller.GetParameter<AISystem.BoolParameter>("pursueFlag");
				if (null != pursueParamater)
				{
					pursueParamater.Value = false;
				}
			}
		}

		// Only the main monster takes its starting mode from the stage enemy data; a shadow has
		// already copied its parent's mode, provided SetParentMonster ran before Start. Values
		// other than 0 and 1 leave the mode unchanged.
		if (!IsShadowMonster)
		{
			int param2 = stageEnemyData.data.val2;
			this.OnModeChange(param2);
		}
		this.ShowDefaultWeapon();
	}

	protected override void Update()
	{
		base.Update();

		// AIコントローラーが取得できるまで探す
		if (null == aiRuntimeController)
		{
			var controller = this.controller as EnemyAIController;
			if (null != controller)
			{
				aiRuntimeController = controller.aiRuntimeController;
				if (null != aiRuntimeController)
				{
					modeTypeParamater = aiRuntimeController.controller.GetParameter<AISystem.IntParameter>("modeType");
					if (null != modeTypeParamater)
					{
						modeTypeParamater.Value = GetCurrentMode();
					}

					pursueParamater = aiRuntimeController.controller.GetParameter<AISystem.BoolParameter>("pursueFlag");
					if (null != pursueParamater)
					{
						pursueParamater.Value = false;
					}
					// Unlike Start, a late fetch also resets targeting to the max-hate default.
					SetDefaultTarget();
				}
			}
		}
	}

	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);
		this.ShowDefaultWeapon();
		SetHitMode(true);
	}

	public override void Death()
	{
		this.PopEnemyParamDeath(0);
		base.Death();
	}

	public override void PlayMotionRun()
	{
		base.PlayMotionWalk();
	}

	#endregion




	// コピー用
	public override bool SetParentMonster(Monster parent, Transform parentTransform)
	{
		bool ret = base.SetParentMonster(parent, parentTransform);

		var parentMonster = parent as Monster_1047;
		if (parentMonster != null)
		{
			// Only a Monster_1047 parent is recorded and its mode copied; in that case true is
			// returned whatever the base reported.
			this.parentMonster = parent;
			this.OnModeChange(parentMonster.GetCurrentMode());
			ret = true;
		}

		return ret;
	}

	//---------------------------------------------------------------------
	#region // モード変更
	/// <summary>
	/// モードリクエスト変更
	/// </summary>
	/// <param name="id"></param>
	protected void ModeChange(int id)
	{
		if (IsOriginal || IsStandalone)
		{
			if (!IsShadowMonster)
			{
				PopEnemyParam popEnemyParam = GetPopEnemyParam(0);
				if (popEnemyParam != null)
				{
					List<Character> popEnemyAry = popEnemyParam.GetPopEnemy();
					for (int i = 0; i < popEnemyAry.Count; i++)
					{
						Monster m = popEnemyAry[i] as Monster;
						if (m != null && !m.IsDead())
						{
							// Living monsters in pop-enemy group 0 are sent the
							// OnCompleteModeChange message; dead and non-monster entries are
							// skipped.
							m.OnMessageTrriger("OnCompleteModeChange");
						}
					}
				}
			}
			MonsterStateModeChange modeChangeState = new MonsterStateModeChange(this);
			// Always toggles: mode 0 goes to 1 and any other value goes to 0; the id argument only
			// selects the skill.
			Monster_1047.ModeType mode = (Monster_1047.ModeType)((this.GetCurrentMode() == 0)?1:0);
			modeChangeState.Setup((int)mode, base.GetEnemySkillId(id), 0f);
			StateContext.SetState(modeChangeState);
		}
	}

	public override void OnModeChange(int id)
	{
		// Out-of-range IDs are ignored, but the weapon display is refreshed either way.
		if(0 <= id && id < 2) {
			modeTyep = id;
			if(modeTypeParamater != null)
			{
				modeTypeParamater.Value = modeTyep;
			}
		}
		this.ShowDefaultWeapon();
	}

	public override int GetCurrentMode()
	{
		return this.modeTyep;
	}
	#endregion

	public override void OnHitAttack(StageObject other, DamageData damage)
	{
		var chara = other as Character;
		if (chara != null && !chara.IsDead() &&
			damage.SkillId == base.GetEnemySkillId(3) && !damage.IsJustGurd && !damage.IsParry)
		{
			if(IsOriginal || IsStandalone)
			{
				if(pursueParamater != null)
				{
					pursueParamater.Value = true;
				}
			}
			else if(CoopManager.IsSynchronize)
			{
				Coop_Model_Hit ms = new Coop_Model_Hit();
				ms.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
				Singleton<CoopManager>.I.SendInGameEventPacketToHost<Coop_Model_Hit>(ms);
			}
		}
	}

	public override void DamageDataParamCallBack(DamageDataParam param, DamageData damageData)
	{
		// 被弾時は攻撃者をターゲットにする
		if(GetBlockType() == Refer.BlockType.Fat && damageData != null)
		{
			var chara = damageData.Attacker as Character;
			SetOwnerTarget(chara);
		}

		base.DamageDataParamCallBack(param, damageData);
	}

	#region // ターゲット設定関係
	protected void FindNearEnemy()
	{
		this.LostTarget();
		this.controller.targetMode = ControllerBase.TargetMode.NearEnemy;
		this.controller.Thinking();
	}

	protected void SetDefaultTarget()
	{
		this.LostTarget();
		this.controller.targetMode = ControllerBase.TargetMode.MaxHate;
		this.controller.Thinking();
	}

	protected void SetOwnerTarget(Character target)
	{
		if (target != null)
		{
			if (IsOriginal || IsStandalone)
			{
				this.LostTarget();
				this.controller.targetMode = ControllerBase.TargetMode.OwnerHandling;
				ownerHandlingTargetObject = target;
				// Switches to OwnerHandling mode with the attacker as the handled target, then
				// re-thinks immediately.
				this.controller.Thinking();
			}
		}
	}
	#endregion

	#region // スキル関係
	protected void CreateBreath(object[] args)
	{
		// The args layout is [0] start flag, [1] to [3] the floats for CreateAngleArea, [4] hit
		// data index, [5] tick interval and [6] color as a Vector3. Stopping reads only [0] and
		// [3], and [3] also feeds the erase call.
		bool isStart = (bool)args[0];
		if (isStart)
		{
			Vector3 color = (Vector3)args[6];
			effectArea = this.CreateAngleArea((float)args[1], (float)args[2], (float)args[3], new Color(color.x, color.y, color.z, 1.0f));
			StartCoroutine(this.BreathDamage((int)args[4], (float)args[5]));
		}
		else
		{
			if (effectArea != null)
			{
				this.EraseAngleArea(this.effectArea, (float)args[3]);
				this.effectArea = null;
			}
		}
	}

	private IEnumerator BreathDamage(int attackID, float spaceTime)
	{
		// Hits land once per interval. With spaceTime 1, the first lands at 0.5 s; after a further
		// 0.5 s wait, a new coroutine waits 0.5 s again, so the next lands at 1.5 s. Clearing
		// effectArea through CreateBreath(false) ends the chain at its next check.
		yield return new WaitForSeconds(spaceTime * 0.5f);
		if (this.effectArea != null)
		{
			List<Character> charas = this.effectArea.GetCharactersInside(this.effectArea.FilterOwner);
			List<StageObject> objs = this.effectArea.GetStageObjectsInside(this.effectArea.FilterOtherTeamId);
			AttackCollision ac = effectArea.gameObject.AddComponent<AttackCollision>();
			ac.SetupAttacker(this);
			ac.attack.IsFlying = true;
			ac.SetCollisionData(1f, this.AttackValue, this.Hit);
			if (this.currentAttack != null)
			{
				// Without a current attack, the collision keeps the Hit value set just above.
				ac.hit = this.currentAttack.hitDatas[attackID];
			}
			foreach (Character chara in charas)
			{
				chara.BeHurt(chara.gameObject, ac);
			}
			foreach (StageObject obj in objs)
			{
				DamageData damageData = ac.CreateDamageData(obj.defence, false);
				obj.Damage(damageData);
			}
			yield return new WaitForSeconds(spaceTime * 0.5f);
			StartCoroutine(this.BreathDamage(attackID, spaceTime));
		}
	}
	#endregion

	protected void ShowDefaultWeapon()
	{
		for (int i = 0; i < (int)ModeType.Max; ++i)
		{
			this.SetNodeActive(weaponNames[i], GetCurrentMode() == i);
		}
	}

	public override bool HandleCoopEvent(Coop_Model_Base model)
	{
		switch (model.packet_type)
		{
			case PACKET_TYPE.HIT:
				if (pursueParamater != null)
				{
					// The host side of the hit report sent from OnHitAttack.
					pursueParamater.Value = true;
				}
				break;

			default:
				return base.HandleCoopEvent(model);
		}

		return true;
	}

}
