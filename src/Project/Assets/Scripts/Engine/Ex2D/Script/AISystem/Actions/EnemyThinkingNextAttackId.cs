/*
 * Picks the next attack for a player-type character driven by this AI and writes the chosen skill
 * id into an integer parameter named on the action. OnEnter checks which of the card's two action
 * skills can be used at all, has a nested scorer rate each one, then rolls a random check on the
 * candidates in order of score. The first skill that passes is written out; if none pass, the id
 * of the first normal attack is written instead. The action always calls Finish before returning,
 * whether it writes a value or not.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using AISystem;

namespace AISystem.Actions
{
	/// <summary>
	/// EnemyのAIで呼ばれる関数です
	/// 使用するスキルを選択
	/// </summary>
	[Serializable]
	[Category("Character")]
	public class EnemyThinkingNextAttackId : BaseAction
	{
		/// <summary>
		/// Name of a second owner parameter that also receives the chosen skill id, but only when a
		/// skill wins and not on the normal-attack fallback.
		/// </summary>
		private const string PARAM_SKILL_ID = "SkillId";

		/// <summary>
		/// Name of the owner parameter that receives the result; if it is missing or not an
		/// IntParameter, the action finishes without writing anything.
		/// </summary>
		[StoreParameter(true, typeof(IntParameter))]
		public string outputIntParameter;
		/// <summary>
		/// Cached on the first OnEnter that finds it; if that lookup returns null the field stays
		/// null and is looked up again on the next entry.
		/// </summary>
		private IntParameter m_skillIdParam = null;

		public override void OnEnter()
		{
			var r = owner.GetParameter(outputIntParameter);
			if (r == null) {
				Finish();
				return;
			}
			// OutputParameterは、IntParameterです
			IntParameter param = r as IntParameter;
			if (param == null) {
				Finish();
				return;
			}
            
			// スキルIDをセットするパラメーターを持っていなかったら持ってくる
			if (m_skillIdParam == null) {
				m_skillIdParam = owner.GetParameter(PARAM_SKILL_ID) as IntParameter;
			}
            

			// 選択スキル判定の評価用クラスを生成する
			GameObject go = owner.gameObject;
			Character chara = go.GetComponent<Character>();
			if (chara == null) {
				Finish();
				return;
			}
            
			Player p = chara as Player;
			if (p == null) {
				Finish();
				return;
			}
            
			int skill_1_id = 0;
			int skill_2_id = 0;
			if (p.unit != null &&
			    p.unit.Card != null) {
				skill_1_id = p.unit.Card.asId1;
				skill_2_id = p.unit.Card.asId2;
			}
			// 純粋にスキルが発動できるかどうか
			List<ActionSkill> ass = new List<ActionSkill>();
			if (IsSkillEnable(p, skill_1_id)) {
				var a = new ActionSkill();
				a.id = skill_1_id;
				a.player = p;
				ass.Add(a);
			}
			if (IsSkillEnable(p, skill_2_id)) {
				var a = new ActionSkill();
				a.id = skill_2_id;
				a.player = p;
				ass.Add(a);
			}
            
			// With one candidate, its score alone decides the roll; for example, a score of 50
			// passes about half the time, and a failed roll falls through to the normal attack.
			if (ass.Count == 1) {
				ass[0].CalcScore();
                
				if (ass[0].IsNeedUse()) {
					SetupSkill(param, ActionSkillTable.Datas[ass[0].id].skillId);
					Finish();
					return;
				}
			} else {
				foreach (var a in ass) {
					a.CalcScore();
				}
				// Sorts by descending score, so the higher-scored skill gets the first roll and
				// the other skill is only tried if that roll fails.
				ass.Sort((a,b) => { return (b.score - a.score); });
				foreach (var a in ass) {
					if (a.IsNeedUse()) {
						SetupSkill(param, ActionSkillTable.Datas[a.id].skillId);
						Finish();
						return;
					}
				}
			}
            
			// 使えるスキルがなかったら通常攻撃の１発目を返す
			SetupNormalAttack(param, p.GetNormalAttackSkillId(0));
			Finish();
		}

		/// <summary>
		/// スキルが発動のみの条件で使用できるかどうか
		/// </summary>
		private bool IsSkillEnable(Player p, int asid)
		{
			// 設定されていない場合
			if (asid == 0) {
				// An id of 0 means the card slot has no skill set.
				return false;
			}
			// IDの存在チェック
			if (!ActionSkillTable.Datas.ContainsKey(asid)) {
				return false;
			}
			// スキル禁止状態かどうか
			if (p.IsSkillBanned()) {
				return false;
			}
			ActionSkillTable.Data data = ActionSkillTable.Datas[asid];
			// スキルに必要なSPがあるかどうか
			int own_sp = (int)p.Sp;
			int need_sp = InGameUtility.GetUseNeedSp(data, p);
			if (own_sp < need_sp) {
				return false;
			}
            
			return true;
		}

		void SetupSkill(IntParameter param, int skillId)
		{
			// The output parameter is written first; the cached SkillId parameter is optional and
			// skipped when it was not found.
			param.Value = skillId;
			if (m_skillIdParam != null) {
				m_skillIdParam.Value = skillId;
			}
		}
        
		void SetupNormalAttack(IntParameter param, int skillId)
		{
			param.Value = skillId;
		}

		/// <summary>
		/// Scores one candidate skill: CalcScore must run before IsNeedUse, because the roll
		/// compares against the score field.
		/// </summary>
		private class ActionSkill
		{
			public Player player;
			public int id;
			public int score;

			public void CalcScore()
			{
				ActionSkillTable.Data data = ActionSkillTable.Datas[id];
				// スキルのカテゴリによって、計算式をかえる
				switch (data.category) {
				case Refer.ActionSkillCategory.NearAttack:
					score = CalcDefault(data);
					break;
				case Refer.ActionSkillCategory.FarAttack:
					score = CalcDefault(data);
					break;
				case Refer.ActionSkillCategory.OperationAttack:
					score = CalcDefault(data);
					break;
				case Refer.ActionSkillCategory.Reinforcement:
					score = CalcReinforcement(data);
					break;
				case Refer.ActionSkillCategory.Heal:
					score = CalcHeal(data);
					break;
				default:
					break;
				}
			}

			private int CalcDefault(ActionSkillTable.Data asData)
			{
				int sp = (int)player.Sp;
				int need_sp = InGameUtility.GetUseNeedSp(asData, player);
				int max_sp = (int)player.MaxSp;
				// SP left after paying the cost, as a share of max SP; for example, 80 SP with a
				// cost of 20 and a max of 100 gives 0.6, which is above 0.5, and with HP under 30%
				// the score is 100.
				float sp_rate = (float)(sp - need_sp) / (float)max_sp;
				float hp_rate = (float)player.Hp / (float)player.MaxHp;
                
				int score = 0;
				if (sp_rate > 0.5f) {
					if (hp_rate < 0.3f) {
						score = 100;
					} else {
						score = 50;
					}
				} else {
					if (hp_rate < 0.3f) {
						score = 50;
					} else {
						score = 30;
					}
				}
				return score;
			}

			/// <summary>
			/// 攻撃系のスキルを評価する
			/// </summary>
			private int CalcAttack(ActionSkillTable.Data asData)
			{
				int score = CalcDefault(asData);
				// 対象との戦いがいに対しての補正
				if (player.TargetObject != null) {
					bool isIncrease = false;

					if (player.TargetObject is Monster) {
						Monster monster = player.TargetObject as Monster;
						
						if (monster != null) {
							bool isBoss = false;
							if (monster.stageEnemyData != null && monster.stageEnemyData.data != null) {
								isBoss = monster.stageEnemyData.data.IsBoss();
							}
							
							isIncrease |= isBoss;
							isIncrease |= player.TargetObject is BossMonster; 
							
							if (isIncrease) {
								score = Mathf.Min(100, (int)(score * 1.5f));
							} else if (player.TargetObject is LowMonster){
								score = (int)(score * 0.5f);
							}
						}
					}
				}
				return score;
			}

			/// <summary>
			/// 強化系のスキルを評価する
			/// </summary>
			private int CalcReinforcement(ActionSkillTable.Data asData)
			{
				// Any one of these active statuses on the player makes a buff skill score 0, so it
				// is never chosen while such a status is present.
				if (player.GetStatus(Refer.Status.AtkUp) != null
				    || player.GetStatus(Refer.Status.DefUp) != null
            	    || player.GetStatus(Refer.Status.HitUp) != null
				    || player.GetStatus(Refer.Status.ElementDamageUp) != null
            	    || player.GetStatus(Refer.Status.AttackDrain) != null
					|| player.GetStatus(Refer.Status.Smart) != null
					|| player.GetStatus(Refer.Status.SpeedUp) != null
					|| player.GetStatus(Refer.Status.DamageDown) != null
					|| player.GetStatus(Refer.Status.DamageReflection) != null
					|| player.GetStatus(Refer.Status.Invincible) != null
					|| player.GetStatus(Refer.Status.HealUp) != null
					|| player.GetStatus(Refer.Status.AtkUpTimes) != null
					|| player.GetStatus(Refer.Status.SkillSpDownTimes) != null
					|| player.GetStatus(Refer.Status.RaceKillerAdd) != null
					|| player.GetStatus(Refer.Status.SkillAtkUpTimes) != null
					|| player.GetStatus(Refer.Status.OrchestraBuff) != null
					|| player.GetStatus(Refer.Status.Resurrection) != null
					|| player.GetStatus(Refer.Status.StatusBarrier) != null
					|| player.GetStatus(Refer.Status.StatusDownBarrier) != null
					|| player.GetStatus(Refer.Status.Transform) != null
					|| player.GetStatus(Refer.Status.TransAmSystem) != null
					|| player.GetStatus(Refer.Status.ChangeNormalAttack) != null
					|| player.GetStatus(Refer.Status.ModeChange) != null
					|| player.GetStatus(Refer.Status.SuperParamUp) != null
					|| player.GetStatus(Refer.Status.CounterAttackBuff) != null
					|| player.GetStatus(Refer.Status.Absorption) != null
					|| player.GetStatus(Refer.Status.NogateAttackBarrier) != null
					|| player.GetStatus(Refer.Status.ReduceChargeTimeBuff) != null
					|| player.GetStatus(Refer.Status.MultiBuff) != null
					|| player.GetStatus(Refer.Status.NormalAttackDamageUp) != null
					|| player.GetStatus(Refer.Status.CriticalUpBuff) != null
					|| player.GetStatus(Refer.Status.SprUpBuff) != null
					|| player.GetStatus(Refer.Status.CarryingStyleChange) != null
					|| player.GetStatus(Refer.Status.StatusKillerAdd) != null
					|| player.GetStatus(Refer.Status.AtkUpDependOnHp) != null
					|| player.GetStatus(Refer.Status.ElementDamageCut) != null
                    ) {
					return 0;
				}
				return CalcDefault(asData);
			}

			/// <summary>
			/// 回復系のスキルを評価する
			/// </summary>
			private int CalcHeal(ActionSkillTable.Data asData)
			{
				// Fallback score when the player is not run by a FriendAIController, based only on
				// missing own HP; for example, 40% HP gives 60.
				float own_hp_rate = (float)player.Hp / (float)player.MaxHp;
				int score = 100 - (int)((own_hp_rate) * 100.0f);
				if (player.controller == null) {
					return score;
				}
				FriendAIController controller = player.controller as FriendAIController;
				if (controller == null) {
					return score;
				}

				// 回復するかどうかの判定に使用するダメージ計算補正
				float minDamageRate = 0.2f;
				
				List<Character> friends = Singleton<CharacterManager>.I.GetFriends();

				// Counts living friends whose lost HP is below 20% of this skill's heal amount;
				// when that count matches the whole friend list, the skill scores 0.
				int heal_not_count = friends.Where(target => {
						return IsNeedHeal(player, target, asData, minDamageRate);
					}).Count();
				
				// 全員回復が必要ないなら、回復魔法は使用しない
				if (heal_not_count == friends.Count()) {
					return 0;
				}

				// 危篤状態の味方がいたら、スコアはマックスで回復
				if (friends.Where(chara => { return chara.IsDead() == false && (float)chara.Hp / (float)chara.MaxHp < 0.3f; }).Any()) {
					return 100;
				}
				score = 0;
				foreach (var chara in friends) {
					if (chara == null || chara.IsDead()) {
						continue;
					}
					
					float hp_rate = (float)chara.Hp / (float)chara.MaxHp;
					// Each living friend adds by HP band. For example, friends at 80% and 60% give
					// 10 + 50 = 60. The total can go past 100, which makes the roll always pass.
					if (hp_rate >= 0.7f) { // 70% ~
						score += 10;
					} else if (hp_rate >= 0.5f) {
						// 50% ~ 70%
						score += 50;
					} else if (hp_rate >= 0.3f) {
						// 30% ~ 50%
						score += 80;
					} else {
						score = 100;
						return score;
					}
				}
				
				return score;
			}

			public bool IsNeedUse()
			{
				// Range with int bounds returns 0 to 99, so a score of 100 or more always passes
				// and a score of 0 or less never does.
				int r = UnityEngine.Random.Range(0, 100);
				return (r < score);
			}

			/// <summary>
			/// ターゲットに必要回復が発生しているかどうか
			/// </summary>
			private bool IsNeedHeal(Player player, Character target, ActionSkillTable.Data asData, float needHealDamageRate)
			{
				// Example: a heal value of 1000 with a rate of 0.2 gives a threshold of 200, so a
				// living target missing 150 HP returns true and one missing 250 HP returns false.
				int heal_value = player.GetCachedSkillAttackValueForAI(asData, target);

				int damage = (int)((float)(heal_value) * needHealDamageRate);
				// targetが生きている && 減っているHPが補正後の回復量未満
				if (target.IsDead() == false &&
				    (target.MaxHp - target.Hp) < damage) {
					return true;
				}

				return false;
			}
		}
	}
}
