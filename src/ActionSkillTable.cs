/*
 * Keeps a shared table of action skill records keyed by skill id, in the static Datas dictionary.
 * The table is filled either by Load, from a comma-separated text resource, or by Setup, from a
 * quest model. Both clear Datas first, so whichever runs last decides the contents. Setup and
 * ChangeSkill unpack several packed decimal values into seconds, rates and flags. Once the table
 * is filled, ScanManualSkillCameraKey loads each action skill's attack actions and caches their
 * camera animation names on the record. GetEffectIdList and CalculateAttackValueForAI only read
 * the table.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// アクションスキルテーブル
/// </summary>
public static partial class ActionSkillTable
{
	/// <summary>
	/// One record per skill. Load sets only the basic columns and attack ids, while Setup also
	/// fills the touch, camera, quick time event and conditional-skill fields.
	/// </summary>
	public class Data
	{
		// 固有値
		public int skillId;         // スキルID
		public int type;            // アクションスキル種別
		public int subType;         // アクションスキルサブタイプ
		public string skillName;    // 名前
		public int sp;              // 消費SP
		public int spType;          // 溜スキル消費SPタイプ
		public float range;         // 射程
		public bool isCancelable;   // キャンセル可能か
		public float recast;        // リキャスト
		public bool isCertainlyHit; // 必中
		public bool isHitRolling;   // ヒットロールアクション

		public bool isSuperArmor;   // スーパーアーマーフラグ
		public bool isInvincible;   // 無敵点滅フラグ

		public Refer.ActionSkillCategory category;   // 演出（攻撃）カテゴリ

		public int ta;      // タッチアクション発動フラグ
		public int tal;     // タッチアクション カットイン数

		/// <summary>
		/// Stays -1 unless Setup reads conditionType 2 with a positive cVal3.
		/// </summary>
		public int useCount = -1;	// スキル残り使用可能回数

		public string cameraMotionName = string.Empty;		// カメラモーションを強制設定

		public ChangeSkillType changeSkillType; // チャージ変化スキルか
		public ChangeSkillCondition changeSkillCondition;	// ステータス変化条件タイプ
		public int changeSkillId;           // 変化後スキルID
		public float changeSkillChargeTime; // チャージ必要時間
		public float changeSkillRate;       // ステータス変化発動率（1.0 = 100%）
		public int changeSkillEffect;       // ステータス変化発動演出
		public float changeSkillEnableRemainTime;   // 発動可能残り時間
		public bool changeSkill_OrbChanged;		// ステータス変化スキル発動中に玉を切り替えられたか

		public float skillRecastTime; // 使用後リキャスト時間
		public bool isRecastAtStart = false;  //スキル開始時点からリキャストカウントに入るか

		// バトンタッチ用
		public int batonTouchConditionType; // 条件種別
		public int batonTouchTarget;        // 対象
		public float batonTouchEnableWaitTime;  // タッチ待ち時間
		public int batonTouchConditionValue;// 条件値

		// カウンター用
		public int limitDamageUpRate = -1;
		public int counterSkillCondition;
		public int counterSkillParametor;
		public int counterSkillId;

		// 始動スキル用
		public int startUpSkillId;  // 始動スキルか

		// 通常攻撃無効タッチ
		public bool IsInvalidOnTouch = false;

		// カリスマスキル用
		public bool IsCharismaSkill = false;
		public bool useCoolTime = false;
		public float summonPlayerTime = 0.0f;

		public List<int> attackIds = new List<int>();

		// 個別操作の追加変数
		public bool Touchable
		{
			// Which field decides depends on a global player flag. Setup copies ta only when that
			// flag is set, so with the flag off ta stays 0 and only tal counts.
			get
			{
				if (GlobalDataManager.I.m_Player.info.isTouchableFlag)
				{
					return this.ta == 1;
				}
				else
				{
					return this.tal > 0;
				}
			}
		}
		public int TouchActionLength
		{
			get { return this.tal; }
			set { this.tal = (int)value; }
		}

		public QuickTimeEvent qte = new QuickTimeEvent();

		public bool IsActionSkill()
		{
			return ActionSkillTable.IsActionSkill(this.skillId);
		}

		public bool IsNormalAttack()
		{
			return InGameUtility.IsNormalAttack(this.skillId);
		}

		public bool IsBatonTouchSkill()
		{
			return InGameUtility.IsBatonTouchSkill(this.skillId);
		}

		public bool IsChangeSkill()
		{
			// Cases 7 to 11 in Setup set a status condition even when the packed charge time is
			// zero, so those skills count as change skills with changeSkillType still None.
			return (this.changeSkillType != ChangeSkillType.None) || IsChangeSkillByStatusType();
		}

		public bool IsChangeSkillCharge()
		{
			return this.changeSkillType == ChangeSkillType.Charge;
		}

		public bool IsChangeSkillByStatusType()
		{
			return this.changeSkillCondition != ChangeSkillCondition.None;
		}

		public bool IsForceCameraMotion
		{
			get
			{
				return !string.IsNullOrEmpty(this.cameraMotionName);
			}
		}

		public bool HasManualSkillCameraKey
		{
			get
			{
				// ScanManualSkillCameraKey stores null instead of an empty list, so true here
				// means at least one key exists.
				return this.ManualSkillCameraKeys != null;
			}
		}

		public List<string> ManualSkillCameraKeys
		{
			get { return this.manualSkillCameraKeys; }
			set { this.manualSkillCameraKeys = value; }
		}
		private List<string> manualSkillCameraKeys = null;

		public bool HasManualTapSkillCameraKey
		{
			get
			{
				return this.ManualTapSkillCameraKeys != null;
			}
		}
		/// <summary>
		/// Keyed by tap action index. It stays null until ScanManualSkillCameraKey finds camera
		/// keys for some tap action.
		/// </summary>
		public Dictionary<int, List<string>> ManualTapSkillCameraKeys = null;

		// マルチキャラクター用
		public bool allUnitFlag = false;

		// 自動で補助技を使用する条件など
		public AutoSupportInfo autoSupportInfo = null;

		/// <summary>
		/// 特殊スキル判定
		/// </summary>
		public class QuickTimeEvent
		{
			private List<QuestGenerateModel.ActionSkill.QuickTimeEvent> events;

			public List<QuestGenerateModel.ActionSkill.QuickTimeEvent> Events
			{
				get { return this.events; }
				private set { this.events = value; }
			}

			public bool IsValid
			{
				get { return this.Events != null && 0 < this.Events.Count; }
			}

			public int MaxWeight { get; private set; }

			/// <summary>
			/// Replaces any earlier events with copies and sums their weights into MaxWeight. qtes
			/// must not be null, because its Count is read directly.
			/// </summary>
			public void Setup(List<QuestGenerateModel.ActionSkill.QuickTimeEvent> qtes)
			{
				this.Events = new List<QuestGenerateModel.ActionSkill.QuickTimeEvent>();

				this.MaxWeight = 0;
				for (int i = 0; i < qtes.Count; ++i)
				{
					var qte = qtes[i];
					this.Events.Add(new QuestGenerateModel.ActionSkill.QuickTimeEvent(qte));
					this.MaxWeight += qte.weight;
				}
			}

			public int GetId()
			{
				int e_id = 0;
				if (this.IsValid)
				{
					// The integer overload of Random.Range excludes the maximum. Each weight is
					// subtracted in order, and the first event that drives rate below zero wins.
					// With weights 3 and 1, MaxWeight is 4: a roll of 0 to 2 picks the first event
					// and a roll of 3 picks the second.
					int rate = UnityEngine.Random.Range(0, this.MaxWeight);
					for (int i = 0; i < this.Events.Count; ++i)
					{
						var qte = this.Events[i];

						rate -= qte.weight;
						if (rate < 0)
						{
							e_id = qte.id;
							break;
						}
					}
				}

				// Returns 0 when there are no events.
				return e_id;
			}
		}

		[Serializable]
		public class AutoSupportInfo
		{
			public enum ConditionType
			{
				None,
				SameBuffCount,              //同じ補助バフのかかってる味方が一定数以上
				BuffCopy,                   //指定差分特殊攻撃Typeで補助キャラがバフを撃ったら即時反応
				HpLower,                    //指定味方達の全員or誰かがHP割合が一定値以下になったら反応
				SpLower,                    //指定味方の誰が割合が一定値以下になったら反応
				BadStatusTarget,            //状態異常攻撃を受けたら反応
				DebuffStatusTarget,         //デバフ攻撃を受けたら反応
			}

			public ConditionType conditionType = 0;
			public int conditionValue = 0;

			public IAutoSupportCondition condition = new AutoSupportConditionNone();

			/// <summary>
			/// タイプに従ってコンストラクトする
			/// </summary>
			public void SetupAutoSupportSkillCondition(List<int> attackIdList)
			{
				// None, and any value outside the listed cases, keeps the condition already held,
				// which is AutoSupportConditionNone by default. Setup is then called on whichever
				// condition remains.
				switch (this.conditionType)
				{
					case ConditionType.None: break;//No_Condition
					case ConditionType.SameBuffCount: this.condition = new AutoSupportConditionSameBuffCount(); break;//SameBuffCount
					case ConditionType.BuffCopy: this.condition = new AutoSupportConditionBuffCopy(); break;//BuffCopy
					case ConditionType.HpLower: this.condition = new AutoSupportConditionHpLower(); break;//HpLower
					case ConditionType.SpLower: this.condition = new AutoSupportConditionSpLower(); break;//SpLower
					case ConditionType.BadStatusTarget: this.condition = new AutoSupportConditionBadStatusTarget(); break;//BadStatusTarget
					case ConditionType.DebuffStatusTarget: this.condition = new AutoSupportConditionDebuffStatusTarget(); break;//DebuffStatusTarget
				}

				this.condition.Setup(this, attackIdList);
			}
		}
	}

	/// <summary>
	/// Shared by every static method here. Load and Setup each clear it before refilling.
	/// </summary>
	public static Dictionary<int, Data> Datas = new Dictionary<int, Data>();

	/// <summary>
	/// アクションスキルかを取得
	/// </summary>
	public static bool IsActionSkill(int skillId)
	{
		return InGameUtility.IsActionSkill(skillId);
	}

	/// <summary>
	/// JSONファイル読み込み
	/// </summary>
	/// <param name="path">ファイルパス</param>
	/// <returns>読み込み結果</returns>
	public static bool Load(string path)
	{
		// The table is cleared before the resource is checked, so a missing resource leaves it
		// empty and Load returns false.
		Datas.Clear();

		var paramList = new List<string>();

		var textAsset = Resources.Load(path) as TextAsset;
		if (textAsset == null)
		{
			return false;
		}

		using (StringReader reader = new StringReader(textAsset.text))
		{
			// The first two lines are skipped. The third holds the field names, and each column is
			// mapped to its field by position. The resource needs at least three lines, or Split
			// runs on null.
			string line = reader.ReadLine();
			line = reader.ReadLine();
			line = reader.ReadLine();					// フィールド名

			var paramName = line.Split(',');
			for (int j = 0; j < paramName.Length; ++j)
			{
				paramList.Add(paramName[j]);
			}

			// 各スキル毎のデータを取得する
			while ((line = reader.ReadLine()) != null)
			{
				// Every space is stripped from the whole line, including skill names.
				line = line.Replace(" ", string.Empty);
				string[] column = line.Split(',');
				Data data = new Data();
				data.skillId = -1;
				// A row whose first column contains '#' is a comment row and is skipped.
				if (column[0].Contains("#"))
				{
					continue;
				}

				// 各項目ループ
				for (int i = 0; i < column.Length; ++i)
				{
					// Only ArgumentOutOfRangeException is caught. It is thrown when a row has more
					// columns than the header, and those extra columns are ignored. A malformed
					// value in an int.Parse column is not caught and leaves Load.
					try
					{
						//-- 各カラムから値を取得
						switch (paramList[i])
						{
							case "skillId":    // スキルID
								if (!int.TryParse(column[i], out data.skillId))
								{
									data.skillId = -1;
									// Moving i past the last column ends the column loop. skillId
									// stays -1, so the row is dropped further down.
									i = column.Length;
									continue;
								}
								break;
							case "type":    // 種別
								data.type = int.Parse(column[i]);
								break;
							case "subType":    // サブタイプ
								data.subType = int.Parse(column[i]);
								break;
							case "name":                // 名前
								data.skillName = column[i];
								break;
							case "sp":  // 消費SP
								data.sp = int.Parse(column[i]);
								break;
							case "spType":  // 溜スキル消費SPタイプ
								data.spType = int.Parse(column[i]);
								break;
							case "range":   // 射程
								// A failed TryParse leaves range at 0 and moves on to the next
								// column.
								if (!float.TryParse(column[i], out data.range))
								{
									continue;
								}
								break;
							case "cancel":  // キャンセル可能フラグ
								int cancelFlg = 0;
								if (!int.TryParse(column[i], out cancelFlg))
								{
									continue;
								}
								data.isCancelable = (cancelFlg == 1);
								break;
							case "recast":  // リキャスト
								float.TryParse(column[i], out data.recast);
								break;
							case "hitFlg":  // 必中
								int hitFlg = 0;
								if (!int.TryParse(column[i], out hitFlg))
								{
									continue;
								}
								// The ones digit marks a certain hit and the tens digit marks hit
								// rolling, each only when it equals 1. For 21, Load sets certain
								// hit but not rolling, whereas Setup, which tests for non-zero,
								// sets both.
								data.isCertainlyHit = ((hitFlg % 10) == 1);
								data.isHitRolling = (((hitFlg / 10) % 10) == 1);
								break;
							case "atkId1":      // 攻撃ID
							case "atkId2":      // 攻撃ID
							case "atkId3":      // 攻撃ID
							case "atkId4":      // 攻撃ID
							case "atkId5":      // 攻撃ID   
								// Ids are appended in column order and unparsable cells are
								// skipped. A 0 is kept here, while Setup drops zero ids.
								int atkId = 0;
								if (int.TryParse(column[i], out atkId))
								{
									data.attackIds.Add(atkId);
								}
								break;
						}
					}
					catch (ArgumentOutOfRangeException)
					{
					}
				}

				if (data.skillId == -1) // スキルIDに正しい値が設定されていなかった行は飛ばす
				{
					continue;
				}

				// データを格納
				try
				{
					// A duplicate skill id makes Add throw, and the exception is caught, so the
					// first row with that id is kept.
					Datas.Add(data.skillId, data);
				}
				catch (ArgumentException)
				{
				}
			}
		}

		// Returns true whenever the resource was found, even if no row was stored.
		return true;
	}

	public static void Setup(QuestGenerateModel.Param quest)
	{
		Datas.Clear();

		for (int i = 0; i < quest.actionSkills.Count; i++)
		{
			var actionSkill = quest.actionSkills[i];
			var data = new Data();

			data.skillId = actionSkill.skillId;
			data.type = actionSkill.type;
			data.subType = actionSkill.sType;
			data.skillName = actionSkill.name;
			data.sp = actionSkill.sp;
			data.spType = actionSkill.spType;
			data.range = actionSkill.range;
			data.isCancelable = (actionSkill.cancel != 0);
			data.recast = actionSkill.recast;
			data.isCertainlyHit = ((actionSkill.hitFlg % 10) != 0);
			data.isHitRolling = (((actionSkill.hitFlg / 10) % 10) != 0);

			if (actionSkill.atkId1 != 0)
			{
				data.attackIds.Add(actionSkill.atkId1);
			}
			if (actionSkill.atkId2 != 0)
			{
				data.attackIds.Add(actionSkill.atkId2);
			}
			if (actionSkill.atkId3 != 0)
			{
				data.attackIds.Add(actionSkill.atkId3);
			}
			if (actionSkill.atkId4 != 0)
			{
				data.attackIds.Add(actionSkill.atkId4);
			}
			if (actionSkill.atkId5 != 0)
			{
				data.attackIds.Add(actionSkill.atkId5);
			}

			// ta is copied only under the player flag, matching how Touchable reads it.
			if (GlobalDataManager.I.m_Player.info.isTouchableFlag)
			{
				data.ta = actionSkill.ta;
			}
			data.TouchActionLength = actionSkill.TouchActionLength;
			data.isSuperArmor = (actionSkill.superArmor != 0);
			data.isInvincible = (actionSkill.invincible != 0);

			data.category = (Refer.ActionSkillCategory)actionSkill.category;
			data.cameraMotionName = actionSkill.cameraMotionName;

			// quickTimeEvents must not be null.
			data.qte.Setup(actionSkill.quickTimeEvents);

			data.limitDamageUpRate = actionSkill.maxDamageRate;

			// 条件分岐変化スキル
			switch (actionSkill.conditionType)
			{
				case 1: // 変化技
					data.changeSkillType = ChangeSkillType.Charge;
					data.changeSkillId = actionSkill.cVal1;
					data.changeSkillChargeTime = (float)actionSkill.cVal2 * 0.001f;
					break;
				case 2: // ストック
					data.skillRecastTime = (float)actionSkill.cVal1 * 0.001f;
					data.isRecastAtStart = actionSkill.cVal2 > 0;
					if (actionSkill.cVal3 > 0)
					{
						data.useCount = actionSkill.cVal3;
					}
					break;
				case 3: // バトンタッチ
					{
						data.skillRecastTime = (float)actionSkill.cVal1 * 0.001f;
						// cVal2 is packed in decimal digits. The last three digits are the wait in
						// hundredths of a second, the next digit is the target, and the rest is
						// the condition type. For 21250 the wait is 2.5 s, the target is 1 and the
						// condition type is 2.
						var v2 = actionSkill.cVal2 / 1000;
						data.batonTouchEnableWaitTime = (actionSkill.cVal2 % 1000) * 0.01f;
						data.batonTouchTarget = v2 % 10;
						data.batonTouchConditionType = v2 / 10;
						data.batonTouchConditionValue = actionSkill.cVal3;
					}
					break;
				case 4: // カウンター
					data.counterSkillCondition = actionSkill.cVal1;
					data.counterSkillParametor = actionSkill.cVal2;
					data.counterSkillId = actionSkill.cVal3;
					break;
				case 5: // 始動技
					// The record's own id is stored as its start-up id.
					data.startUpSkillId = actionSkill.skillId;
					break;
				case 6: // 通常攻撃でのタッチを防ぐ
					data.IsInvalidOnTouch = true;
					break;
				case 7: // 変化技
					ChangeSkill(ChangeSkillCondition.HpRateUpper, ref data, ref actionSkill);
					break;
				case 8: // 変化技
					ChangeSkill(ChangeSkillCondition.HpRateLower, ref data, ref actionSkill);
					break;
				case 9: // 変化技
					ChangeSkill(ChangeSkillCondition.SpRateUpper, ref data, ref actionSkill);
					break;
				case 10: // 変化技
					ChangeSkill(ChangeSkillCondition.SpRateLower, ref data, ref actionSkill);
					break;
				case 11: // 変化技
					ChangeSkill(ChangeSkillCondition.SpRateLower, ref data, ref actionSkill);
					// Same as case 10, plus the orb-changed flag.
					data.changeSkill_OrbChanged = true;
					break;

				case 12: // カリスマ
					//      cVal1 : アクションスキルリキャスト（ミリ秒）
					//      cVal2 : 戦士を呼ぶまでの時間（ミリ秒）
					data.IsCharismaSkill = true;
					data.skillRecastTime = ( (float) actionSkill.cVal1 ) * 0.001f;
					data.summonPlayerTime = ( (float) actionSkill.cVal2 ) * 0.001f;
					break;
					
				case 13:	// クールタイム
					data.skillRecastTime = ( (float) actionSkill.cVal1 ) * 0.001f;
					data.useCoolTime = true;
					break;
				case 14:	//オート補助でかかる型
					data.autoSupportInfo = new Data.AutoSupportInfo();
					data.skillRecastTime = ( (float) actionSkill.cVal1 ) * 0.001f;
					// The condition object is not built here. SetupAutoSupportSkillCondition must
					// be called to replace the default condition.
					data.autoSupportInfo.conditionType = (Data.AutoSupportInfo.ConditionType)actionSkill.cVal2;
					data.autoSupportInfo.conditionValue = (int)actionSkill.cVal3;
					break;
			}

			// True only when allUnitFlag is exactly 1.
			data.allUnitFlag = !(actionSkill.allUnitFlag != 1);

			// Duplicate ids keep the first record, as in Load.
			if (!Datas.ContainsKey(data.skillId))
			{
				Datas.Add(data.skillId, data);
			}
		}
	}

	/// <summary>
	/// エフェクトの一覧を取得する
	/// </summary>
	public static List<int> GetEffectIdList()
	{
		// Collects every positive changeSkillEffect, which only ChangeSkill sets, from cVal3.
		// Duplicates are kept, and the order follows dictionary enumeration.
		var list = new List<int>();

		if (Datas != null)
		{
			foreach (var skill in Datas.Values)
			{
				if (0 < skill.changeSkillEffect)
				{
					list.Add(skill.changeSkillEffect);
				}
			}
		}

		return list;
	}

	/// <summary>
	/// 変化スキルの条件の設定
	/// </summary>
	private static void ChangeSkill(ChangeSkillCondition condition, ref Data data, ref QuestGenerateModel.ActionSkill actionSkill)
	{
		// cVal2 packs three values in decimal digits. The lowest two are the rate in percent, the
		// next two are the remaining time in tenths of a second, and the next three are the charge
		// time in tenths. For 1503050 this gives rate 0.5, remaining time 3.0 s and charge time
		// 15.0 s. Unlike case 1, which counts charge time in milliseconds, a zero charge here
		// leaves the type None.
		data.changeSkillId = actionSkill.cVal1;
		data.changeSkillCondition = condition;
		data.changeSkillEffect = actionSkill.cVal3;

		int rate = actionSkill.cVal2;
		data.changeSkillRate = (rate % 100) * 0.01f;
		rate /= 100;
		data.changeSkillEnableRemainTime = (rate % 100) * 0.1f;
		rate /= 100;
		data.changeSkillChargeTime = (rate % 1000) * 0.1f;
		data.changeSkillType = data.changeSkillChargeTime > 0.0f ? ChangeSkillType.Charge : ChangeSkillType.None;
	}

	/// <summary>
	/// ステータス化条件
	/// </summary>
	public enum ChangeSkillCondition
	{
		None = 0,			
		HpRateUpper,
		HpRateLower,
		SpRateUpper,
		SpRateLower,

		MAX,
	}

	/// <summary>
	/// 変化スキルの種別
	/// </summary>
	public enum ChangeSkillType
	{
		None = 0,
		Charge,
	}

	/// <summary>
	/// AI用のスキルダメージ計算
	/// </summary>
	public static int CalculateAttackValueForAI(int attack, float actionSkillBuffRate, ActionSkillTable.Data asData, float healUpRate, int healUpValue, StageObject healer, StageObject target)
	{
		// The buff is applied once up front, with truncation: an attack of 1000 and a rate of 0.25
		// give 1250. The heal from every hit of every known attack id is then truncated and added
		// up, and ids missing from AttackTable are skipped.
		int heal = 0;
		int totalAttack = attack + (int)(attack * actionSkillBuffRate);

		// 当たり判定ループ
		foreach (var attackId in asData.attackIds)
		{
			{
				if (!AttackTable.Datas.ContainsKey(attackId))
				{
					continue;
				}
				var attackData = AttackTable.Datas[attackId];
				foreach (var hitData in attackData.hitDatas)
				{
					heal += (int)HealData.CalculateHealValue(totalAttack, hitData, actionSkillBuffRate, healUpRate, healUpValue);
				}
			}
		}

		return heal;
	}

		/// <summary>
		/// アクション演出のキーを格納する
		/// </summary>
		public static void ScanManualSkillCameraKey()
		{
			// Needs Datas and AttackTable to be filled and actions to be loadable through
			// CharacterManager. Records that are not action skills are passed over.
			foreach (var asData in Datas.Values)
			{
				if (!asData.IsActionSkill())
				{
					continue;
				}

				// Because Datas is keyed by skill id, this normally finds the record already held
				// in asData.
				var aTable = ActionSkillTable.Datas[asData.skillId];

				var attackIds = aTable.attackIds;
				for (int i = 0; i < attackIds.Count; ++i)
				{
					if (!AttackTable.Datas.ContainsKey(attackIds[i]))
					{
						continue;
					}

					AttackTable.Data attackData = AttackTable.Datas[attackIds[i]];
					ActionObjectTable actionObject = CharacterManager.I.LoadAction(attackData.actionId) as ActionObjectTable;
					if (actionObject == null)
					{
						continue;
					}

					// ↓格納するキーの用意↓
					var allAnimationEventKey = new System.Collections.Generic.List<string>();
					actionObject.GetCameraAnimationNameList(allAnimationEventKey);

					if (allAnimationEventKey.Count <= 0)
					{
						// Each attack whose action loads overwrites the cached keys, so the last
						// such attack in attackIds decides the final list or null.
						asData.ManualSkillCameraKeys = null;
					}
					else
					{
						asData.ManualSkillCameraKeys = allAnimationEventKey;
					}

					// スキル発動中にタップした時のアクションの対応
					if (aTable.Touchable)
					{
						// One tap action is checked per index up to TouchActionLength. Only
						// indices whose action has camera keys are stored, and a later attack
						// overwrites an earlier one at the same index.
						for (int tapActionIndex = 0; tapActionIndex < aTable.TouchActionLength; ++tapActionIndex)
						{
							string skillActionId = CharacterStateAction.GetTapActId(attackData, tapActionIndex);
							ActionObjectTable tapActionObject = CharacterManager.I.LoadAction(skillActionId) as ActionObjectTable;

							if (tapActionObject == null)
							{
								continue;
							}

							var list = new System.Collections.Generic.List<string>();
							tapActionObject.GetCameraAnimationNameList(list);

							if (0 < list.Count)
							{
								if (asData.ManualTapSkillCameraKeys == null)
								{
									asData.ManualTapSkillCameraKeys = new Dictionary<int, List<string>>(aTable.TouchActionLength);
								}
								asData.ManualTapSkillCameraKeys[tapActionIndex] = list;
							}
						}
					}
				}
			}
		}
}
