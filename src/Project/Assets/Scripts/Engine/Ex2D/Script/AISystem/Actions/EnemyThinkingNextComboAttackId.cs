/*
 * Works out the id of the next normal attack in a combo for a player-type character and writes it
 * to the attack-id parameter, using the combo-count parameter as the step index. Nothing is
 * written when a parameter or component is missing, when the count has reached the player's combo
 * length, or when that step has no id, and Finish is called in every case.
 */
using UnityEngine;
using System;
using AISystem;

namespace AISystem.Actions
{
	/// <summary>
	/// EnemyのAIで呼ばれる関数です
	/// 使用するコンボスキルを選択
	/// </summary>
	[Serializable]
	[Category("Character")]
	public class EnemyThinkingNextComboAttackId : BaseAction
	{
		[StoreParameter(true, typeof(IntParameter))]
		public string attackIdIntParameter;

		[StoreParameter(true, typeof(IntParameter))]
		public string comboCountIntParameter;
		
		public override void OnEnter()
		{
			BaseParameter r = owner.GetParameter(attackIdIntParameter);
			if (null == r) {
				Finish();
				return;
			}
			// OutputParameterは、IntParameterです
			IntParameter attack_id_param = r as IntParameter;
			if (null == attack_id_param) {
				Finish();
				return;
			}
			
			r = owner.GetParameter(comboCountIntParameter);
			if (null == r) {
				Finish();
				return;
			}
			
			IntParameter combo_count_param = r as IntParameter;
			if (null == combo_count_param) {
				Finish();
				return;
			}


			// 選択スキル判定の評価用クラスを生成する
			GameObject go = owner.gameObject;
			if (null == go) {
				Finish();
				return;
			}

			Character chara = go.GetComponent<Character>();
			if (null == chara) {
				Finish();
				return;
			}
			
			Player p = chara as Player;
			if (null == p) {
				Finish();
				return;
			}

			// Example: with ComboNum 3, counts 0 to 2 pick a step, while a count of 3 or more
			// leaves the attack id unchanged.
			if (p.ComboNum <= combo_count_param.Value) {
				Finish();
				return;
			}

			int tmp_id = p.GetNormalAttackSkillId(combo_count_param.Value);

			// An id of 0 means that combo step has no attack, so the previous attack id is kept.
			if (tmp_id == 0) {
				Finish();
				return;
			}

			attack_id_param.Value = tmp_id;
			
			Finish();
		}
	}
}
