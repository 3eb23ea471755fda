/*
 * Runs a boss with a short-range and a long-range fight style, kept in the KEY_FIGHT_STYLE
 * parameter. The style picks its idle, walk and damage motions and the defence data key. Start
 * puts odd-cluster spawns into long-range style with the attack field flag on, and finds the hit
 * data for the inside-field attack. Damage from players is matched against registered
 * special-damage conditions, each counting qualifying hits until it fires its message. Angry
 * forces attack mode and spawns a provocation effect, and random drop bullets land at random
 * offsets.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//
// ボス：大鎌お兄さん
//
public class Monster_2108 : BossMonster 
{
	private const string KEY_FIGHT_STYLE = "key_fight_style";
	private const string KEY_ATK_FIELD_ON = "key_atk_field_on";

	/// <summary>
	/// Enemy skill number used both to find the inside-field hit data and as the skill id of that
	/// attack.
	/// </summary>
	private const int LONG_STYLE_CHANGE_NO = 5;

	private enum Style
	{
		ShortRange = 0,
		LongRange = 1,
	}

	private enum FigtingMotionId
	{
		ShortIdle = 0x0A,
		ShortWalk = 0x0B,
		ShortDamage = 0x0C,

		LongIdle = 0x14,
		LongWalk = 0x15,
		LongDamage = 0x16,		
	}

	private AttackTable.HitData hitData = null;

	EffectController startAngryEffect = null;

	/// <summary>
	/// One hit-count condition built from event arguments. A weaponType of 0 accepts any weapon,
	/// advancedLv is the minimum level, and message fires after needNum matching hits, which are
	/// counted in damageNum.
	/// </summary>
	private class SpecialDamageParam
	{
		public int weaponType;
		public int specialAttackType; // Refer.SpecialActionType
		public int advancedLv;
		public int needNum;
		public int damageNum;
		public int id;
		public string message = string.Empty;
	}
	List<SpecialDamageParam> specialDamageList = new List<SpecialDamageParam>();

	//===========================================================================================================
	//===========================================================================================================
	// パラメータからイベント実行アクションオブジェクト生成リスト作成
	private string[] execActionObjectName = 
	{
		"Angry",
		"RemoveStatus",
		"ClearSpecialDamageParam",
	};
	public override string[] ForceExecActionObjectName()
	{
		return execActionObjectName;
	}

	//---
	
	protected override void Start()
	{
		base.Start();

		// Odd cluster ids start in long-range style with the field flag on. Cluster 3 gives true;
		// cluster 4 gives false and leaves the style parameter unset.
		bool bAtkField = (stageEnemyData.data.clusterId % 2 != 0);
		if (bAtkField)
		{
			this.SetParameter(KEY_FIGHT_STYLE, (int)Style.LongRange);
		}
		this.SetParameter(KEY_ATK_FIELD_ON, bAtkField);

		var attackData = GetEnemyAttackDataWithEnemySkillNo(LONG_STYLE_CHANGE_NO);
		if (attackData != null)
		{
			// Keeps the hit entry whose effect is 118, or null when there is none; with null,
			// SetAttackInsideField does nothing.
			this.hitData = attackData.hitDatas.Find(o => o.effect == 118);
		}
		
		
		// Called with 0 and 1 as first arguments, which are the two Style values GetDefence later
		// uses as the current key.
		SetupDefenceDataParam(0, 1);
		SetupDefenceDataParam(1, 2);
	}

	protected override void SetupShadow()
	{
		// Shadow bones are searched only when the list is still empty, so a repeated setup does
		// not search again.
		if (shadows.Count == 0)
		{
			string[] bindBoneNames = new string[]
			{
				"L_leg", "R_leg", "L_knee", "R_knee", "L_foot", "R_foot",
			};
			SearchShadows(bindBoneNames, this.myTransform, ref shadows);
		}
		base.SetupShadow(0.85f, false, false);
	}

//---

	public override void PlayMotionIdle()
	{
		// The style chooses between the short and long motion ids; run below reuses walk.
		int id = IsShortRangeStyle() ? (int)FigtingMotionId.ShortIdle : (int)FigtingMotionId.LongIdle;
		this.currentAnimationName = GetMotionName(id);
		Motion.CrossFade(animation, this.currentAnimationName);
	}
	
	public override void PlayMotionWalk()
	{
		int id = IsShortRangeStyle() ? (int)FigtingMotionId.ShortWalk : (int)FigtingMotionId.LongWalk;
		this.currentAnimationName = GetMotionName(id);
		Motion.CrossFade(animation, this.currentAnimationName);
	}

	public override void PlayMotionRun()
	{
		this.PlayMotionWalk();
	}


	public override void PlayMotionDamage()
	{
		int id = IsShortRangeStyle() ? (int)FigtingMotionId.ShortDamage : (int)FigtingMotionId.LongDamage;
		this.currentAnimationName = GetMotionName(id);
		Motion.CrossFade(animation, this.currentAnimationName);
	}

	//---
	
	bool IsShortRangeStyle()
	{
		int style = this.GetParameter<int>(KEY_FIGHT_STYLE);
		return style == (int)Style.ShortRange;
	}

	public override int Damage(DamageData damage)
	{
		// Base damage is applied first and its result is returned unchanged. The special-hit count
		// runs on every call, whatever that result is.
		int v = base.Damage(damage);
	
		CheckSpecailActionDamage(damage);
		return v;
	}

	public override void Death()
	{
		// Clears the inside-field status before the base death.
		this.RemoveStatus(Refer.Status.AttackInsideField);
		base.Death();
	}

	//----

	void CheckSpecailActionDamage(DamageData damage)
	{
		// Only player attacks count. Conditions are kept when their weapon type is 0 or equals the
		// player's weapon, and the player's advanced job level is at least the required level.
		if (specialDamageList.Count <= 0)
		{
			return;
		}
		Player player = damage.Attacker as Player;
		if (player == null)
		{
			return;
		}
		int advancedLv = player.unit.Card.advancedJobInfo.level;
		int weaponType = (int)player.unit.Weapon.WeaponType;
		List<SpecialDamageParam> list = specialDamageList.FindAll(o => {
			if (o.weaponType != 0)
			{
				if (o.weaponType != weaponType)
				{
					return false;
				}
			}
			if (advancedLv < o.advancedLv)
			{
				return false;
			}
			return true;
		});

		// 指定されたタイプ
		for (int i = 0; i < list.Count; i++)
		{
			var sdp = list[i];
			Refer.SpecialActionType specialType = (Refer.SpecialActionType)sdp.specialAttackType;
			// 指定された攻撃
			if (!InGameUtility.IsSpecialActionTypeSkillId(damage.SkillId, specialType))
			{
				continue;
			}
			// Each hit whose skill matches the condition's special action type adds one. On
			// reaching needNum the message fires and the count restarts, so needNum 3 fires on the
			// third matching hit. The break stops at the first condition that fires, so later
			// conditions are not counted for that hit.
			sdp.damageNum++;
			if (sdp.damageNum >= sdp.needNum)
			{
				OnMessageTrriger(sdp.message);
				sdp.damageNum = 0;
				break;
			}
		}
	}

	/// <summary>
	/// Argument layout: 0 message, 1 weapon type, 2 special action type, 3 minimum advanced level,
	/// 4 required hit count, 5 id. A condition whose id is already registered is ignored and keeps
	/// its count.
	/// </summary>
	void CreateSpecialDamageParam(object[] args)
	{
		int id = (int)args[5];
		if (specialDamageList.FindIndex(o => o.id == id) != -1)
		{
			return;
		}
		SpecialDamageParam sdp = new SpecialDamageParam();
		sdp.message = (string)args[0];
		sdp.weaponType = (int)args[1];
		sdp.specialAttackType = (int)args[2];
		sdp.advancedLv = (int)args[3];
		sdp.needNum = (int)args[4];
		sdp.id = id;
		specialDamageList.Add(sdp);
	}

	void ClearSpecialDamageParam()
	{
		specialDamageList.Clear();
	}

	//---

	protected override StageObject.Defence GetDefence()
	{
		// The current fight style value selects the defence data before the base lookup runs.
		defenceDataParamCurrentKey = this.GetParameter<int>(KEY_FIGHT_STYLE);
		return base.GetDefence();
	}

	void SetAttackInsideField()
	{
		// Builds a box attack from the cached hit data, gives it this monster's skill id for
		// LONG_STYLE_CHANGE_NO, and applies it to itself through BeHurt. Skipped when dead or
		// without hit data.
		if (this.hitData != null && !IsDead())
		{
			AttackCollision ac = AttackCollision.CreateAttackBoxCollision(this, this.gameObject, this.hitData, Vector3.zero, Vector3.zero, string.Empty, 1.0f);
			ac.skillId = this.GetEnemySkillId(LONG_STYLE_CHANGE_NO);
	
			BeHurt(this.gameObject, ac);
		}
	}

	void RemoveAttackInsideField()
	{
		StatusEnd(Refer.Status.AttackInsideField);
	}

	void RemoveStatus(int status)
	{
		// Converts the int argument to Refer.Status for the typed overload.
		this.RemoveStatus((Refer.Status)status);
	}

	// 怒り時は攻撃モードを強制する
	protected override void Angry(float time)
	{
		base.Angry(time);
		this.IsForceAttackMode = true;
	}
	public override int AngryEffectId { get { return 8531; } }
	protected override void OnStartAngry()
	{
		base.OnStartAngry();
		//挑発エフェクト生成
		this.startAngryEffect = Singleton<EffectManager>.I.Create(EffectManager.Effect.Provocation, this.AngryEffectParent);
		// The provocation effect is attached to AngryEffectParent only when EffectManager created
		// one.
		if (this.startAngryEffect != null)
		{
			this.startAngryEffect.Parent = AngryEffectParent;
		}
	}

	protected override void MonsterRandomDropBulletOrdering(object[] args)
	{
		// Arguments are cast in order: bullet id, speed, cycle, term, stock count, random angle,
		// bullet type and random position range.
		int bulletId = (int)args[0];
		float bulletSpeed = (float)args[1];
		int bulletCycle = (int)args[2];
		float bulletTerm = (float)args[3];
		int stockNum = (int)args[4];
		float randomAngle = (float)args[5];
		int bulletType = (int)args[6];
		int randomPosition = (int)args[7];

		// プレイヤー
		BulletController bc = this.MonsterDropBullet(this.TargetObject, bulletId, bulletSpeed, bulletCycle, bulletTerm, stockNum, randomAngle, bulletType, true, 0.0f, 0.0f, false);
		if (bc != null) {
			// 落ちてくる位置をランダムにズラせ
			int x = UnityEngine.Random.Range(-randomPosition, randomPosition);
			int z = UnityEngine.Random.Range(-randomPosition, randomPosition);

			Vector3 bulletPos = bc.gameObject.transform.position;
			bulletPos.x = bulletPos.x + x;
			bulletPos.z = bulletPos.z + z;

			bc.gameObject.transform.position = bulletPos;
		}
	}
}
