/*
 * Controls one summoned helper monster. Setup must run first: it binds the monster, hooks its warp
 * callback and reads effect ids from the quest's summon-monster skill. Summon and ReturnMonster,
 * or the ChangeSummonMonsterEnable toggle, switch the monster on or off with effects and sound.
 * Update returns it on its own once it dies and resets the summon button.
 */
using AISystem;
using UnityEngine;

[System.Serializable]
public class HelperMonsterController
{
	private HelperMonster m_summonedMonster;
	private bool m_isMonsterActived = false;

	public HelperMonster SummonMonster { get { return m_summonedMonster; } }
	public bool IsMonsterActive { get { return m_isMonsterActived; } }

	private int m_startEffectId;
	private int m_endEffectId;
	private int m_monsterEffectId;
	private EffectController m_monsterEffect;
	public static readonly string ADVENTURE_SKILL_FONT_COLOR_MAIN = "1cfcff";
	public static readonly string ADVENTURE_SKILL_FONT_COLOR_EFFECT = "133541";

	public static readonly string SE_NAME_MONSTER_IN = "dl_helpermonster_in";
	public static readonly string SE_NAME_MONSTER_OUT = "dl_helpermonster_out";
	
	public void Setup(Monster summonedMonster, HelperMonsterInfo info)
	{
		m_summonedMonster = summonedMonster as HelperMonster;
		m_summonedMonster.OnWarpAction = OnWarpMonster;

		// Non-summon skills are skipped; a missing skill or attack row ends the search, and a
		// later summon skill overwrites ids taken from an earlier one.
		foreach (var adventureSkill in Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.adventureSkills)
		{
			if (adventureSkill.adType != (int)Refer.AdventureSkill.SummonMonster)
				continue;

			// スキルIDをもとにエフェクトを取得
			ActionSkillTable.Data skillData;
			if(ActionSkillTable.Datas.TryGetValue(adventureSkill.adSkillId, out skillData) == false)
				break;

			AttackTable.Data attackData;
			if (AttackTable.Datas.TryGetValue(skillData.attackIds[0], out attackData) == false)
				break;

			// エフェクトのサイズを決める
			int index = (int)info.param.effectSize;

			// effectSize picks the hitDatas row; num0, num1 and num2 give the appear, return and
			// attached effect ids, and all stay 0 if no skill matched.
			m_startEffectId = attackData.hitDatas[index].num0;
			m_endEffectId = attackData.hitDatas[index].num1;
			m_monsterEffectId = attackData.hitDatas[index].num2;
		}
	}

	public void Update()
	{
		if (m_isMonsterActived && m_summonedMonster != null)
		{
			// While active, the monster is returned as soon as it is dead or its Hp reaches 0; the
			// button reset runs only when an InGameManager exists.
			if ( m_summonedMonster.IsDead() || m_summonedMonster.Hp <= 0 )
			{
				ReturnMonster();
				// 装飾をもとに戻す
				if (Singleton<InGameManager>.IsValid())
				{
					Singleton<InGameManager>.I.InGameUI.ResetAdventureButton(Refer.AdventureSkill.SummonMonster, true);
				}
			}
		}
	}

	public void ChangeSummonMonsterEnable()
	{
		if (m_isMonsterActived)
		{
			ReturnMonster();
		}
		else
		{
			Summon();
		}
	}

	public void Summon(Character owner = null)
	{
		AppearMonster(owner);
	}

	/// <summary>
	/// 召喚モンスターのActive状態を設定します
	/// </summary>
	/// <param name="enable"></param>
	private void SetMonsterActive(bool enable)
	{
		// Thinking is stopped or resumed, and the controller reset, before the GameObject changes
		// activity.
		var enemyController = m_summonedMonster.controller as EnemyAIController;
		if (enemyController != null)
		{
			enemyController.isStopThinking = !enable;
			enemyController.SetDefault();
		}
		m_summonedMonster.gameObject.SetActive(enable);

		// エフェクト生成
		if (enable && m_monsterEffectId > 0)
		{
			// The attached effect is made only for a positive id and follows the monster's target
			// cursor; disabling destroys it.
			m_summonedMonster.ActiveEffect = CreateEffect(m_monsterEffectId);
			if (m_summonedMonster.ActiveEffect != null)
				m_summonedMonster.ActiveEffect.Parent = m_summonedMonster.GetTargetCursorTransform();
		}
		else
			m_summonedMonster.DestroyActiveEffect();

		m_isMonsterActived = enable;
	}

	private void AppearMonster(Character owner)
	{
		Character chara = owner;

		// Without an explicit owner, falls back to the local player's character; does nothing if
		// there is no owner or no bound monster.
		if (chara == null && Singleton<CharacterManager>.IsValid())
			chara = Singleton<CharacterManager>.I.myChara;

		if (chara == null || m_summonedMonster == null)
			return;

		m_summonedMonster.OnAppear(chara);

		// モンスターを有効化
		SetMonsterActive(true);

		// 演出
		CreateEffect(m_startEffectId);

		// SE
		Singleton<SoundManager>.I.PlaySplitSE(SE_NAME_MONSTER_IN);
	}

	public void ReturnMonster()
	{
		if (m_summonedMonster == null)
			return;

		// 演出
		CreateEffect(m_endEffectId);

		// SE
		Singleton<SoundManager>.I.PlaySplitSE(SE_NAME_MONSTER_OUT);

		// The return effect and sound are created on the monster's transform before OnReturn and
		// deactivation.
		m_summonedMonster.OnReturn();

		// モンスターを無効化
		SetMonsterActive(false);
	}

	public void OnChangeCurrentOperatedPlayer(Character currentPlayer)
	{
		m_summonedMonster.UpdateSummonOwner(currentPlayer);
	}

	/// <summary>
	/// 召喚モンスターの位置を再設定します
	/// </summary>
	public void ResetHelperMonsterPosition()
	{
		if (m_summonedMonster == null || m_summonedMonster.SummonsOwner == null)
			return;

		m_summonedMonster.SetSummonPosition();
	}

	/// <summary>
	/// 召喚モンスターをリセットします
	/// </summary>
	public void ResetHelperMonster()
	{
		ResetHelperMonsterPosition();

		// The position is reset even for an inactive monster; idling and clearing statuses apply
		// only to a live, active one.
		if (m_isMonsterActived == false || m_summonedMonster.IsDead() || m_summonedMonster.Hp <= 0)
			return;

		m_summonedMonster.Idle();
		m_summonedMonster.RemoveStatusAll();
	}

	private void OnWarpMonster()
	{
		CreateEffect(m_startEffectId);
	}

	private EffectController CreateEffect(int effectId)
	{
		var effect = Singleton<EffectManager>.I.Create(effectId, m_summonedMonster.myTransform);

		// レポジトリ側のエフェクトから倍率を取得する必要がない場合、
		// scaleの掛け合わせが行われないようにする
		if (effect != null)
		{
			effect.LocalScale = Vector3.one;
			effect.isDependScale = false;
			effect.isDependRotation = false;
		}
		return effect;
	}

	public void ForceStopWarp()
	{
		if (m_summonedMonster != null)
		{
			m_summonedMonster.ForceEndWarp();
		}
	}
}
