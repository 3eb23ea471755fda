using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

#if UNITY_EDITOR
using NodeCanvas.Editor;
#endif


namespace AISystem.Actions
{ 
	[System.Serializable]
	[Category("Character")]
	public class FriendThinkingNextAttackId : BaseAction
	{

		[StoreParameter(true, typeof(IntParameter))]
		public string outputIntParameter;


		public override void OnEnter()
		{
			BaseParameter p0 = owner.GetParameter(outputIntParameter);

			if( p0 == null )
			{
				Finish();
				return;
			}
			
			IntParameter p1 = p0 as IntParameter;

			if( p1 == null )
			{
				Finish();
				return;
			}


			GameObject self = gameObject;
			Character c0  = self.GetComponent<Character>();

			if( c0 == null )
			{
				Finish();
				return;
			}

			Player p  = c0 as Player;

			if( p == null )
			{
				Finish();
				return;
			}
			
			// 持ちスキル数分行う
			int myActionSkillId1 = 0;
			int myActionSkillId2 = 0;
			if( p.unit != null && p.unit.Card != null)
			{
				myActionSkillId1 = (int)p.unit.Card.asId1;
				myActionSkillId2 = (int)p.unit.Card.asId2;
			}
			List<ActionSkill> actionSkills = new List<ActionSkill>();

			// リーダースキルチェック
			if( IsSkillEnable( p, myActionSkillId1, (int)PlayerActionSkill.SlotNo.LEADER ) )
			{
				ActionSkill actionSkill = new ActionSkill();
				actionSkill.id = myActionSkillId1;
				actionSkill.player = p;
				actionSkills.Add(actionSkill);
			}

			// 汎用スキルチェック
			if( IsSkillEnable( p, myActionSkillId2, (int)PlayerActionSkill.SlotNo.UNIT ) )
			{
				ActionSkill actionSkill = new ActionSkill();
				actionSkill.id = myActionSkillId2;
				actionSkill.player = p;
				actionSkills.Add(actionSkill);
			}

			if( actionSkills.Count == 1 )
			{
				actionSkills[0].CalcScore();
				if( actionSkills[0].IsNeedUse() )
				{
           			// 攻撃
					SetupSkill( p1, ActionSkillTable.Datas[actionSkills[0].id].skillId );
		       		Finish();
		       		return;
				}
			}
			else
			{
				foreach (var actionSkill in actionSkills)
				{
					actionSkill.CalcScore();
				}
				actionSkills.Sort(delegate (ActionSkill a, ActionSkill b) {
					return b.score - a.score;
				});
				foreach (var actionSkill in actionSkills)
				{
					if( actionSkill.IsNeedUse() )
					{
		           		// 攻撃
						SetupSkill( p1, ActionSkillTable.Datas[actionSkill.id].skillId );
			       		Finish();
			       		return;
			       	}
				}
			}
			// 通常攻撃
			SetupNormalAttack( p1, p.GetNormalAttackSkillId(GetComboNum(p)) );

	        Finish();
		}

		protected virtual int GetComboNum(Player p)
		{
			return 0;
		}

		protected bool IsSkillEnable(Player p, int asid, int slotNo)
		{
			// アクションスキルなし
			if( asid == 0 )
				return false;
			
			// アクションスキルデータチェック
			if( !ActionSkillTable.Datas.ContainsKey(asid) )
				return false;
			
			// スロットに発動禁止がかかっている
			if( p.IsSkillBanned() || p.IsCoolTimeSkillBySkillID(asid) || p.IsBanSkillBySlotNo(slotNo) )
			{
				return false;
			}
			
			ActionSkillTable.Data d = ActionSkillTable.Datas[asid];
			
			// 現在持っているSPが足りていないので発動しない
			int sp = (int)p.Sp;
			int needSp = InGameUtility.GetUseNeedSp( d, p );
			if( sp < needSp )
				return false;
			
			// 自爆したらアクションスキル使わない
			foreach( int i in d.attackIds )
			{
				if( !AttackTable.Datas.ContainsKey(i) )
					continue;
				
				foreach( AttackTable.HitData hd in AttackTable.Datas[i].hitDatas )
				{
					if( hd.target != (int)Refer.Target.SELF )
						continue;

					int value = p.TryCalcSelfDamageValue( hd );
					if( p.Hp <= value )
						return false;
				}
			}
			
			return true;
		}
		
		protected virtual void SetupSkill( IntParameter param, int skillId )
		{
			param.Value = skillId;
		}

		protected void SetupNormalAttack( IntParameter param, int skillId)
		{
			param.Value = skillId;
		}

		protected class ActionSkill
		{
			public Player player;
			public int id;
			public int score;

			public void CalcScore()
			{
				ActionSkillTable.Data asData = ActionSkillTable.Datas[id];
				switch (asData.category)
				{
					case Refer.ActionSkillCategory.NearAttack:
					case Refer.ActionSkillCategory.FarAttack:
					case Refer.ActionSkillCategory.OperationAttack:
						score = CalcAttack(asData);
						break;
					case Refer.ActionSkillCategory.Reinforcement:
						score = CalcReinforcement(asData);
						break;
					case Refer.ActionSkillCategory.Heal:
						score = CalcHeal(asData);
						break;
				}
			}
			
			private int CalcAttack(ActionSkillTable.Data asData)
			{
				int result = 0;

				if (player.TargetObject == null)
				{
					return result;
				}

				int myNeedSp = InGameUtility.GetUseNeedSp(asData, player);
				int mySp = (int)player.Sp;
				int myMaxSp = (int)player.MaxSp;
				float skillUseAfterSpRate = (float)(mySp - myNeedSp) / (float)myMaxSp;
				float myHpRate = player.HpRate;
				float targetHpRate = player.TargetObject.HpRate;
				if (player.IsHealer())
				{
					result = CalcAttackForHealder(myHpRate, targetHpRate, skillUseAfterSpRate);
				} else
				{
					result = CalcAttackForDefault(myHpRate, targetHpRate, skillUseAfterSpRate);
				}
				return result;
			}

			private int CalcAttackForHealder(float hpRate, float targetHpRate, float spRate)
			{
				if (hpRate < 0.3f)
				{
					// HPが低い場合は絶対に使わない
					return 0;
				}
				// 最終ダンジョンなら高めの設定
				if (InGameManager.I.IsLastStage())
				{
					if (spRate > 0.5f)
					{
						return UnityEngine.Random.Range(70, 100);
					}
					return UnityEngine.Random.Range(10, 50);
				}
				// ターゲットHPが低すぎる場合は使わない
				if (targetHpRate < 0.2f)
				{
					return UnityEngine.Random.Range(0, 10);
				}
				// SPに余裕があるのであれば高めに
				if (spRate > 0.5f)
				{
					return UnityEngine.Random.Range(50, 80);
				}
				return UnityEngine.Random.Range(0, 30);	
			}

			private int CalcAttackForDefault(float hpRate, float targetHpRate, float spRate)
			{
				if (hpRate < 0.3f)
				{
					return 100;
				}
				// 最終ダンジョンなら高めの設定
				if (InGameManager.I.IsLastStage())
				{
					return UnityEngine.Random.Range(70, 100);
				}
				// ターゲットHPが低すぎる場合は使わない
				if (targetHpRate < 0.2f)
				{
					return UnityEngine.Random.Range(0, 10);
				}
				// SPに余裕があるのであれば高めに
				if (spRate > 0.5f)
				{
					return UnityEngine.Random.Range(50, 80);
				}
				return UnityEngine.Random.Range(0, 30);
			}

			private int CalcDefault(ActionSkillTable.Data asData)
			{
				int sp = (int)player.Sp;
				int needSp = InGameUtility.GetUseNeedSp( asData, player );
				int maxSp = (int)player.MaxSp;
				float spR = (float)( sp - needSp ) / (float)maxSp;

				float hpR = (float)player.Hp / (float)player.MaxHp;

				int result = 0;
				
				if (spR > 0.5f)
				{
					if (hpR < 0.3f)
						result = 100;
					else
						result = 50;
				}
				else
				{
					if (hpR < 0.3f)
						result = 50;
					else
						result = 30;
				}
				return result;
			}

			private int CalcReinforcement(ActionSkillTable.Data asData)
			{
				if( player.GetStatus( Refer.Status.AtkUp ) != null || player.GetStatus( Refer.Status.DefUp ) != null || player.GetStatus( Refer.Status.HitUp ) != null || player.GetStatus( Refer.Status.ElementDamageUp ) != null ||
				   player.GetStatus( Refer.Status.AttackDrain ) != null || player.GetStatus( Refer.Status.Smart ) != null || player.GetStatus( Refer.Status.SpeedUp ) != null || player.GetStatus( Refer.Status.DamageDown ) != null ||
				   player.GetStatus( Refer.Status.DamageReflection ) != null || player.GetStatus( Refer.Status.Invincible ) != null || player.GetStatus( Refer.Status.HealUp ) != null || player.GetStatus( Refer.Status.AtkUpTimes ) != null ||
				   player.GetStatus( Refer.Status.RaceKillerAdd ) != null || player.GetStatus( Refer.Status.SkillAtkUpTimes ) != null || player.GetStatus( Refer.Status.OrchestraBuff ) != null || player.GetStatus( Refer.Status.Resurrection ) != null ||
				   player.GetStatus( Refer.Status.StatusBarrier ) != null || player.GetStatus( Refer.Status.StatusDownBarrier ) != null || player.GetStatus( Refer.Status.Transform ) != null || player.GetStatus( Refer.Status.TransAmSystem ) != null ||
				   player.GetStatus( Refer.Status.ChangeNormalAttack ) != null || player.GetStatus( Refer.Status.ModeChange ) != null || player.GetStatus( Refer.Status.SuperParamUp ) != null || player.GetStatus( Refer.Status.CounterAttackBuff ) != null ||
				   player.GetStatus( Refer.Status.Absorption ) != null || player.GetStatus( Refer.Status.NogateAttackBarrier ) != null || player.GetStatus( Refer.Status.ReduceChargeTimeBuff ) != null || player.GetStatus( Refer.Status.MultiBuff ) != null ||
				   player.GetStatus( Refer.Status.NormalAttackDamageUp ) != null || player.GetStatus( Refer.Status.CarryingStyleChange ) != null || player.GetStatus( Refer.Status.StatusKillerAdd ) != null || player.GetStatus( Refer.Status.ElementDamageCut ) != null)
				{
					return 0;
				}
				return CalcDefault(asData);
			}

			private int CalcHeal(ActionSkillTable.Data asData)
			{
				float hpRate = (float)player.Hp / (float)player.MaxHp;
				int result = 100 - (int)(hpRate * 100);

				if (player.controller == null)
				{
					return result;
				}
				FriendAIController FC = player.controller as FriendAIController;
				if (FC == null)
				{
					return result;
				}

				if (GlobalDataManager.I.IsFourStar())
				{
					result = 0;
					// 四つ星ダンジョンの場合HPが低いユニットがいるなら優先して回復使用
					for(int cnt=0; cnt < InGameManager.I.players.Length; cnt++)
					{
						Player member = InGameManager.I.players[cnt];
						if (member == null)
						{
							continue;
						}
						if (member.IsDead())
						{
							continue;
						}
						
						float Ratio = member.HpRate;
						result += 100 - (int)(Ratio*Ratio*100);
					}
					return result;
				}
				
				// 閾値以上ダメージが与わってなければ回復しない
				float minDamageRate = 0.2f;
				List<Character> activeFriends = CharacterManager.I.GetActiveFriends();
				if (activeFriends.Where(target => IsNeedHeal(player, target, asData, minDamageRate)).Count() == activeFriends.Count())
				{
					return 0;
				}
				
				if (activeFriends.Where(chara => !chara.IsDead() && (float)chara.Hp / (float)chara.MaxHp < 0.3f).Any())
				{
					// 体力が3割以下の対象がいた場合は類似度を無視してHP低いキャラクターを優先する
					return 100;
				}
				
				List<Character> friendList = CharacterManager.I.GetFriends(null);
				result = 0;
				foreach (var i in friendList)
				{
					if (i == null)
					{
						continue;
					}
					if (i.IsDead())
					{
						continue;
					}
					float Ratio = (float)i.Hp / (float)i.MaxHp;
					if (i == CharacterManager.I.myChara || CharacterManager.I.CheckHelper(i))
					{
						// 主人公やヘルパーが体力低い場合優先
						if (Ratio < 0.7f)
						{
							if (Ratio < 0.5f)
							{
								if (Ratio < 0.3f)
								{
									return 100;
								}
								else
								{
									result += 80;
								}
							}
							else
							{
								result += 50;
							}
						}
					}
					else
					{
						if (Ratio < 0.7f)
						{
							if (Ratio < 0.5f)
							{
								if (Ratio < 0.3f)
								{
									result += 10;
								}
								else
								{
									result += 7;
								}
							}
							else
							{
								result += 5;
							}
						}
					}
				}
				return result;		
			}
			
			public bool IsNeedUse()
			{
				int rand = UnityEngine.Random.Range( 0, 100 );
				return ( rand < score );
			}
			
			// とりあえずダメージから回復率を判定する
			private bool IsNeedHeal(Player player, Character target, ActionSkillTable.Data asData, float needHealDamageRate)
			{
				int k = player.GetCachedSkillAttackValueForAI( asData, target );
				int damage = (int)(k * needHealDamageRate);
				if( !target.IsDead() && target.MaxHp - target.Hp < damage )
				{
					return true;
				}
				return false;
			}
		}
	}
}
