/*
 * Turns database rows for passive skills into a ParameterUp bundle of stat rates, flags and
 * sub-objects. SetupParameter stores the extra-info string first, lets AlterNums swap in a
 * time-limited number list, and passes the check value to the subclass. It then decodes the packed
 * category list and pairs each category with the next data column through ParameterUp.SetParam.
 * Subclasses decode the check value into characters, element bits, event types or tribes, and
 * their IsParameterUp methods test cards or characters against it. The classes at the end wrap a
 * parameter set and decide from player state whether it is active.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Text = System.Text;

/// 受動スキルをパラメータごとにまとめています。
/// DBからほぼこのままの形で読み込みます。
public abstract class PassiveSkillParameterUpBase
{
	// SqlのPassiveSkillParameterUpSetデータベースに対応
	public enum ParameterSqlData
	{
		CHECK_INFO = 0,			// 条件
		SET_TYPE_LIST = 1,		// 上昇させる項目のカテゴリをまとめて格納している
		DATA_1 = 2,				// 条件付きスキルだった場合、どう使われるかはスキル毎に変わるので、とりあえず条件以外に使うと言うことだけ
		DATA_2 = 3,				// スキルの性能
		DATA_3 = 4,				
		DATA_4 = 5,				
		/// <summary>
		/// MAX_NUM equals 6. SetupParameter rejects any number list shorter than this.
		/// </summary>
		MAX_NUM,
		/// <summary>
		/// DATA_2 - SET_TYPE_LIST + 1 gives 3. GetParameterTypeList loops while i &lt;= 3, so it
		/// reads at most four category groups, which matches the four DATA columns.
		/// </summary>
		SET_TYPE_NUM = DATA_2 - SET_TYPE_LIST + 1,
	}

	/// <summary>
	/// Holds one decoded set of passive bonuses. Most rates arrive as whole percents and are stored
	/// as fractions, so 25 becomes 0.25.
	/// </summary>
	public class ParameterUp
	{
		public float		atkRate;
		public float		defRate;
		public float		hitRate;
		public float		spdRate;
		public float		atkSpdRate;
		public float		dmgCutRate;
		public float		spOffRate;
		public float		addActSkillRate;
		public float		atkNormDamage;
		/// <summary>
		/// Indexed by the integer value of Refer.ElementType. Its length is the number of names in
		/// that enum.
		/// </summary>
		public float[]		elementUpRate;
		public float		SensorRadiusUp;
		public float		ReduceChargeTimeRate;
		public float		CriticalDamageUpRate;
		/// <summary>
		/// Indexed by the integer value of Refer.Status. Entries are only ever set to true here and
		/// are never cleared.
		/// </summary>
		public bool[]		blockStatusList;
		public bool			isAllBlockDebuffStatus;
		public float		hpRate;
		public float		spRate;
		public string		addInfo1;
		public float[]		elementDamageCutRate;
		public int			comboChargeReduce;
		public float		comboChargeCutRate;

		public float		absorptionRate;
		public float		absorptionRateAS;
		public float		absorptionRateNormal;

		public PassiveSkill.CounterTimeUp	counterTimeUp;

		public float		burstGaugeGainRate;

		public float[]		normalElementDamageUpRate;
		public float[]		actionElementDamageUpRate;

		/// <summary>
		/// Three flags indexed by SkillType All, Normal and ActionSkill (0, 1 and 2).
		/// </summary>
		public bool[]		allAttackCritical = new bool[3];

		public Player.HpSpRegenEx	hpRegen;
		public Player.HpSpRegenEx	spRegen;

		public PassiveSkillParameterUpBase.HPOverflow hpOverflow;

		public bool					deleteFieldBullet;
		public int					deleteFieldBulletEffectId;

		public PassiveSkill.SpecialActionUp	specialActionUp;

		public enum SkillType
		{
			All,
			Normal,
			ActionSkill,
			Max,
		}

		public PassiveSkill.BurstTimeExtendInfo	burstDriveExtensionTime;

		/// <summary>
		/// The four per-element arrays are sized from the enum name counts. hpRegen, spRegen,
		/// hpOverflow and specialActionUp start as null, which means the bonus is absent.
		/// burstGaugeGainRate, deleteFieldBulletEffectId and burstDriveExtensionTime are not
		/// assigned here, so they keep their field defaults.
		/// </summary>
		public ParameterUp()
		{
			atkRate = 0.0f;
			defRate = 0.0f;
			hitRate = 0.0f;
			spdRate = 0.0f;
			atkSpdRate = 0.0f;
			dmgCutRate = 0.0f;
			spOffRate = 0.0f;
			addActSkillRate = 0.0f;
			atkNormDamage = 0.0f;
			elementUpRate = new float[System.Enum.GetNames( typeof( Refer.ElementType ) ).Length];
			SensorRadiusUp = 0.0f;
			ReduceChargeTimeRate = 0.0f;
			CriticalDamageUpRate = 0.0f;
			blockStatusList = new bool[System.Enum.GetNames( typeof( Refer.Status ) ).Length];
			isAllBlockDebuffStatus = false;
			hpRate = 0.0f;
			spRate = 0.0f;
			addInfo1 = string.Empty;
			elementDamageCutRate = new float[System.Enum.GetNames( typeof( Refer.ElementType ) ).Length];
			comboChargeReduce = 0;
			comboChargeCutRate = 0.0f;
			absorptionRate = 0.0f;
			absorptionRateAS = 0.0f;
			absorptionRateNormal = 0.0f;
			counterTimeUp = new PassiveSkill.CounterTimeUp();
			normalElementDamageUpRate = new float[System.Enum.GetNames( typeof( Refer.ElementType ) ).Length];
			actionElementDamageUpRate = new float[System.Enum.GetNames( typeof( Refer.ElementType ) ).Length];
			hpRegen = null;
			spRegen = null;
			hpOverflow = null;
			deleteFieldBullet = false;
			specialActionUp = null;
		}

		/// <summary>
		/// Applies one category/value pair. Each call overwrites the target field rather than
		/// adding to it, and an unknown category changes nothing. Most values are scaled by 0.01.
		/// The absorption rates use 0.001, so 15 becomes 0.015. SensorRadiusUp and
		/// comboChargeReduce keep the raw integer.
		/// </summary>
		public void SetParam( int type , int val )
		{
			switch( ( Refer.PassiveSkillParameterUpCategory )type )
			{
			case Refer.PassiveSkillParameterUpCategory.AtkUp :
				atkRate = val * 0.01f;
				break;

			case Refer.PassiveSkillParameterUpCategory.DefUp :
				defRate = val * 0.01f;
				break;

			case Refer.PassiveSkillParameterUpCategory.HitUp :
				hitRate = val * 0.01f;
				break;

			case Refer.PassiveSkillParameterUpCategory.MoveSpeedUp :
				spdRate = val * 0.01f;
				break;

			case Refer.PassiveSkillParameterUpCategory.AttackSpeedUp :
				atkSpdRate = val * 0.01f;
				break;

			case Refer.PassiveSkillParameterUpCategory.DamageOff :
				dmgCutRate = val * 0.01f;
				break;

			case Refer.PassiveSkillParameterUpCategory.SpOff :
				spOffRate = val * 0.01f;
				break;

			case Refer.PassiveSkillParameterUpCategory.AddAttackSkillBuff :
				addActSkillRate = val * 0.01f;
				break;

			case Refer.PassiveSkillParameterUpCategory.AtkNormDamage :
				atkNormDamage = val * 0.01f;
				break;

			case Refer.PassiveSkillParameterUpCategory.FireUp :
				SetElementUpRate( Refer.ElementType.Fire , val * 0.01f );
				break;

			case Refer.PassiveSkillParameterUpCategory.WaterUp :
				SetElementUpRate( Refer.ElementType.Water , val * 0.01f );
				break;

			case Refer.PassiveSkillParameterUpCategory.ThunderUp :
				SetElementUpRate( Refer.ElementType.Thunder , val * 0.01f );
				break;

			case Refer.PassiveSkillParameterUpCategory.DarkUp :
				SetElementUpRate( Refer.ElementType.Dark , val * 0.01f );
				break;

			case Refer.PassiveSkillParameterUpCategory.LightUp :
				SetElementUpRate( Refer.ElementType.Light , val * 0.01f );
				break;

			case Refer.PassiveSkillParameterUpCategory.SensorRadiusUp :
				// Stored unscaled, unlike the surrounding rates.
				SensorRadiusUp = val;
				break;

			case Refer.PassiveSkillParameterUpCategory.ReduceChargeTime :
				ReduceChargeTimeRate = val * 0.01f;
				break;

			case Refer.PassiveSkillParameterUpCategory.CriticaldamageUp :
				CriticalDamageUpRate = val * 0.01f;
				break;

			case Refer.PassiveSkillParameterUpCategory.BadStatusBlock :
				SetBlockBadStatusList( val );
				break;

			case Refer.PassiveSkillParameterUpCategory.AllBadStatusBlock :
				SetAllBlockBadStatusList();
				break;

			case Refer.PassiveSkillParameterUpCategory.HpUp :
				hpRate = val * 0.01f;
				break;

			case Refer.PassiveSkillParameterUpCategory.SpUp :
				spRate = val * 0.01f;
				break;

			case Refer.PassiveSkillParameterUpCategory.FireDamageCut :
				SetElementDamageCutRate( Refer.ElementType.Fire , val );
				break;

			case Refer.PassiveSkillParameterUpCategory.WaterDamageCut :
				SetElementDamageCutRate( Refer.ElementType.Water , val );
				break;

			case Refer.PassiveSkillParameterUpCategory.ThunderDamageCut :
				SetElementDamageCutRate( Refer.ElementType.Thunder , val );
				break;

			case Refer.PassiveSkillParameterUpCategory.AbsorptionRate :
				// Per-mille scale: 15 becomes 0.015.
				absorptionRate =  val * 0.001f;
				break;

			case Refer.PassiveSkillParameterUpCategory.AbsorptionRateAS :
				absorptionRateAS = val * 0.001f;
				break;

			case Refer.PassiveSkillParameterUpCategory.AbsorptionRateNormal :
				absorptionRateNormal = val * 0.001f;
				break;

			case Refer.PassiveSkillParameterUpCategory.DarkDamageCut :
				SetElementDamageCutRate( Refer.ElementType.Dark , val );
				break;

			case Refer.PassiveSkillParameterUpCategory.LightDamageCut :
				SetElementDamageCutRate( Refer.ElementType.Light , val );
				break;

			case Refer.PassiveSkillParameterUpCategory.ElementDamageCut :
				SetAllElementDamageCutRate( val );
				break;

			case Refer.PassiveSkillParameterUpCategory.ComboChargeReduce :
				comboChargeReduce = val;
				break;

			case Refer.PassiveSkillParameterUpCategory.ComboChargeCutRate :
				comboChargeCutRate = val * 0.01f;
				break;

			case Refer.PassiveSkillParameterUpCategory.CounterTimeExtend :
				SetCounterTimerExternd( val );
				break;

			case Refer.PassiveSkillParameterUpCategory.AllDebuffStatusBlock:
				SetAllBlockDebuffStatusList();
				break;

			case Refer.PassiveSkillParameterUpCategory.BurstGaugeGainUp:
				burstGaugeGainRate = val * 0.01f;
				break;

			case Refer.PassiveSkillParameterUpCategory.AtkNormalElementDamageUp:
				// The last digit picks the element and the remaining digits give the percent. For
				// example, 305 gives element 5 and a value of 30, which is stored as 0.30. Element
				// 0 fills every element.
				SetNormalElementDamageUpRate((Refer.ElementType)(val % 10), val / 10);
				break;

			case Refer.PassiveSkillParameterUpCategory.HpRegen:
				SetRegen(val, true);
				break;
			case Refer.PassiveSkillParameterUpCategory.SpRegen:
				SetRegen(val, false);
				break;

			case Refer.PassiveSkillParameterUpCategory.AtkAllElementDamageUp:
				SetAllElementUpRate(val * 0.01f);
				break;

			case Refer.PassiveSkillParameterUpCategory.AtkActionElementDamageUp:
				SetActionElementDamageUpRate((Refer.ElementType)(val % 10), val / 10);
				break;

			case Refer.PassiveSkillParameterUpCategory.AllAttackCritical:
				// Value 0 marks all three entries. Values 1 and 2 mark only the Normal or
				// ActionSkill entry. Any other value leaves the flags unchanged.
				switch (val)
				{
				case 0:	//全
					for (int i = 0; i < Util.Size(allAttackCritical); ++i)
					{
						allAttackCritical[i] = true;
					}
					break;
				case 1:	//通常
					allAttackCritical[(int)PassiveSkillParameterUpBase.ParameterUp.SkillType.Normal] = true;
					break;
				case 2:	//アクション
					allAttackCritical[(int)PassiveSkillParameterUpBase.ParameterUp.SkillType.ActionSkill] = true;
					break;
				}
				break;

			case Refer.PassiveSkillParameterUpCategory.HpOverflow:
				SetHpOverFlow(val);
				break;
			case Refer.PassiveSkillParameterUpCategory.DeleteFieldBullet:
				// The value is kept as an effect id rather than a rate.
				// AddHpConditionParamUpEffectIds reads the same column for this category.
				deleteFieldBullet = true;
				deleteFieldBulletEffectId = val;
				break;
			case Refer.PassiveSkillParameterUpCategory.SpecialActionDamageSPRUp:
				SetSpecialActionUp( val );
				break;

			case Refer.PassiveSkillParameterUpCategory.BurstTimeExtend:
				SetBurstTimeExtend(val);
				break;
			}
		}

		/// <summary>
		/// Maps a handful of categories to fixed integers and returns -1 for every other category.
		/// </summary>
		public static int PassiveSkillCategoryConverter(Refer.PassiveSkillParameterUpCategory category)
		{
			switch (category)
			{
			case Refer.PassiveSkillParameterUpCategory.AtkUp:
				return 2;
			case Refer.PassiveSkillParameterUpCategory.DefUp:
				return 3;
			case Refer.PassiveSkillParameterUpCategory.HitUp:
				return 4;
			case Refer.PassiveSkillParameterUpCategory.MoveSpeedUp:
				return 35;
			case Refer.PassiveSkillParameterUpCategory.AttackSpeedUp:
				return 24;
			case Refer.PassiveSkillParameterUpCategory.AtkNormDamage:
				return 63;
			case Refer.PassiveSkillParameterUpCategory.AddAttackSkillBuff:
				return 14;
			case Refer.PassiveSkillParameterUpCategory.BurstTimeExtend:
				return 175;
			}
			return -1;
		}

		private void SetElementUpRate( Refer.ElementType element , float val )
		{
			elementUpRate[( int )element] = val;
		}

		/// <summary>
		/// The value packs up to two status indices in four-digit groups, lowest group first. For
		/// example, 30012 blocks index 12 and then index 3. The loop ends at the first zero group,
		/// so a zero low group skips the high one.
		/// </summary>
		private void SetBlockBadStatusList( int val )
		{
			int buf = val;
			for( int i=0;i<2; ++i )
			{
				if( buf == 0 )
				{
					break;
				}

				int index = buf % 10000;
				buf /= 10000;
				blockStatusList[( int )index] = true;
				if( index == ( int )Refer.Status.StopTime )
				{
					// スタンが含まれているので操作制限も同時に含まれているはず。
					blockStatusList[( int )Refer.Status.OperationForcus] = true;
				}
			}
		}

		/// <summary>
		/// Marks every status in Character.badStatuses and then every status in
		/// Character.blockNoBadStatus. Existing flags are never cleared.
		/// </summary>
		private void SetAllBlockBadStatusList()
		{
			for( int i=0,max=Character.badStatuses.Length; i<max; ++i )
			{
				blockStatusList[( int )Character.badStatuses[i]] = true;
			}

			// 状態異常ではないが、状態異常に絡めて使われているので
			// 図嵌め的に入れ込んでおく
			for( int i=0,max=Character.blockNoBadStatus.Length; i<max; ++i )
			{
				blockStatusList[( int )Character.blockNoBadStatus[i]] = true;
			}
		}

		/// <summary>
		/// Marks the down statuses and the debuff statuses, then records that the whole debuff set
		/// was blocked.
		/// </summary>
		private void SetAllBlockDebuffStatusList()
		{	// ダウン状態
			for (int i = 0, max = Character.downStatuses.Length; i < max; ++i)
			{
				blockStatusList[(int)Character.downStatuses[i]] = true;
			}

			// 状態異常
			for (int i = 0, max = Character.debuffStatuses.Length; i < max; ++i)
			{
				blockStatusList[(int)Character.debuffStatuses[i]] = true;
			}

			isAllBlockDebuffStatus = true;
		}

		/// <summary>
		/// Applies the same percent to every element index below Refer.ElementType.MAX.
		/// </summary>
		private void SetAllElementDamageCutRate( int val )
		{
			for( int i=0; i<( int )Refer.ElementType.MAX; ++i )
			{
				SetElementDamageCutRate( ( Refer.ElementType )i , val );
			}
		}

		private void SetElementDamageCutRate( Refer.ElementType element , int val )
		{
			elementDamageCutRate[( int )element] = val * 0.01f;
		}

		/// <summary>
		/// Replaces counterTimeUp with a fresh instance built from three digit groups. For example,
		/// 123456789 gives a justTouch rate of 123 × 0.1 = 12.3, an actionId of 4567, and a
		/// justDodge collider rate of 89 × 0.1 = 8.9.
		/// </summary>
		private void	SetCounterTimerExternd( int val )
		{   //val : AAA BBB 0(.0 or .0) CC の形式

			counterTimeUp = new PassiveSkill.CounterTimeUp();
			counterTimeUp.justTouchTimeUpRate = ( val / 1000000 ) * 0.1f;
			counterTimeUp.actionId = ( ( val / 100 ) % 10000 );
			counterTimeUp.justDodgeColliderSizeUpRate = (( val ) % 100) * 0.1f;
		}

		/// <summary>
		/// Receives the percent already stripped of its element digit. Element 0 writes the rate to
		/// every entry; any other element writes only its own index.
		/// </summary>
		private void SetNormalElementDamageUpRate(Refer.ElementType element, int val)
		{
			if ((int)element == 0)
			{
				for (int i = 0; i < normalElementDamageUpRate.Length; ++i)
				{
					normalElementDamageUpRate[i] = val * 0.01f;
				}
			}
			else
			{
				normalElementDamageUpRate[(int)element] = val * 0.01f;
			}
		}

		/// <summary>
		/// Same rule as the normal-attack version, but it writes to the action-skill array.
		/// </summary>
		private void SetActionElementDamageUpRate(Refer.ElementType element, int val)
		{
			if ((int)element == 0)
			{
				for (int i = 0; i < actionElementDamageUpRate.Length; ++i)
				{
					actionElementDamageUpRate[i] = val * 0.01f;
				}
			}
			else
			{
				actionElementDamageUpRate[(int)element] = val * 0.01f;
			}
		}

		/// <summary>
		/// Starts at the Fire index, so entries before Fire keep their current value.
		/// </summary>
		private void SetAllElementUpRate(float val)
		{
			for (int i = (int)Refer.ElementType.Fire; i < elementUpRate.Length; i++)
			{
				elementUpRate[i] = val;
			}
		}

		/// <summary>
		/// Decodes the packed regen value. Take 10050050 as an example. The last three digits, 50,
		/// give a time of 5.0. The next four digits, 50, give the amount. The digit at 10^7 is 1,
		/// so the amount is a rate and becomes 0.05. The digit at 10^8 is 0, so effectId is -1. A
		/// zero amount or time returns early and keeps any earlier regen.
		/// </summary>
		private void SetRegen(int val, bool isHp)
		{
			PassiveSkill.HpSpRegenEx regen = new PassiveSkill.HpSpRegenEx();
			regen.eType = PassiveSkill.HpSpRegenExType.HP_Upper;
			regen.thresholdRate = 0;
			regen.IsAbsValue = ((val / 10000000) % 10) < 1;
			regen.time = (val % 1000) * 0.1f;
			regen.value = (val / 1000) % 10000;
			if (!regen.IsAbsValue)
			{
				regen.value *= 0.001f;
			}
			bool isEffect = ((val / 100000000) >= 1);
			if (regen.value <= 0 || regen.time <= 0)
			{
				return;
			}
			if (isHp)
			{
				regen.effectId = isEffect? (int)EffectManager.Effect.Regen : -1;
				hpRegen = new Player.HpSpRegenEx(regen, true);
			}
			else
			{
				regen.effectId = isEffect? (int)EffectManager.Effect.SpRegen : -1;
				spRegen = new Player.HpSpRegenEx(regen, true);
			}
		}

		/// <summary>
		/// A value of zero or less leaves hpOverflow null, meaning no overflow.
		/// </summary>
		private void SetHpOverFlow(int val)
		{
			if (val <= 0)
			{
				return;
			}

			hpOverflow = new PassiveSkillParameterUpBase.HPOverflow();
			hpOverflow.maxOverflowHp = val;
		}

		/// <summary>
		/// Depends on addInfo1 having been stored before SetParam runs; SetupParameter does that.
		/// addInfo1 needs more than five comma fields, starting with "sads". Fields 1–4 become type
		/// entries and field 5 becomes the target job. int.Parse throws if any of these fields is
		/// not an integer.
		/// </summary>
		private void SetSpecialActionUp( int val )
		{
			if( string.IsNullOrEmpty( addInfo1 ) )
			{
				return;
			}

			string[] ArrayAddInfo = addInfo1.Split( ',' ); 
			if( ArrayAddInfo.Length <= 5 )
			{
				return;
			}

			if( !ArrayAddInfo[0].Equals( "sads" ) )
			{
				return;
			}

			specialActionUp = new PassiveSkill.SpecialActionUp();

			{
				// 数値設定
				string num = string.Format( "{0:D10}" , val );
				// The value is zero-padded to ten digits. For example, 150020010 becomes
				// "0150020010", which gives a damage value of 150, element text "0200" and a gauge
				// value of 10.
				List<int> Nums = new List<int> { 0,0,0,0,0,0 };		//-1:無視 , それ以外:必殺技タイプ
				Nums[0] = int.Parse(num.Substring(0, 4));
				Nums[1] = int.Parse(num.Substring(8, 2));

				for (int i = 0; i < 4; ++i)
				{
					Nums[2 + i] = int.Parse( ArrayAddInfo[1+i] );
				}

				string AddInfo1 = num.Substring(4, 4);
				SetupSpecialActionDamageSPRUp(specialActionUp, Nums, AddInfo1, int.Parse(ArrayAddInfo[5]));
			}
		}

		/// <summary>
		/// Public and static, so the same fill rules can be applied to a SpecialActionUp built
		/// elsewhere. If the element text does not parse as an integer, the element damage rate is
		/// left unchanged.
		/// </summary>
		public static void SetupSpecialActionDamageSPRUp(PassiveSkill.SpecialActionUp special, List<int> Nums, string AddInfo1, int SubCategory)
		{
			// 属性攻撃指定
			int elementDamageUp = 0;
			if (int.TryParse(AddInfo1, out elementDamageUp))
			{
				special.specialActionElementDamageUpRate = elementDamageUp * 0.01f;
			}

			// 必殺技ダメージ割合上昇。
			special.specialActionDamageUpRate = Nums[0] * 0.01f;

			// 必殺技上昇ゲージ値。
			special.specialActionSPRUpValue = Nums[1];

			special.targetJob = SubCategory;

			// Entries 2–5 are type codes. A code from 2 to 6 expands to itself and every code up
			// to 6, so 4 adds 4, 5 and 6. Other positive codes are added alone, and zero or
			// negative codes are skipped. The same codes go into all three lists, so repeated
			// codes produce duplicates.
			for (int i = 2; i < 6; ++i)
			{
				if (Nums[i] > 0)
				{
					if (Nums[i] >= 2 && Nums[i] <= 6)
					{
						for (int targetType = Nums[i]; targetType <= 6; ++targetType)
						{
							special.specialActionDamageUpTypes.Add(targetType);
							special.specialActionSPRUpTypes.Add(targetType);
							special.specialActionElementDamageUpTypes.Add(targetType);
						}
					}
					else
					{
						special.specialActionDamageUpTypes.Add(Nums[i]);
						special.specialActionSPRUpTypes.Add(Nums[i]);
						special.specialActionElementDamageUpTypes.Add(Nums[i]);
					}
				}
			}
		}

		/// <summary>
		/// A value of zero or less leaves the extension null.
		/// </summary>
		private void SetBurstTimeExtend( int val )
		{
			if( val <= 0 )
			{
				return;
			}
			burstDriveExtensionTime = new PassiveSkill.BurstTimeExtendInfo(val);
		}
	}

	/// 受動スキルのチェック用情報を設定してください。
	protected abstract void SetParameterUpCheckInfo( int checkInfo );

	/// <summary>
	/// The main parameter set filled by SetupParameter. The properties below read from it.
	/// </summary>
	protected	ParameterUp	m_ParameterUpData = new ParameterUp();
	/// <summary>
	/// A second set filled only by SetParameterStartUpData, using the same category list.
	/// </summary>
	protected	ParameterUp	m_ParameterStartUpData = new ParameterUp();
	/// <summary>
	/// Category codes in column order: entry i pairs with data column DATA_1 + i.
	/// </summary>
	protected	List<int>	m_SetParameterTypeList = new List<int>();

	/// <summary>
	/// The getters return the live object and arrays, so a caller writing into them changes the
	/// stored values.
	/// </summary>
	public PassiveSkillParameterUpBase.ParameterUp Data
	{
		get{ return m_ParameterUpData; }
	}
	public float AtkRate
	{
		get { return m_ParameterUpData.atkRate; }
	}
	public float DefRate
	{
		get { return m_ParameterUpData.defRate; }
	}
	public float HitRate
	{
		get { return m_ParameterUpData.hitRate; }
	}
	public float SpdRate
	{
		get { return m_ParameterUpData.spdRate; }
	}
	public float AtkSpdRate
	{
		get { return m_ParameterUpData.atkSpdRate; }
	}
	public float DmgCutRate
	{
		get { return m_ParameterUpData.dmgCutRate; }
	}
	public float SpOffRate
	{
		get { return m_ParameterUpData.spOffRate; }
	}
	public float AddActSkillRate
	{
		get { return m_ParameterUpData.addActSkillRate; }
	}
	public float AtkNormDamage
	{
		get { return m_ParameterUpData.atkNormDamage; }
	}
	public float[] ElementUpRate
	{
		get { return m_ParameterUpData.elementUpRate; }
	}
	public float SensorRadiusUp
	{
		get { return m_ParameterUpData.SensorRadiusUp; }
	}
	public float ReduceChargeTimeRate
	{
		get { return m_ParameterUpData.ReduceChargeTimeRate; }
	}
	public float CriticalDamageUpRate
	{
		get { return m_ParameterUpData.CriticalDamageUpRate; }
	}
	public bool[] BlockStatusList
	{
		get { return m_ParameterUpData.blockStatusList; }
	}
	public bool IsAllBlockDebuffStatus
	{
		get { return m_ParameterUpData.isAllBlockDebuffStatus; }
	}
	public float HpRate
	{
		get { return m_ParameterUpData.hpRate; }
	}
	public float SpRate
	{
		get { return m_ParameterUpData.spRate; }
	}
	public string AddInfo1
	{
		get { return m_ParameterUpData.addInfo1; }
	}
	public float AbsorptionRate
	{
		get { return m_ParameterUpData.absorptionRate; }
	}
	public float AbsorptionRateAS
	{
		get { return m_ParameterUpData.absorptionRateAS; }
	}
	public float AbsorptionRateNormal
	{
		get { return m_ParameterUpData.absorptionRateNormal; }
	}

	public PassiveSkill.CounterTimeUp CounterTimeUp
	{
		get { return m_ParameterUpData.counterTimeUp; }
	}

	public bool[] allAttackCritical
	{
		get { return m_ParameterUpData.allAttackCritical; }
	}

	public PassiveSkillParameterUpBase.HPOverflow	HpOverflow
	{
		get { return m_ParameterUpData.hpOverflow; }
	}

	public bool DeleteFieldBullet
	{
		get { return m_ParameterUpData.deleteFieldBullet; }
	}
	public int DeleteFieldBulletEffectId
	{
		get { return m_ParameterUpData.deleteFieldBulletEffectId; }
	}

	public PassiveSkill.BurstTimeExtendInfo BurstDriveExtensionTime
	{
		get { return m_ParameterUpData.burstDriveExtensionTime; }
	}

	public ParameterUp ParameterStartUpData
	{
		get { return m_ParameterStartUpData; }
	}

	/// <summary>
	/// The order of these steps matters. addInfo1 is stored first because AlterNums and the
	/// special-action parser read it. The category list is built before SetParameterUpData pairs it
	/// with values. If the list is shorter than MAX_NUM, the method returns with only addInfo1 set.
	/// </summary>
	public void SetupParameter( List<int> numsList , string addInfo1 )
	{
		m_ParameterUpData.addInfo1 = addInfo1;

		var AlteredNums = AlterNums(numsList);
		if( ( int )ParameterSqlData.MAX_NUM > AlteredNums.Count )
		{	// 不正データ
			return;
		}

		SetParameterUpCheckInfo( AlteredNums[( int )ParameterSqlData.CHECK_INFO] );
		SetParameterTypeList( AlteredNums[( int )ParameterSqlData.SET_TYPE_LIST] );
		SetParameterUpData( AlteredNums );
		ParseAddInfo1(m_ParameterUpData.addInfo1);
	}

	/// 登録情報を解析し、内部変数に追加情報を登録します。
	protected virtual void ParseAddInfo1( string addInfo1 ){}

	/// <summary>
	/// Clears the old list, then replaces it with the newly decoded one.
	/// </summary>
	private void SetParameterTypeList( int setParameterType )
	{
		m_SetParameterTypeList.Clear();

		m_SetParameterTypeList = GetParameterTypeList( setParameterType );
	}

	/// <summary>
	/// Splits the value into two-digit category codes from the low end, stopping at the first 00
	/// group or after four groups. It then returns the codes highest group first. For example,
	/// 10203 yields 3, 2, 1 and is returned as [1, 2, 3].
	/// </summary>
	public static List<int> GetParameterTypeList( int setParameterType )
	{
		List<int> parameterTypeList = new List<int>();

		int val = setParameterType;
		int offset = 1;
		for( int i=0;i<=( int )PassiveSkillParameterUpBase.ParameterSqlData.SET_TYPE_NUM;++i )
		{
			int temp = val / offset % 100;
			if( temp == 0 )
			{
				break;
			}

			parameterTypeList.Add( temp );
			offset *= 100;
		}
		
		// 逆コンバートしたパラメータを逆順にして戻す
		if( parameterTypeList.Count > 0 )
		{
			List<int> reverseTypeList = new List<int>();
			for( int i=parameterTypeList.Count - 1; i>=0;--i )
			{
				reverseTypeList.Add( parameterTypeList[i] );
			}
			return reverseTypeList;
		}

		// If no group was found, the list returned is empty.
		parameterTypeList.Clear();
		return parameterTypeList;
	}

	/// <summary>
	/// Pairs category i with numsList[DATA_1 + i] and stops after the DATA_4 column, so at most
	/// four categories are applied.
	/// </summary>
	protected virtual void SetParameterUpData( List<int> numsList )
	{
		int idx = ( int )ParameterSqlData.DATA_1;
		for( int i=0;i<m_SetParameterTypeList.Count;++i )
		{
			int type = m_SetParameterTypeList[i];
			m_ParameterUpData.SetParam( type , numsList[( int )idx] );
			++idx;

			// 念のためチェックを入れておく。
			if( idx > ( int )ParameterSqlData.DATA_4 )
			{
				break;
			}
		}
	}

	// 開始時のパラメータは0以下の値がありえるので、int配列で取ってします。
	public void SetParameterStartUpData( int[] numsList )
	{
		int idx = ( int )ParameterSqlData.DATA_1;
		for (int i = 0; i < m_SetParameterTypeList.Count; ++i)
		{
			int type = m_SetParameterTypeList[i];
			m_ParameterStartUpData.SetParam(type, numsList[i]);
			++idx;

			// 念のためチェックを入れておく。
			if (idx > (int)ParameterSqlData.DATA_4)
			{
				break;
			}
		}
	}
    // 時限で値書き換えるとかやりたい放題出来る余地作ってみた。
    //      時限データだったらnumsからデータ書き換えるとかしても良い。
    private List<int> AlterNums(List<int> nums)
    {
        // Entries in addInfo1 are separated by '|' and their fields by ','. A "time" entry holds a
        // start, an end and then replacement numbers. When server time falls inside that inclusive
        // window, the replacement numbers are returned. Otherwise the caller's own list object is
        // returned. DateTime.Parse throws on a malformed date.
        List<int> ret = nums;

        if (string.IsNullOrEmpty(m_ParameterUpData.addInfo1))
        {
            return ret;
        }

		var splitedInfo = m_ParameterUpData.addInfo1.Split('|');

        for (int i = 0; i < Util.Size(splitedInfo); i++)
        {
			var info = splitedInfo[i].Split(',');
			switch (info[0])
            {
            case "time":    // 時間指定値書き換え
                {
                    DateTime sdate = DateTime.Parse(info[1]);
                    DateTime edate = DateTime.Parse(info[2]);
                    DateTime nchkTime = Singleton<GlobalDataManager>.I.GetServerTime();// 現在時刻
                    if(sdate <= nchkTime && nchkTime <= edate)
                    {
                        // The argument sets only the capacity: the list starts empty and receives
                        // the numbers from field 3 onward. At least six numbers are needed to pass
                        // the MAX_NUM check in SetupParameter.
                        ret = new List<int>((int)ParameterSqlData.MAX_NUM);
                        for (int j = 3; j < Util.Size(info); j++)
                        {
                            ret.Add(int.Parse(info[j]));
                        }
                        return ret;
                    }
                }
                break;
            default:
                break;
            }
           
        }

        return ret;
    }
	
	/// <summary>
	/// Reads the category list straight from the raw numbers, without the time override. HpOverflow
	/// appends the overflow controller's effect ids. DeleteFieldBullet appends its paired data
	/// column, provided that index exists. Ids are appended, so duplicates are possible.
	/// </summary>
	public static void AddHpConditionParamUpEffectIds( List<int> ids , List<int> nums )
	{
		var typelist = PassiveSkillParameterUpBase.GetParameterTypeList( nums[( int )PassiveSkillParameterUpBase.ParameterSqlData.SET_TYPE_LIST] );
		for( int i=0; i<Util.Size( typelist ); ++i )
		{
			switch( ( Refer.PassiveSkillParameterUpCategory )typelist[i] )
			{
			case Refer.PassiveSkillParameterUpCategory.HpOverflow:
				ids.AddRange( PlayerOverflowHPController.GetEffectIds() );
				break;

			case Refer.PassiveSkillParameterUpCategory.DeleteFieldBullet:
				int paramIndex = ( int )PassiveSkillParameterUpBase.ParameterSqlData.DATA_1 + i;
				if( paramIndex < nums.Count )
				{
					ids.Add( nums[paramIndex] );
				}
				break;
			}
		}
	}

	public class HPOverflow
	{
		public int	maxOverflowHp;
	}

}

/// キャラクターを指定して上昇させるパッシブスキルの情報を保持しています。
public class PassiveSkillParameterUpTargetCharacter : PassiveSkillParameterUpBase
{
	/// <summary>
	/// Filled by both the check value and "cId:" entries in the extra info, and never cleared here.
	/// </summary>
	private List<int>	m_CharacterIdList = new List<int>();

	public PassiveSkillParameterUpTargetCharacter(){}

	/// <summary>
	/// Appends rather than replaces, so running SetupParameter again adds more ids.
	/// </summary>
	protected override void SetParameterUpCheckInfo( int checkInfo )
	{
		m_CharacterIdList.Add( checkInfo );
	}

	/// <summary>
	/// Only '|'-separated entries that begin with "cId:" are read. Entries whose id does not parse
	/// are skipped.
	/// </summary>
	protected override void ParseAddInfo1( string addInfo1 )
	{
		if( string.IsNullOrEmpty( addInfo1 ) )
		{
			return;
		}

		// キャラIDの解析
		var temp = addInfo1.Split( '|' );
		foreach( var addInfos in temp )
		{
			if( addInfos.IndexOf( "cId:" ) == 0 )
			{
				int charaId = 0;
				string targetId = addInfos.Replace( "cId:" , string.Empty );
				if( int.TryParse( targetId.Trim() , out charaId ) )
				{
					m_CharacterIdList.Add( charaId );
				}
			}
		}
	}

	/// このパッシブスキルが指定キャラへの上昇付いているかを返します。
	public bool IsParameterUp( int characterId )
	{
		// Matches when both ids share the same value after dividing by ten and the given id is not
		// lower. For example, a listed 1203 matches 1203 through 1209 but not 1202.
		for( int j=0;j<m_CharacterIdList.Count;++j )
		{
			int tempCharId = m_CharacterIdList[j];
			// レアリティ違いの物もダメなので、十で割っています。
			if( ( tempCharId / 10 ) == ( characterId / 10 ) &&
				characterId >= tempCharId )
			{	// 計算が有効
				return true;
			}
		}

		return false;
	}
}

/// 属性タイプを指定して上昇させるパッシブスキルの情報を保持しています。
public class PassiveSkillParameterUpTargetElementType : PassiveSkillParameterUpBase
{
	/// <summary>
	/// Bit n is set when element type n is a target.
	/// </summary>
	private int m_ElementTypeFlags;

	public PassiveSkillParameterUpTargetElementType(){}
	
	/// <summary>
	/// Sets one bit per decimal digit of the check value. For example, 31 sets bits 1 and 3, giving
	/// flags of 10. A check value of 0 still sets bit 0. Bits accumulate and are never cleared.
	/// </summary>
	protected override void SetParameterUpCheckInfo( int checkInfo )
	{
		int val = checkInfo;
		while( true )
		{
			int typeCheckNum = val % 10;
			
			// シフトビジネス
			m_ElementTypeFlags |= 1 << ( typeCheckNum & 31 );

			val /= 10;
			if( val <= 0 )
			{
				break;
			}
		}
	}
	
	/// カードの属性が上昇の対象ならば true を返します。
	public bool IsParameterUp( CardModel.Param card )
	{
		// 有効な属性か？
		return IsTarget( card.elementType );
	}

	/// <summary>
	/// The card counts as a target when the bit for its element type is set.
	/// </summary>
	private bool IsTarget( int elementType )
	{	
		return 0 < ( m_ElementTypeFlags & ( 1 << elementType ) );
	}
}

/// イベント種別を指定して上昇させるパッシブスキルの情報を保持しています。
public class PassiveSkillParameterUpTargetEventType : PassiveSkillParameterUpBase
{
	private List<int>	m_CheckEventTypelist = new List<int>();
	
	public PassiveSkillParameterUpTargetEventType(){}

	protected override void SetParameterUpCheckInfo( int checkInfo )
	{
		// Reads up to six decimal digits from the low end and stops at the first zero digit. For
		// example, 203 yields only [3].
		m_CheckEventTypelist.Clear();

		int val = checkInfo;
		int offset = 1;
		for( int i=0; i<6;++i )
		{
			int temp = val / offset % 10;
			if( temp != 0 )
			{
				m_CheckEventTypelist.Add( temp );
				offset *= 10;
			}
			else
			{
				break;
			}
		}
	}

	/// カードが指定のイベント種別に該当するかを返します。
	public bool IsParameterUp( CardModel.Param cardData )
	{
		// Succeeds if the card matches any listed event type.
		foreach( var type in m_CheckEventTypelist )
		{
			if( cardData.IsEventType( type ) )
			{
				return true;
			}
		}

		return false;
	}
}

/// 種族を指定して上昇させるパッシブスキルの情報を保持しています。
public class PassiveSkillParameterUpTargetTribeType : PassiveSkillParameterUpBase
{
	private List<int>	m_CheckTribeTypelist = new List<int>();

	public PassiveSkillParameterUpTargetTribeType(){}

	/// <summary>
	/// Uses the same digit rule as the event-type class, but reads up to eight digits.
	/// </summary>
	protected override void SetParameterUpCheckInfo( int checkInfo )
	{
		m_CheckTribeTypelist.Clear();

		int val = checkInfo;
		int offset = 1;
		for( int i=0; i<8;++i )
		{
			int temp = val / offset % 10;
			if( temp != 0 )
			{
				m_CheckTribeTypelist.Add( temp );
				offset *= 10;
			}
			else
			{
				break;
			}
		}
	}

	/// カードが指定の種族に該当するかを返します。
	public bool IsParameterUp( CardModel.Param cardData )
	{
		// Succeeds if the card matches any listed tribe.
		foreach( var type in m_CheckTribeTypelist )
		{
			if( cardData.IsTribe( type ) )
			{
				return true;
			}
		}

		return false;
	}
}

/// ルーンドライブのパッシブスキルにアクセスが可能な様に作られたクラス
public class PassiveSkillRuneDrive : PassiveSkillStatusRateCondition
{
	/// <summary>
	/// Null when the wrapped parameter is not a ParamUpRuneDrive, and also when one of the other
	/// constructors is used. In either case IsEffective returns false.
	/// </summary>
	private ParamUpRuneDrive condition;

	public PassiveSkillRuneDrive(){}
	public PassiveSkillRuneDrive( PassiveSkillParameterUpBase param ) : base( 0 , param.Data , false )
	{
		this.condition = param as ParamUpRuneDrive;
	}

	public PassiveSkillRuneDrive( float invokeVauleRate , PassiveSkillParameterUpBase.ParameterUp param , bool pinch ) : base( invokeVauleRate , param , pinch ){}

	public override void SetupInvokeValue( Player player ){}
	
	public override bool IsEffective( Player player )
	{
		if(condition == null)
		{
			return false;
		}

		return condition.IsEffective();
	}
}

/// 現在SPを条件に有効化/無効化を選べるパッシブスキルにアクセスが可能な様にクラス化している。
public class PassiveSkillSpCondition : PassiveSkillStatusRateCondition
{
	public PassiveSkillSpCondition(){}
	public PassiveSkillSpCondition(ParamUpStatusRateCondition param) : base(param) {}

	public PassiveSkillSpCondition( float invokeVauleRate , PassiveSkillParameterUpBase.ParameterUp param , bool pinch ) : base( invokeVauleRate , param , pinch ){}

	public override void SetupInvokeValue( Player player )
	{
		// The threshold is the current SP times the configured rate, converted by Util.Ftoi. For
		// example, SP 200 at rate 0.3 gives 60.
		invokeValue = Util.Ftoi( (int)player.Sp * invokeValueRate );
	}

	/// <summary>
	/// In pinch mode the skill is active when current SP is at or below the threshold set in
	/// SetupInvokeValue. Otherwise it is active when SP is at or above it.
	/// </summary>
	public override bool IsEffective( Player player )
	{
		if (isPinch)
		{
			return ((int)player.Sp <= invokeValue);
		}
		else
		{	
			return (invokeValue <= (int)player.Sp);
		}
	}
}

/// 必殺技発動からの経過時間で有効化/無効化を選べるパッシブスキルにアクセスが可能な様にクラス化している。
public class PassiveSkillSpellBurstEnd : PassiveSkillStatusRateCondition
{
	/// <summary>
	/// Null when the wrapped parameter is not a ParamUpSpellBurstEnd, and also when one of the
	/// other constructors is used. The skill then never counts as effective.
	/// </summary>
	private ParamUpSpellBurstEnd condition;
	
	public PassiveSkillSpellBurstEnd() { }
	public PassiveSkillSpellBurstEnd(PassiveSkillParameterUpBase param) : base(0, param.Data, false)
	{
		this.condition = param as ParamUpSpellBurstEnd;
	}

	public PassiveSkillSpellBurstEnd(float invokeVauleRate, PassiveSkillParameterUpBase.ParameterUp param, bool pinch) : base(invokeVauleRate, param, pinch) { }

	public override void SetupInvokeValue(Player player) { }

	public override bool IsEffective(Player player)
	{
		if (condition == null)
		{
			return false;
		}

		return condition.IsEffective();
	}

	/// <summary>
	/// Restarts the condition's timer, and does nothing when no condition is attached.
	/// </summary>
	public void SetEffectiveTimer()
	{
		if(condition == null)
		{
			return;
		}

		condition.ResetTimer();
	}
}
