/*
 * Decides whether a DamageData matches a configured set of conditions. Each Set method records a
 * value and registers the matching check once in _checks. CheckDamageData passes only when at
 * least one check is registered and every registered check passes. List checks pass when any
 * listed value matches, and flag checks require the hit's flag to equal the configured one.
 * Serialized values alone register nothing, so a check runs only after its Set method or
 * AddCheckList was called, and Setup must supply Owner before an efficacy check runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class DamageDataParam : MonoBehaviour
{
	/// <summary>
	/// Exposed through Key; not read inside this class.
	/// </summary>
	[SerializeField]
	private int _key;

	/// <summary>
	/// アクションスキルかどうかをチェックする.
	/// </summary>
	[SerializeField]
	private bool _isActionSkill;

	/// <summary>
	/// 飛び道具か.
	/// </summary>
	[SerializeField]
	private bool _isProjectileWeapon;

	/// <summary>
	/// 弓かどうか.
	/// </summary>
	[SerializeField]
	private bool _isBow;

	/// <summary>
	/// 遠隔.
	/// </summary>
	[SerializeField]
	private bool _isLongRange;

	/// <summary>
	/// クリティカル.
	/// </summary>
	[SerializeField]
	private bool _isCritical;

	/// <summary>
	/// 背面攻撃かどうか.
	/// </summary>
	[SerializeField]
	private bool _isBackAttack;

	/// <summary>
	/// Exposed through Message; not read inside this class.
	/// </summary>
	[SerializeField]
	private string message = "DamageDataParam";

	[SerializeField]
	private List<Refer.WeaponType> _weaponTypeList = new List<Refer.WeaponType>();

	[SerializeField]
	private List<Refer.SpecialActionType> _specialActionTypeList = new List<Refer.SpecialActionType>();

	[SerializeField]
	private List<Refer.WeaponAttribute> _weaponAttribute = new List<Refer.WeaponAttribute>();

	[SerializeField]
	private List<DamageData.Efficacy> _damageEfficacyList = new List<DamageData.Efficacy>();

	/// <summary>
	/// Registered predicates, not serialized. Method-group delegates to the same method on the same
	/// instance compare equal, so each check is stored only once.
	/// </summary>
	private List<System.Func<DamageData, bool>> _checks = new List<System.Func<DamageData, bool>>();

	public Monster Owner
	{
		get;
		set;
	}

	public int Key
	{
		get
		{
			return this._key;
		}
		set
		{
			this._key = value;
		}
	}

	public string Message
	{
		get
		{
			return this.message;
		}
		set
		{
			this.message = value;
		}
	}

	public void Setup(Monster owner)
	{
		this.Owner = owner;
	}

	/// <summary>
	/// Duplicate values are ignored; the check is registered on the first value added.
	/// </summary>
	public void SetSpecialActionType(Refer.SpecialActionType specialActionType)
	{
		if(this._specialActionTypeList.Contains(specialActionType))
		{
			return;
		}
		this._specialActionTypeList.Add(specialActionType);

		this.AddCheckList(this.CheckDamageData_SpecialAttack);
	}

	public void SetWeaponType(Refer.WeaponType weaponType)
	{
		if(this._weaponTypeList.Contains(weaponType))
		{
			return;
		}
		this._weaponTypeList.Add(weaponType);

		this.AddCheckList(this.CheckDamageData_WeaponType);
	}

	public void SetWeaponAttribute(Refer.WeaponAttribute weaponAttribute)
	{
		if(this._weaponAttribute.Contains(weaponAttribute))
		{
			return;
		}
		this._weaponAttribute.Add(weaponAttribute);

		this.AddCheckList(this.CheckDamageData_WeaponAttribute);
	}

	public void SetDamageEfficacy(DamageData.Efficacy efficacy)
	{
		if(this._damageEfficacyList.Contains(efficacy))
		{
			return;
		}
		this._damageEfficacyList.Add(efficacy);

		this.AddCheckList(this.CheckDamageData_DamageEfficacy);
	}

	/// <summary>
	/// The flag is always overwritten; registering again does nothing because the same delegate is
	/// already present.
	/// </summary>
	public void SetCheckActionSkill(bool enable)
	{
		this._isActionSkill = enable;

		this.AddCheckList(this.CheckDamageData_ActionSkillCheck);
	}

	public void SetCheckBow(bool enable)
	{
		this._isBow = enable;
		this.AddCheckList(this.CheckDamageData_BowCheck);
	}

	public void SetCheckProjectileWeapon(bool enable)
	{
		this._isProjectileWeapon = enable;
		this.AddCheckList(this.CheckDamageData_ProjectileWeapon);
	}

	public void SetCheckLongRange(bool enable)
	{
		this._isLongRange = enable;
		this.AddCheckList(this.CheckDamageData_LongRange);
	}

	public void SetCheckCritical(bool enable)
	{
		this._isCritical = enable;
		this.AddCheckList(this.CheckDamageData_Critical);
	}

	public void SetCheckBackAttack(bool enable)
	{
		this._isBackAttack = enable;
		this.AddCheckList(this.CheckDamageData_BackAttack);
	}

	/// <summary>
	/// Accepts any predicate, so callers can add their own conditions to the AND chain.
	/// </summary>
	public void AddCheckList(System.Func<DamageData, bool> func)
	{
		if(this._checks.Contains(func))
		{
			return;
		}
		this._checks.Add(func);
	}

	public bool CheckDamageData(DamageData damageData)
	{
		// With no registered checks nothing matches.
		if(this._checks.Count <= 0)
		{
			return false;
		}

		// AND over all checks, stopping at the first failure. With a weapon-type check and a
		// critical check set to true, a non-critical hit with a listed weapon fails at the second
		// check.
		for(int i = 0; i < this._checks.Count; ++i)
		{
			var checkCall = this._checks[i];
			if(!checkCall.Invoke(damageData))
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Passes only when the skill exists in ActionSkillTable, its type equals 2, and its subType
	/// equals one of the listed types compared as int.
	/// </summary>
	private bool CheckDamageData_SpecialAttack(DamageData damageData)
	{
		if(this._specialActionTypeList.Count <= 0)
		{
			return false;
		}

		int skillID = damageData.SkillId;
		if(!ActionSkillTable.Datas.ContainsKey(skillID))
		{
			return false;
		}

		var data = ActionSkillTable.Datas[skillID];
		if(data.type != 2)
		{
			return false;
		}

		for(int i = 0; i < this._specialActionTypeList.Count; ++i)
		{
			var specialActionType = this._specialActionTypeList[i];
			if(data.subType == (int)specialActionType)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The attacker must be a Player with an equipped weapon whose type is in the list.
	/// </summary>
	private bool CheckDamageData_WeaponType(DamageData damageData)
	{
		var player = damageData.Attacker as Player;
		if(player == null)
		{
			return false;
		}

		if(player.EquipWeapon == null)
		{
			return false;
		}

		for(int i = 0; i < this._weaponTypeList.Count; ++i)
		{
			var weaponType = this._weaponTypeList[i];
			if(player.EquipWeapon.type == weaponType)
			{
				return true;
			}
		}

		return false;
	}

	private bool CheckDamageData_WeaponAttribute(DamageData damageData)
	{
		for(int i = 0; i < this._weaponAttribute.Count; ++i)
		{
			var weaponAttribute = this._weaponAttribute[i];
			if(damageData.AttackerWeaponAttribute == weaponAttribute)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Asks Owner for the efficacy of the attacker's weapon attribute and checks it against the
	/// list.
	/// </summary>
	private bool CheckDamageData_DamageEfficacy(DamageData damageData)
	{
		for(int i = 0; i < this._damageEfficacyList.Count; ++i)
		{
			var efficacy = this._damageEfficacyList[i];
			if(this.Owner.GetDamageEfficary(damageData.AttackerWeaponAttribute) == efficacy)
			{
				return true;
			}
		}
		return false;
	}

	private bool CheckDamageData_ActionSkillCheck(DamageData damageData)
	{
		// With false configured, only hits that are not action skills pass.
		return InGameUtility.IsActionSkill(damageData.SkillId) == this._isActionSkill;
	}


	private bool CheckDamageData_BowCheck(DamageData damageData)
	{
		// Strict equality: configuring false requires the hit to not be a bow hit, and the three
		// checks below work the same way.
		return damageData.IsBow == this._isBow;
	}

	private bool CheckDamageData_ProjectileWeapon(DamageData damageData)
	{
		return damageData.IsProjectileWeapon == this._isProjectileWeapon;
	}

	private bool CheckDamageData_LongRange(DamageData damageData)
	{
		return damageData.IsLongRange == this._isLongRange;
	}

	private bool CheckDamageData_Critical(DamageData damageData)
	{
		return damageData.IsCritical == this._isCritical;
	}

	private bool CheckDamageData_BackAttack(DamageData damageData)
	{
		return damageData.IsBackAttack == this._isBackAttack;
	}
}
