/*
 * Shows the unit card's seven status block values, rewritten every frame, and previews a tree
 * item's block gain next to the affected value. The row is chosen by the skill's effectType,
 * counted from one in enum order.
 */
using UnityEngine;

public class UI_UnitEnhanceTreeMenuStatusBlockWindow : UI_UnitEnhanceTreeMenuWindowBase
{
	private enum ParameterType
	{
		Flame,
		Slow,
		Shock,
		Poison,
		Dark,
		Freeze,
		Sleep,
		Max
	}

	private void Update()
	{
		// Writes one block value into the row indexed by the enum.
		var action = new System.Action<ParameterType, int>((type, val) =>
		{
			parameters[(int)type].currentValue.text = val.ToString();
		});

		action(ParameterType.Flame, unit.Card.flameBlock);
		action(ParameterType.Slow, unit.Card.slowBlock);
		action(ParameterType.Shock, unit.Card.shockBlock);
		action(ParameterType.Poison, unit.Card.poisonBlock);
		action(ParameterType.Dark, unit.Card.darkBlock);
		action(ParameterType.Freeze, unit.Card.freezeBlock);
		action(ParameterType.Sleep, unit.Card.sleepBlock);
	}

	public override void PreviewOn(UI_UnitEnhanceTreeItem item)
	{
		// The base call clears earlier previews before this one is drawn.
		base.PreviewOn(item);

		// effectType is 1-based: 1 selects Flame and 7 selects Sleep.
		var param = parameters[item.m_Skill.effectType - 1];
		if (item.m_Skill.learnStatus == 2)
		{
			param.currentValue.color = colorReachMax;
			return;
		}
		param.addValue.gameObject.SetActive(true);

		switch ((ParameterType)(item.m_Skill.effectType - 1))
		{
			case ParameterType.Flame:
				// Shows the current value plus the skill's base value, e.g. a flameBlock of 20 and
				// a base value of 5 give " → 25".
				param.addValue.text = " → " + (unit.Card.flameBlock + item.m_Skill.baseVal);
				break;
			case ParameterType.Slow:
				param.addValue.text = " → " + (unit.Card.slowBlock + item.m_Skill.baseVal);
				break;
			case ParameterType.Shock:
				param.addValue.text = " → " + (unit.Card.shockBlock + item.m_Skill.baseVal);
				break;
			case ParameterType.Poison:
				param.addValue.text = " → " + (unit.Card.poisonBlock + item.m_Skill.baseVal);
				break;
			case ParameterType.Dark:
				param.addValue.text = " → " + (unit.Card.darkBlock + item.m_Skill.baseVal);
				break;
			case ParameterType.Freeze:
				param.addValue.text = " → " + (unit.Card.freezeBlock + item.m_Skill.baseVal);
				break;
			case ParameterType.Sleep:
				param.addValue.text = " → " + (unit.Card.sleepBlock + item.m_Skill.baseVal);
				break;
		}

		// Moves the current value left by the add-value label's width so both labels fit.
		param.currentValue.transform.localPosition = new UnityEngine.Vector3(-param.addValue.width, 0, 0);
	}
}
