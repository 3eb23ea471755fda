/*
 * Stores area-attack settings from passive skills. When a special action starts, it spawns angle
 * areas and runs area attacks for each setting whose type matches. Init must run first to set the
 * owner and clear earlier settings, and SetAreaEffect appends one setting per call. During the
 * attack loop the owner's currentAttack is set to the special action's first attack and cleared
 * afterward.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpecialActionAreaEffectParam
{
	private Character owner;
	
	private class AreaEffectParam
	{
		public float radius;
		public float time;
		public int skillId;
		public int attackId;
		/// <summary>
		/// SetAreaEffect copies neither angle, time nor color, so these defaults apply and time
		/// stays 0.
		/// </summary>
		public float angle = 360;
		public Refer.SpecialActionType subType;
		public Vector3 color = new Vector3(1, 1, 1);
		public int[] orderNos = new int[3]; //アニメーションに依存する。-1だったら設定無し。
		public AreaEffectParam()
		{
			skillId = 0;
			attackId = 0;
			radius = 0;
			for (int i = 0; i < orderNos.Length; i++)
			{
				orderNos[i] = -1;
			}
		}
	}
	
	List<AreaEffectParam> areaEffectParam = new List<AreaEffectParam>();
	private bool IsAreaEffect { get; set; }
	
	public void Init(Character chara)
	{
		owner = chara;
		IsAreaEffect = false;
		areaEffectParam.Clear();
	}

	public void SetAreaEffect(PassiveSkill.SpecialActionAreaEffectParam inParam)
	{
		IsAreaEffect = true;
		AreaEffectParam param = new AreaEffectParam();
		param.skillId	  = inParam.skillId;
		param.attackId	  = inParam.attackId;
		param.radius 	  = inParam.radius;
		// Copies entry by entry into the three-slot array, so the source may hold at most three
		// order numbers.
		for (int i = 0; i < inParam.orderNos.Length;i++)
		{
			param.orderNos[i] = inParam.orderNos[i];
		}
		param.subType = inParam.subType;
		areaEffectParam.Add(param);
	}
	
	//特殊アクションステート開始時に呼ばれる予定
	public void OnAreaEffectStart(Refer.SpecialActionType subType)
	{
		if ( IsAreaEffect )
		{
			PlayAreaEffect(subType);
		}
	}
	
	private void PlayAreaEffect(Refer.SpecialActionType subType)
	{
		
		int specialId = owner.GetSpecialAttackSkillIdFromType(subType);
		int attackId = ActionSkillTable.Datas[specialId].attackIds[0];
		// Returns before currentAttack is touched when the special action's first attack is
		// missing from AttackTable.
		if (!AttackTable.Datas.ContainsKey(attackId))
		{
			return;
		}

		owner.currentAttack = AttackTable.Datas[attackId];
			
		for (int cnt = 0; cnt < areaEffectParam.Count; cnt++)
		{
			AreaEffectParam p = areaEffectParam[cnt];
			if (!AttackTable.Datas.ContainsKey(p.attackId))
			{ // AttackIDが無効な場合、次回処理とする
				continue;
			}

			if (subType != p.subType)
			{
				continue;
			}
			
			for (int i = 0; i < p.orderNos.Length; i++)
			{
				int orderNo = p.orderNos[i];
				if (orderNo < 0)
				{//もう必要ないので次へ
					continue;
				}
				owner.CreateAngleArea(new object[]{
					p.angle, p.radius, p.time, p.color});

				// For just guards the attack uses this setting's skill id, except when the
				// player's card passes IsBerumeru, which keeps the default attack.
				if (p.subType == Refer.SpecialActionType.JustGuard)
				{
					Player player = owner as Player;
					if (player != null && GlobalDataManager.IsBerumeru(player.unit.Card))
					{
						owner.AttackInsideArea(orderNo);
					}
					else
					{
						//攻撃判定をジャスガのものにする
						owner.AttackInsideArea(orderNo, p.skillId, true);
					}
				}
				else
				{
					owner.AttackInsideArea(orderNo);
				}
			}
		}
		
		owner.currentAttack = null;
	}
}
