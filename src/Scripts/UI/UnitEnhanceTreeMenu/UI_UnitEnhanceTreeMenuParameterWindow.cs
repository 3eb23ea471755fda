/*
 * Shows the unit's skilled stats, combo level and optional accessory count, colouring a stat cyan
 * when skills add to it. Previews append an arrow and the new value in green. Both PreviewOn
 * overloads first reset the rows and rewrite the base texts, because preview text is appended to
 * whatever the label already holds. The item overload accumulates the item's base value per row
 * until PreviewOff clears it; the exceed overload reads one limit-break step's bonuses from a
 * list.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_UnitEnhanceTreeMenuParameterWindow : UI_UnitEnhanceTreeMenuWindowBase
{
	private enum ParameterType
	{
		Atk,
		Hit,
		SP,
		HP,
		Def,
		Combo,
		Accessory,
		Max
	}

	/// <summary>
	/// NGUI colour codes: white for plain values, cyan when skills add to the stat.
	/// </summary>
	private const string COLOR_CODE_SKILL_DISABLE_FORMAT = "[FFFFFF]{0}[-]";
	private const string COLOR_CODE_SKILL_ENABLE_FORMAT = "[80FFFF]{0}[-]";
	/// <summary>
	/// Keeps the old text, then adds the arrow and the new value in green.
	/// </summary>
	private const string COLOR_CODE_ADD_VALUE_FORMAT = "{0}[40FF80]{1}{2}[-]";

	/// <summary>
	/// Same green as the add-value colour code; marks the stats of learned skills.
	/// </summary>
	private static readonly Color COLOR_ADD = new Color(0.25f, 1.00f, 0.50f);

	/// <summary>
	/// Pending preview amount per row, indexed by ParameterType; only PreviewOff resets it.
	/// </summary>
	private int[] exceedParameters = new int[(int)ParameterType.Max];

	protected override void OnSetUnit()
	{
		UpdateParameters();
	}

	private void UpdateParameters()
	{
		// A SkillAddHP of zero or less counts as no skill bonus and uses the white format.
		string colorCodeFormat = unit.SkillAddHP <= 0 ? COLOR_CODE_SKILL_DISABLE_FORMAT : COLOR_CODE_SKILL_ENABLE_FORMAT;
		parameters[(int)ParameterType.HP].currentValue.text = string.Format(colorCodeFormat, unit.SkilledHP);

		colorCodeFormat = unit.SkillAddSP <= 0 ? COLOR_CODE_SKILL_DISABLE_FORMAT : COLOR_CODE_SKILL_ENABLE_FORMAT;
		parameters[(int)ParameterType.SP].currentValue.text = string.Format(colorCodeFormat, unit.SkilledSP);

		colorCodeFormat = unit.SkillAddAtk <= 0 ? COLOR_CODE_SKILL_DISABLE_FORMAT : COLOR_CODE_SKILL_ENABLE_FORMAT;
		parameters[(int)ParameterType.Atk].currentValue.text = string.Format(colorCodeFormat, unit.SkilledAtk);

		colorCodeFormat = unit.SkillAddDef <= 0 ? COLOR_CODE_SKILL_DISABLE_FORMAT : COLOR_CODE_SKILL_ENABLE_FORMAT;
		parameters[(int)ParameterType.Def].currentValue.text = string.Format(colorCodeFormat, unit.SkilledDef);

		colorCodeFormat = unit.SkillAddHit <= 0 ? COLOR_CODE_SKILL_DISABLE_FORMAT : COLOR_CODE_SKILL_ENABLE_FORMAT;
		parameters[(int)ParameterType.Hit].currentValue.text = string.Format(colorCodeFormat, unit.SkilledHit);

		parameters[(int)ParameterType.Combo].currentValue.text = string.Format(COLOR_CODE_SKILL_DISABLE_FORMAT, unit.Card.comboLevel);

		// The accessory row is optional and is written only when the row list reaches that far.
		if (parameters.Count > (int)ParameterType.Accessory)
		{
			parameters[(int)ParameterType.Accessory].currentValue.text = string.Format(COLOR_CODE_SKILL_DISABLE_FORMAT, unit.Card.accessoryMaxNum);
		}
	}

	private void AddAdditionalValueText(UILabel label, int val)
	{
		string arrow = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SOULBOARD_RIGHT_ARROW);

		// Appends to the label's existing text, so callers must rewrite the base text first or
		// arrows pile up.
		label.text = string.Format(COLOR_CODE_ADD_VALUE_FORMAT, label.text, arrow, val);
	}

	public override void PreviewOn(UI_UnitEnhanceTreeItem item)
	{
		// Resetting and rewriting the base texts first keeps text appended by earlier previews
		// from stacking.
		PreviewReset();
		UpdateParameters();

		// Learned skills (learnStatus 2) only tint a row: type 3 tints the combo row, and other
		// types tint the stat named by effectType.
		if (item.m_Skill.learnStatus == 2)
		{
			if (item.m_Skill.type == 3)
			{
				var param = parameters[(int)ParameterType.Combo];
				param.currentValue.color = COLOR_ADD;
			}
			else if (item.m_Skill.effectType != 0)
			{
				Refer.ParameterType paramType = (Refer.ParameterType)item.m_Skill.effectType;
				var param = GetParameter(paramType);
				if (param != null)
				{
					param.currentValue.color = COLOR_ADD;
				}
			}
			return;
		}

		// Type 3 skills raise the combo level; other types raise the stat named by effectType.
		if (item.m_Skill.type == 3)
		{
			exceedParameters[(int)ParameterType.Combo] += item.m_Skill.baseVal;
		}
		else
		{
			switch ((Refer.ParameterType)item.m_Skill.effectType)
			{
				case Refer.ParameterType.Hp:
					exceedParameters[(int)ParameterType.HP] += item.m_Skill.baseVal;
					break;

				case Refer.ParameterType.Sp:
					exceedParameters[(int)ParameterType.SP] += item.m_Skill.baseVal;
					break;

				case Refer.ParameterType.Atk:
					exceedParameters[(int)ParameterType.Atk] += item.m_Skill.baseVal;
					break;

				case Refer.ParameterType.Def:
					exceedParameters[(int)ParameterType.Def] += item.m_Skill.baseVal;
					break;

				case Refer.ParameterType.Hit:
					exceedParameters[(int)ParameterType.Hit] += item.m_Skill.baseVal;
					break;
			}
		}

		for (int i = 0; i < (int)ParameterType.Max; i++)
		{
			// Every row with a positive total gets one appended preview. Stat values come from the
			// unit's Exceed methods given the accumulated amount, while combo is simply comboLevel
			// plus that amount.
			if (exceedParameters[i] > 0)
			{
				var param = parameters[i];
				switch ((ParameterType)i)
				{
					case ParameterType.Combo:
						// E.g. combo level 2 with an accumulated 1 shows the arrow, then 3.
						AddAdditionalValueText(param.currentValue, unit.Card.comboLevel + exceedParameters[i]);
						break;

					case ParameterType.HP:
						AddAdditionalValueText(param.currentValue, unit.ExceedHP(exceedParameters[i]));
						break;

					case ParameterType.SP:
						AddAdditionalValueText(param.currentValue, unit.ExceedSP(exceedParameters[i]));
						break;

					case ParameterType.Atk:
						AddAdditionalValueText(param.currentValue, unit.ExceedAtk(exceedParameters[i]));
						break;

					case ParameterType.Def:
						AddAdditionalValueText(param.currentValue, unit.ExceedDef(exceedParameters[i]));
						break;

					case ParameterType.Hit:
						AddAdditionalValueText(param.currentValue, unit.ExceedHit(exceedParameters[i]));
						break;
				}
			}
		}

		UpdatePosition();
	}

	/// <summary>
	/// Maps a stat of Refer.ParameterType to its row, or returns null for stats this window doesn't
	/// show.
	/// </summary>
	private UI_UnitEnhanceTreeMenuParameter GetParameter(Refer.ParameterType paramType)
	{
		switch (paramType)
		{
			case Refer.ParameterType.Hp:
				// HP
				return parameters[(int)ParameterType.HP];

			case Refer.ParameterType.Sp:
				// SP
				return parameters[(int)ParameterType.SP];

			case Refer.ParameterType.Atk:
				// こうげき力
				return parameters[(int)ParameterType.Atk];

			case Refer.ParameterType.Def:
				// ぼうぎょ力
				return parameters[(int)ParameterType.Def];

			case Refer.ParameterType.Hit:
				// みこきり
				return parameters[(int)ParameterType.Hit];
		}
		return null;
	}

	public override void PreviewOn(int exceedCount, List<SkillTreeListModel.ExceedAddParam> addParamList)
	{
		PreviewReset();
		UpdateParameters();

		// exceedCount is 1-based, so a count of 1 reads the first entry; counts beyond the list
		// show no preview.
		if (exceedCount <= Util.Size(addParamList))
		{
			SkillTreeListModel.ExceedAddParam addParam = addParamList[exceedCount - 1];

			// Accessory gains are shown only when positive and the row exists; the five stats
			// always get a preview, even for a zero gain.
			if (parameters.Count > (int)ParameterType.Accessory && addParam.accessoryNum > 0)
			{
				AddAdditionalValueText(parameters[(int)ParameterType.Accessory].currentValue, unit.Card.accessoryMaxNum + addParam.accessoryNum);
			}

			AddAdditionalValueText(parameters[(int)ParameterType.HP].currentValue, unit.ExceedHP(addParam.hp));
			AddAdditionalValueText(parameters[(int)ParameterType.SP].currentValue, unit.ExceedSP(addParam.sp));
			AddAdditionalValueText(parameters[(int)ParameterType.Atk].currentValue, unit.ExceedAtk(addParam.atk));
			AddAdditionalValueText(parameters[(int)ParameterType.Def].currentValue, unit.ExceedDef(addParam.def));
			AddAdditionalValueText(parameters[(int)ParameterType.Hit].currentValue, unit.ExceedHit(addParam.hit));
		}

		UpdatePosition();
	}

	public override void PreviewOff()
	{
		base.PreviewOff();
		for (int i = 0; i < exceedParameters.Length; i++)
		{
			exceedParameters[i] = 0;
		}
		// Rewrites the plain texts to drop appended previews, then repositions the current values.
		UpdateParameters();
		UpdatePosition();
	}
}
