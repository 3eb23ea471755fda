/// <summary>
/// Shows ex-board stat totals (HP, SP, attack, defence, hit, cost), refreshed every frame from
/// exboards. During a preview, each affected stat also shows its total plus the previewed skill
/// values after an arrow. PreviewOn adds the item's base value into a per-stat accumulator that
/// only PreviewOff clears, so successive previews add up until then. Learned skills instead tint
/// the matching current value.
/// </summary>
public class UI_UnitEnhanceTreeMenuExBoardWindow : UI_UnitEnhanceTreeMenuWindowBase
{
	/// <summary>
	/// Enum values are row indices into parameters, so the row list must follow this order.
	/// </summary>
	private enum ParameterType
	{
		Atk,
		Hit,
		SP,
		HP,
		Def,
		Cost,
		Max
	}

	/// <summary>
	/// Pending preview amount per row, indexed by ParameterType.
	/// </summary>
	private int[] exceedParameters = new int[(int)ParameterType.Max];

	private void Update()
	{
		parameters[(int)ParameterType.HP].currentValue.text = exboards == null ? string.Empty : exboards.GetTotalHp.ToString();
		parameters[(int)ParameterType.SP].currentValue.text = exboards == null ? string.Empty : exboards.GetTotalSp.ToString();
		parameters[(int)ParameterType.Atk].currentValue.text = exboards == null ? string.Empty : exboards.GetTotalAtk.ToString();
		parameters[(int)ParameterType.Def].currentValue.text = exboards == null ? string.Empty : exboards.GetTotalDef.ToString();
		parameters[(int)ParameterType.Hit].currentValue.text = exboards == null ? string.Empty : exboards.GetTotalHit.ToString();
		// Cost is shown with a leading plus and never receives a preview amount.
		parameters[(int)ParameterType.Cost].currentValue.text = exboards == null ? string.Empty : "+" + exboards.GetTotalCost.ToString();
		// Runs every frame, so each current value sits to the left of any visible add-value text.
		UpdatePosition();
	}

	public override void PreviewOn(UI_UnitEnhanceTreeItem item)
	{
		// 習得済みスキルは色を変える.
		if (item.m_Skill.learnStatus == 2)
		{
			// effectType 0 names no stat, so nothing is tinted; GetParameter also returns null for
			// stats this window doesn't map.
			if (item.m_Skill.effectType != 0)
			{
				Refer.ParameterType paramType = (Refer.ParameterType)item.m_Skill.effectType;
				var param = GetParameter(paramType);
				if (param != null)
				{
					// Takes the add-value label's colour so the learned stat stands out.
					param.currentValue.color = param.addValue.color;
				}
			}
			return;
		}

		// Type 3 skills add nothing to these totals.
		if (item.m_Skill.type == 3)
		{
			return;
		}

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

		string arrow = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SOULBOARD_RIGHT_ARROW);
		for (int i = 0; i < (int)ParameterType.Max; i++)
		{
			// Only rows with a positive accumulated amount show a preview, e.g. an HP total of 120
			// with previewed base values 10 and 5 shows the arrow, then 135.
			if (exceedParameters[i] > 0)
			{
				var param = parameters[i];
				param.addValue.gameObject.SetActive(true);
				switch ((ParameterType)i)
				{
					case ParameterType.Cost:
						// Cost never accumulates an amount, so this case leaves its text alone.
						break;
					case ParameterType.HP:
						param.addValue.text = arrow + (exboards.GetTotalHp + exceedParameters[i]).ToString();
						break;
					case ParameterType.SP:
						param.addValue.text = arrow + (exboards.GetTotalSp + exceedParameters[i]).ToString();
						break;
					case ParameterType.Atk:
						param.addValue.text = arrow + (exboards.GetTotalAtk + exceedParameters[i]).ToString();
						break;
					case ParameterType.Def:
						param.addValue.text = arrow + (exboards.GetTotalDef + exceedParameters[i]).ToString();
						break;
					case ParameterType.Hit:
						param.addValue.text = arrow + (exboards.GetTotalHit + exceedParameters[i]).ToString();
						break;
				}
			}
		}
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

	public override void PreviewOff()
	{
		base.PreviewOff();
		// Clearing after the base reset ends the accumulation that PreviewOn started.
		for (int i = 0; i < exceedParameters.Length; i++)
		{
			exceedParameters[i] = 0;
		}
	}
}
