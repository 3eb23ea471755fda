/*
 * Shared base for the enhance-tree windows: holds the unit, card detail, ex-board data and stat
 * rows, and gives subclasses helpers for resetting previews and laying out rows. SetUnit stores
 * the unit before calling the OnSetUnit hook, so overrides can read it. Each default preview entry
 * point resets every row.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_UnitEnhanceTreeMenuWindowBase : MonoBehaviour
{
	protected UnitModel.Param unit;
	public DeckUserCardDetailModel.CardDetail cardDetail;
	public UI_UnitEnhanceTreeMenu parentMenu;
	public List<UI_UnitEnhanceTreeMenuParameter> parameters = new List<UI_UnitEnhanceTreeMenuParameter>();
	public UnitExBoardModel exboards = new UnitExBoardModel();

	/// <summary>
	/// Tint for values whose skill is already learned.
	/// </summary>
	protected static readonly Color colorReachMax = new Color(0.5f, 1, 0.5f, 1);
	protected static readonly Color colorDefault = Color.white;
	static readonly Vector3 localPositionDefault = Vector3.zero;

	public void SetUnit(UnitModel.Param _unit)
	{
		unit = _unit;
		OnSetUnit();
	}

	protected virtual void OnSetUnit()
	{
	}

	/// <summary>
	/// Returns every row to its resting state: white, at the origin, current value visible, add
	/// value empty and hidden.
	/// </summary>
	protected void PreviewReset()
	{
		foreach (UI_UnitEnhanceTreeMenuParameter parameter in parameters)
		{
			parameter.currentValue.color = colorDefault;
			parameter.currentValue.transform.localPosition = localPositionDefault;
			parameter.currentValue.gameObject.SetActive(true);
			parameter.addValue.text = string.Empty;
			parameter.addValue.gameObject.SetActive(false);
		}
	}

	public virtual void PreviewOn(UI_UnitEnhanceTreeItem item)
	{
		PreviewReset();
	}

	public virtual void PreviewOn(int exceedCount, List<SkillTreeListModel.ExceedAddParam> addParamList)
	{
		PreviewReset();
	}

	public virtual void PreviewOff()
	{
		PreviewReset();
	}

	void OnDrag(UIButtonDragMessage msg)
	{
	}

	/// <summary>
	/// Rows with add-value text shift their current value left by that label's width; other rows go
	/// back to the origin.
	/// </summary>
	protected void UpdatePosition()
	{
		foreach (UI_UnitEnhanceTreeMenuParameter parameter in parameters)
		{
			if (string.IsNullOrEmpty(parameter.addValue.text))
			{
				parameter.currentValue.transform.localPosition = localPositionDefault;
			}
			else
			{
				parameter.currentValue.transform.localPosition = new Vector3(-parameter.addValue.width, 0, 0);
			}
		}
	}
}
